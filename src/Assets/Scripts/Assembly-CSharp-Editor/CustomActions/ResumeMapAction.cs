/*
 * Shows the map HUD and menu panel, resumes the map manager, and ends at once without waiting for
 * either dialog.
 */
using UnityEngine;

public class ResumeMapAction : BaseAction
{
    public ResumeMapAction() {}

    public override bool CanStart() 
    {
        return true;
    }

    public override bool Start() 
    {
        DialogManager.Instance.Show("MapHUD");
        DialogManager.Instance.Show("MenuPanelDialog");

        Game.Instance.CurrentMapManager.Resume();

        End();

        return true;
    }
}
