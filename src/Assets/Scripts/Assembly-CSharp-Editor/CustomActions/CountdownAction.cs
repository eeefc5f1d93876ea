/*
 * Shows the countdown dialog and ends only when its Go callback fires, which holds the sequence
 * until the countdown finishes.
 */
using UnityEngine;

public class CountdownAction : BaseAction
{

    public CountdownAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start ()
    {
        base.Start();

        CountdownController cd = DialogManager.Instance.Show<CountdownController>("Countdown_UI");

        cd.SetOnGoAction(End);

        return true;
    }
}
