/*
 * Closes the solve HUD, waiting for its removal if it is up. It swaps the game HUD for the info
 * HUD and shows the moves bonus dialog when moves or time remain. After that dialog closes, or at
 * once if nothing remains, the quote container is reparented under a new empty object at the
 * quote's world position. The level's letters are then cleared and the action ends.
 */
using System.Collections.Generic;
using UnityEngine;


public class HideSolveAction : BaseAction
{
    public HideSolveAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        if(DialogManager.Instance.IsActiveUI("SolveHUD"))
        {
            DialogManager.Instance.Remove("SolveHUD", ShowBonusDialog);
        }
        else 
        {
            ShowBonusDialog();
        }

		// These HUD swaps run right away and do not wait for the solve HUD removal callback.
		DialogManager.Instance.Remove("GameHUD");
		DialogManager.Instance.Show("GameInfoHUD");

        return true;
    }

    public void ShowBonusDialog() 
    {
        // Speed levels check remaining time and every other mode checks remaining moves. For
        // example, a moves level with 0 moves left skips the 0.5 second wait and the bonus dialog.
        if((Globals.Level.Goals.TimeRemaining > 0 && Globals.Level.Data.Mode == LevelModeType.Speed) || 
            (Globals.Level.Goals.MovesRemaining > 0 && Globals.Level.Data.Mode != LevelModeType.Speed))
        {
            Wait.For(0.5f, ()=> 
            {

                DialogManager.Instance.Show("MovesBonusDialog", EndShowBonusDialog);
            });
        }
        else 
        {
            EndShowBonusDialog();
        }

    }

    public void EndShowBonusDialog()
    {
        var worldPos = Game.Instance.CurrentLevel.Quote.GameQuoteType.WorldPos;
        
        Globals.Level.Quote.CompleteQuote = new GameObject();
        Globals.Level.Quote.CompleteQuote.transform.position = worldPos;

        // Passing true keeps the container's world position, so the quote stays where it is on
        // screen while now following the new parent.
        Game.Instance.CurrentLevel.Quote.GameQuoteType.Container.transform.SetParent(Globals.Level.Quote.CompleteQuote.transform, true);

        Globals.Level.ClearLetters();

        End();
    }

}
