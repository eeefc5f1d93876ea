/*
 * Shows a tutorial alert dialog that is positioned from a semicolon-separated argument string, and
 * registers itself with the tutorial manager as the current Alert action until it ends. Start
 * checks the argument count before touching any state. End removes the dialog and unregisters only
 * once the removal callback runs.
 */
using System;

public class TutorialAlertAction : BaseAction
{
    public string[] indexStrings;

    public TutorialAlertAction(string args)
    {
        // Example: "a;b" gives two pieces and "a;b;c" gives three. An empty string still gives one
        // empty piece, which Start rejects.
        indexStrings = args.Split(';');
        Initialize();
    }

    public override void Initialize() {}
    public override void ActiveUpdate() {}

    public override bool Start()
    {
        // Only two or three pieces pass. A failed check returns false before base.Start, so
        // nothing is registered or shown.
        if(indexStrings.Length < 2)
        {
            Logger.Log("Warning: Your tutorial Alert Action does not have sufficient arguments!");
            return false;
        }
        if(indexStrings.Length > 3)
        {
            Logger.Log("Warning: Your tutorial Alert Action has too many arguments!");
            return false;
        }

        base.Start();
        Game.Instance.Tutorials.RegisterAction(TutorialManager.TutorialActionType.Alert, this);
        Game.Instance.Tutorials.UISwitch(true);
        DialogManager.Instance.SetUpAndShowDialog<TutorialAlertController>("TutorialAlert", ctrl =>
        {
            ctrl.SetPosition(indexStrings);
            
        },null);
        return true;
    }

    public override void End()
    {
        base.End();
        DialogManager.Instance.Remove("TutorialAlert",() =>
        {
            // Unregistering waits for the removal callback, so the manager still lists this as the
            // Alert action while the dialog closes.
            Game.Instance.Tutorials.UnregisterAction(TutorialManager.TutorialActionType.Alert);
        });
    }

    public override bool CanStart()
    {
        return true;
    }
}
