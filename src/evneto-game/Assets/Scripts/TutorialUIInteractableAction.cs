/*
 * Directs the player to one UI element during a tutorial step. Start locks the running level if
 * one exists, switches the tutorial camera on, shows the UI highlight dialog aimed at the stored
 * settings string, and then calls DisableDialogs with "SolveHUD". End reverses these steps: it
 * resumes the level, switches the camera off, re-enables dialogs and removes the highlight dialog
 * before base.End.
 */
using UnityEngine;

public class TutorialUIInteractableAction : BaseAction
{
    private string mSettings;

    public TutorialUIInteractableAction(string args)
    {
        mSettings = args;
        Initialize();
    }

    public override void Initialize() {}
    public override void ActiveUpdate() {}

    public override bool Start()
    {
        base.Start();
        Logger.Log("Starting Tutorial UI interactable Action", Logger.Level.WARNING, LogTag.Tutorials);

        if (Globals.Level != null)
        {
            Game.Instance.CurrentLevel.Lock();
        }

        Game.Instance.Tutorials.CameraSwitch(true);
        // The cast requires the dialog shown under this name to be a UIHighlightDialogController.
        // Any other type throws InvalidCastException.
        UIHighlightDialogController dialog = (UIHighlightDialogController)DialogManager.Instance.Show("UIHighlightDialog", null);

        dialog.SetTarget(mSettings);

        DialogManager.Instance.DisableDialogs("SolveHUD");

        return true;
    }

    public override void End()
    {
        if (Globals.Level != null)
        {
            // Guarded by the same Globals.Level check as the lock in Start, so resume runs only
            // where a lock could have happened.
            Game.Instance.CurrentLevel.Resume(false, false);
        }

        Game.Instance.Tutorials.CameraSwitch(false);
        DialogManager.Instance.EnableDialogs();
        DialogManager.Instance.Remove("UIHighlightDialog");

        base.End();
    }

    public override bool CanStart()
    {
        return true;
    }
}
