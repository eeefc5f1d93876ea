/*
 * Starts and then ends at once, doing no other work, so it only passes control on to the next
 * action.
 */
using UnityEngine;

public class ReInitializeAssetBundleManagerAction : BaseAction
{
    public ReInitializeAssetBundleManagerAction() {}

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start ()
    {
        base.Start();
        End();

        return true;
    }

}
