/*
 * Hides the board, shrinks the quote and then shows the quote card dialog, ending when that
 * dialog's callback fires. It also removes the info HUD. If a solve effect exists, it stops every
 * child particle system from emitting and destroys the effect 3 seconds later, clearing
 * Game.SolveQuoteEffect.
 */
using System.Collections.Generic;
using UnityEngine;


public class ShowQuoteCardAction : BaseAction
{
    private QuoteCardController mQuoteCard = null;

    public ShowQuoteCardAction() {}

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Globals.Board.HideBoard(0);
        Globals.Level.Quote.ShrinkQuote(ShowQuoteCard);
        DialogManager.Instance.Remove("GameInfoHUD");

        if (Game.Instance.SolveQuoteEffect != null)
        {
            var sparkles = Game.Instance.SolveQuoteEffect.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < sparkles.Length; i++)
            {
                var emit = sparkles[i].emission;
                emit.enabled = false;
            }

            Wait.For(3,()=>
                {
                    ResourceManager.Destroy(Game.Instance.SolveQuoteEffect);
                    Game.Instance.SolveQuoteEffect = null;
                }
            );
        }

        return true;
    }

    public void ShowQuoteCard()
    {
        // End is passed as the dialog's callback, so the action finishes only when the dialog
        // reports back.
        DialogManager.Instance.Show("LevelQuoteCardDialog", End);
    }
}
