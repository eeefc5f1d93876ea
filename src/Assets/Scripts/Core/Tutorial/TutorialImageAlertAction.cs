using UnityEngine;

/// <summary>
/// Quick action to show a certain alert based off a string list and area attaching 
/// where the panel should appear.
/// </summary>
public class TutorialImageAlertAction : BaseAction
{
    public string[] indexStrings;

    public TutorialImageAlertAction(string args)
    {
        // The arguments are split on ';'. Start accepts only three or four entries, so an empty
        // string, which splits into one entry, never starts.
        indexStrings = args.Split(';');

        Initialize();
    }

    public override void Initialize()
    {
    }

    public override void ActiveUpdate()
    {
    }

    /// <summary>
    /// Starts showing the attached TutorialImageAlert
    /// </summary>
    /// <returns>Successfully started.</returns>
    public override bool Start()
    {
        //String check just in case theres nothing to set up.
        if(indexStrings.Length < 3)
        {
            Logger.Log("Warning: Your tutorial Image Alert Action does not have sufficient arguments!", Logger.Level.ERROR);
            return false;
        }

        // Three or four arguments are accepted. Anything over four is rejected before the action
        // is registered or any dialog is shown.
        if(indexStrings.Length > 4)
        {
            Logger.Log("Warning: Your tutorial Image Alert Action has too many arguments!", Logger.Level.ERROR);
            return false;
        }

        base.Start();

        Game.Instance.Tutorials.RegisterAction(TutorialManager.TutorialActionType.ImageAlert, this);
        Game.Instance.Tutorials.UISwitch(true);
        
        DialogManager.Instance.SetUpAndShowDialog<TutorialImageAlertController>("TutorialImageAlertDialog", 
            (ctrl) => 
            {
                ctrl.SetUp(indexStrings);
            });

        return true;
    }

    /// <summary>
    /// Ends the action for the TutorialImageAlert.
    /// </summary>
    public override void End()
    {
        base.End();
        
        // The action stays registered until the dialog's removal callback runs. Only then is it
        // unregistered.
        DialogManager.Instance.Remove("TutorialImageAlertDialog",
            () => 
            {
                Game.Instance.Tutorials.UnregisterAction(TutorialManager.TutorialActionType.ImageAlert);
            });
    }

    /// <summary>
    /// Override of can start, this will always return true. To stop usage of this action, consider
    /// having it removed from the action set.
    /// </summary>
    /// <returns>Always true</returns>
    public override bool CanStart()
    {
        return true;
    }

}
