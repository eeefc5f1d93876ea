/*
 * Shows GameHUD and GameInfoHUD, resetting the info HUD's score bar. If a GameInfoHUD dialog
 * already exists, showing waits until its exit completes. The action ends once both dialogs' show
 * callbacks have fired, in either order.
 */
using UnityEngine;


public class ShowGameHudAction : BaseAction
{
    private bool hud1 = false;
    private bool hud2 = false;

    public ShowGameHudAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        GameInfoController gameInfo = DialogManager.Instance.GetDialog<GameInfoController>("GameInfoHUD");

        if(gameInfo != null)
        {
           // Runs ShowHUDs as this dialog's exit-complete action instead of showing the HUDs at
           // once.
           gameInfo.ExitCompleteAction = ShowHUDs;
        }

        else
        {
            ShowHUDs();
        }

        return true;
    }

    public void ShowHUDs()
    {
        DialogManager.Instance.Show("GameHUD", HUD1);

        GameInfoController controller = (GameInfoController)DialogManager.Instance.Show("GameInfoHUD",HUD2);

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
    public void HUD1()
    {
        hud1 = true;
        Logger.Log("HUD 1 Set!", 1, LogTag.Dialogs);

        // Whichever of HUD1 or HUD2 arrives second sees both flags set and ends the action.
        if(hud1 && hud2)
        {
            End();
        }
    }

    public void HUD2()
    {
        hud2 = true;
        Logger.Log("HUD 2 Set!", 1, LogTag.Dialogs);

        if(hud1 && hud2)
        {
            End();
        }
    }

}
