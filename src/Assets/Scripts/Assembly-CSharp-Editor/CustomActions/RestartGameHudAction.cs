/*
 * Shows the game HUDs again on restart: GameHUD, then GameInfoHUD with its score bar reset and
 * deactivate played, plus the debug display when Globals.DebugTiles is set. The action ends only
 * when GameHUD's show callback runs EndShowHuds.
 */
using UnityEngine;

public class RestartGameHudAction : BaseAction
{

    public RestartGameHudAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        ShowHUDs();

        return true;
    }

    public void ShowHUDs()
    {
        DialogManager.Instance.Show("GameHUD", EndShowHuds);
        // No callback is passed here, so the action's end does not wait for this dialog.
        GameInfoController controller = (GameInfoController)DialogManager.Instance.Show("GameInfoHUD");

        if(controller != null)
        {
            controller.ResetScoreBar();
            controller.PlayDeActivate();
        }

        if(Globals.DebugTiles)
        {
            DialogManager.Instance.Show("DebugActionsDisplay");
        }
    }

    public void EndShowHuds()
    {
        Logger.Log("Finish Show Resart HUDs.", 2, LogTag.Dialogs);
        End();
    }
}
