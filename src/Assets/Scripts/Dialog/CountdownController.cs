/*
 * Relays countdown events. OnGoHandler invokes the callback set through SetOnGoAction, if there is
 * one. OnTickHandler does nothing. OnFinishedHandler removes the dialog named Countdown_UI.
 */
using UnityEngine;

public class CountdownController : DialogController
{
    System.Action mOnGoAction;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        base.Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        base.Exited();
    }

    /// <summary>
    /// Each call replaces any previous callback. Passing null is allowed, and OnGoHandler then does
    /// nothing.
    /// </summary>
    public void SetOnGoAction(System.Action onGoAction)
    {
        mOnGoAction = onGoAction;
    }

    public void OnTickHandler()
    {
    }

    public void OnGoHandler()
    {
        if(mOnGoAction != null)
        {
            mOnGoAction();
        }
    }

    public void OnFinishedHandler()
    {
        DialogManager.Instance.Remove("Countdown_UI");
    }
}
