/*
 * Dims the board and highlights every game tile and obstacle tile of the given types for one
 * tutorial step. Start hides the HUD, marks the highlight active, highlights the matching grid
 * indices and starts a 0.6 second fade of a black overlay from 0 to 0.75 alpha. ActiveUpdate
 * drives each fade from the shared timer fields and calls EndAction when the fade completes. End
 * removes the tile highlights and starts a 0.3 second fade back to 0. Only when that fade finishes
 * does Ended destroy the overlay and run the base End.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialNormalTileHighlightAction : BaseAction
{
    List<GameTileType> HighlightTypes;
    List<int> Highlights;
    private GameObject mDarken;
    private SpriteRenderer mSprite;

    /// <summary>
    /// Set by Start and by End to run a fade; ActiveUpdate does nothing while it is false.
    /// </summary>
    private bool PlayDarken;
    private float mTime;
    private float mTicker;
    private float startAlpha;
    private float endAlpha;
    /// <summary>
    /// Called once when the running fade completes: Started after the fade-in, Ended after the
    /// fade-out.
    /// </summary>
    private System.Action EndAction;


    public TutorialNormalTileHighlightAction(List<GameTileType> boostTypes)
    {
        HighlightTypes = boostTypes;
        Initialize();
    }

    public override void Initialize()
    { }

    public override void ActiveUpdate()
    {
        if(!PlayDarken)
        {
            return;
        }

        mTicker += Time.deltaTime;
        // On the last frame the alpha is set straight to endAlpha, so a frame that overshoots
        // mTime can't push it past the target.
        if (mTicker >= mTime)
        {
            PlayDarken = false;
            mSprite.color = new Color(0f, 0f, 0f, endAlpha);
            EndAction();
            return;
        }
        float t = mTicker / mTime;
        //apply t to the fade
        float diff = endAlpha - startAlpha;
        // Linear blend: 0.3 seconds into the 0.6 second fade-in, t is 0.5 and the alpha is 0.375.
        float newVal = (diff * t) + startAlpha;
        mSprite.color = new Color(0f, 0f, 0f, newVal);
    }

    public override bool Start()
    {
        base.Start();

        DialogManager.Instance.Hide("GameHUD", null);
        Game.Instance.Tutorials.GameHUDHidden = true;

        mDarken = GameUtils.CreateDarkenAt750();
        mSprite = mDarken.GetComponent<SpriteRenderer>();
        mSprite.color = new Color(0f, 0f, 0f, 0f);

        Game.Instance.Tutorials.HighlightActive = true;
        Highlights = new List<int>();
        for (int i = 0; i < HighlightTypes.Count; ++i)
        {
            Highlights.AddRange(Globals.Grid.GetIndicesOfGameTileType(HighlightTypes[i]));
        }
        // An index can hold a game tile, an obstacle tile or both, so each is looked up and
        // highlighted separately.
        for (int i = 0; i < Highlights.Count; ++i)
        {
            GameTile g = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if (g != null)
            {
                g.Highlight(true);
            }
            ObstacleTile o = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if (o != null)
            {
                o.Highlight(true);
            }
        }

        mTime = 0.6f;
        mTicker = 0f;
        startAlpha = 0f;
        endAlpha = 0.75f;
        PlayDarken = true;
        EndAction = Started;

        return true;
    }

    public void UpdateDarken(float f)
    {
        mSprite.color = new Color(0f, 0f, 0f, f);
    }

    public void Started()
    {

    }

    public void Ended()
    {
        Game.Instance.Tutorials.HighlightActive = false;
        MonoBehaviour.Destroy(mDarken);
        base.End();
    }

    public override void End()
    {
        for (int i = 0; i < Highlights.Count; ++i)
        {
            GameTile g = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if (g != null)
            {
                g.Highlight(false);
            }
            ObstacleTile o = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if (o != null)
            {
                o.Highlight(false);
            }
        }

        mTime = 0.3f;
        mTicker = 0f;
        startAlpha = 0.75f;
        endAlpha = 0f;
        PlayDarken = true;
        EndAction = Ended;
    }

    /// <summary>
    /// Linear scan over the collected indices; Highlights is filled only by Start, so this needs
    /// Start to have run.
    /// </summary>
    public bool Contains(int index)
    {
        for (int i = 0; i < Highlights.Count; ++i)
        {
            if (Highlights[i] == index)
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
