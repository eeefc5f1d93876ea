/*
 * Runs CascadeUtil.CascadeTiles and ends only when the cascade calls back, so the next action
 * waits for it.
 */
using UnityEngine;


public class CascadeAction : BaseAction
{
    System.Action mEndAction;

    public CascadeAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start ()
    {
        base.Start();

        CascadeUtil.CascadeTiles(End);

        return true;
    }
}
