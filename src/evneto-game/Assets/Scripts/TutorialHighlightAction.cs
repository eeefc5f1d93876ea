/*
 * Spotlights a list of board cells for a tutorial step. It hides the game HUD, lays a darken
 * sprite over the scene, and highlights the game and obstacle tiles at the listed indices. Start
 * fades the darken in and End fades it out. Both fades run through ActiveUpdate, which
 * interpolates the alpha over mTime and then calls EndAction. Only the fade-out's EndAction,
 * Ended, destroys the overlay and calls base.End. The action therefore stays active until that
 * fade finishes, and it depends on ActiveUpdate continuing to be called.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialHighlightAction : BaseAction
{
    private List<int> Highlights;
    private GameObject mDarken;

    private SpriteRenderer mSprite;

    bool PlayDarken = false;
    float mTime;
    float mTicker;
    float startAlpha;
    float endAlpha;

    System.Action EndAction;

    public TutorialHighlightAction(List<int> indices)
    {
        Highlights = indices;
        Initialize();
    }

    public override void Initialize() {}
    public override void ActiveUpdate() 
    {
        if(!PlayDarken) return;

        mTicker += Time.deltaTime;
        // On the final frame the exact endAlpha is written before EndAction, so a ticker that
        // overshoots mTime never leaves a value past the target.
        if(mTicker >= mTime)
        {
            PlayDarken = false;
            mSprite.color = new Color(0,0,0,endAlpha);
            EndAction();
            return;
        }

        float alpha = mTicker / mTime ;
        float difference = endAlpha - startAlpha;
        float newVal = difference * alpha + startAlpha;

        mSprite.color = new Color (0, 0, 0, newVal);
    }

    public override bool Start()
    {
        base.Start();
        DialogManager.Instance.Hide("GameHUD");
        // Records the hidden HUD on the tutorial manager. Nothing in this class shows it again.
        Game.Instance.Tutorials.GameHUDHidden = true;

        mDarken = GameUtils.CreateDarkenAt750();
        mSprite = mDarken.GetComponent<SpriteRenderer>();
        // Matches startAlpha, so the fade-in starts from fully transparent.
        mSprite.color = new Color(0,0,0,0);
        Game.Instance.Tutorials.HighlightActive = true;

        for(int i = 0; i < Highlights.Count; ++i)
        {

            // One index can hold both a game tile and an obstacle tile, and each one present is
            // highlighted.
            GameTile gt = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if(gt != null)
                gt.Highlight(true);

            ObstacleTile ot = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if(ot != null)
                ot.Highlight(true);
        }

        // Fade-in goes from 0 to 0.75 over 0.6 seconds. At mTicker 0.3 the alpha is 0.375.
        mTime = .6f;
        mTicker = 0;
        startAlpha = 0;
        endAlpha = .75f;
        PlayDarken = true;
        EndAction = Started;

        return true;
    }

    public void UpdateDarken(float f)
    {
        mSprite.color = new Color(0, 0, 0, f);
    }

    public void Started()
    {
    }

    public void Ended()
    {
        Game.Instance.Tutorials.HighlightActive = false;
        
        Object.Destroy(mDarken);

        // base.End runs only here, after the fade-out completes, and not directly from End.
        base.End();
    }

    public override void End()
    {
        // Tiles are unhighlighted immediately, before the overlay has faded out.
        for(int i = 0; i < Highlights.Count; ++i)
        {
            GameTile gt = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if(gt != null)
                gt.Highlight(false);

            ObstacleTile ot = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if(ot != null)
                ot.Highlight(false);
        }

        // Fade-out goes from 0.75 to 0 over 0.3 seconds. At mTicker 0.15 the alpha is (0 − 0.75) ×
        // 0.5 + 0.75 = 0.375.
        mTime = .3f;
        mTicker = 0;
        startAlpha = .75f;
        endAlpha = 0;
        PlayDarken = true;
        EndAction = Ended;
    }

    /// <summary>
    /// Linear scan of the highlight list. It returns true on the first match, so duplicate indices
    /// are harmless.
    /// </summary>
    public bool Contains(int index)
    {
        for(int i = 0; i < Highlights.Count; ++i)
        {
            if(Highlights[i] == index)
            {
                return true;
            }
        }

        return false;
    }

    public override bool CanStart()
    {
        return true;
    }
}
