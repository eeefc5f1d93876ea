/*
 * Spawns the quote reveal flare at the quote's world position, stores it on Game.SolveQuoteEffect,
 * activates its reveal and ends at once.
 */
using UnityEngine;

public class ShowCompletedQuoteAction : BaseAction
{
    private PhraseData mQuote;
    private Vector3 mPos;

    /// <summary>
    /// Quote data and position are read here, so the current level and its quote must exist when
    /// the action is created, not only when it starts.
    /// </summary>
    public ShowCompletedQuoteAction()
    {
        mQuote = Game.Instance.CurrentLevel.Quote.Data;
        mPos = Game.Instance.CurrentLevel.Quote.GameQuoteType.WorldPos;
    }

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        Game.Instance.SolveQuoteEffect = ResourceManager.Create("QuoteRevealFlare", mPos);

        PhraseRevealEffect reveal = Game.Instance.SolveQuoteEffect.GetComponent<PhraseRevealEffect>();
        reveal.Activate();

        End();

        return true;
    }
}
