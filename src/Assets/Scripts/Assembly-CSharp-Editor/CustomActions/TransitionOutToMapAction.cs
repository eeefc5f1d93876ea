/*
 * Hides the level background over 1 second and starts the map's quote reveal animation. It then
 * shows the map HUD with its top bar hidden and ends when that show completes.
 */
using UnityEngine;


public class TransitionOutToMapAction : BaseAction
{
    private bool mAutoAdvance;

    public TransitionOutToMapAction(bool autoAdvance)
    {
        mAutoAdvance = autoAdvance;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
    	Game.Instance.CurrentLevel.HideBackground(1f);
    	Game.Instance.CurrentMapManager.AnimateQuoteReveal(0f, 2f, 3f, true);
        DialogManager.Instance.SetUpAndShowDialog<MapHudController>("MapHUD", SetUp, End);
        return true;
    }

    /// <summary>
    /// Runs before the map HUD shows, so the HUD appears without its top bar.
    /// </summary>
    public void SetUp(MapHudController ctrl)
    {
        ctrl.ShowingTopHud = false;
    }

}
