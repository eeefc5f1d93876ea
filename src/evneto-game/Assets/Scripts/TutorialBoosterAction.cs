/*
 * Restricts a booster tutorial step to a chosen set of board tiles. On Start, every colored tile
 * whose index is in the list is highlighted, and every other colored tile is unhighlighted and
 * locked. End goes through Ended: it clears the manager's HighlightActive flag, destroys the
 * darken object, and highlights and unlocks every colored tile again. ActiveUpdate holds an alpha
 * fade that runs only while PlayDarken is set and calls EndAction when the fade finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialBoosterAction : BaseAction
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

    public TutorialBoosterAction(List<int> indices)
    {
        Highlights = indices;
        Initialize();
    }

    public override void Initialize() {}
    public override void ActiveUpdate() 
    {
        if(!PlayDarken) return;

        // Time.deltaTime is in seconds, so mTime is a duration in seconds.
        mTicker += Time.deltaTime;
        if(mTicker >= mTime)
        {
            PlayDarken = false;
            mSprite.color = new Color(0,0,0,endAlpha);
            EndAction();
            return;
        }

        // Linear interpolation. Example: startAlpha 0, endAlpha 0.75 and mTicker 0.3 of mTime 0.6
        // give 0.75 × 0.5 + 0 = 0.375.
        float alpha = mTicker / mTime ;
        float difference = endAlpha - startAlpha;
        float newVal = difference * alpha + startAlpha;

        mSprite.color = new Color (0, 0, 0, newVal);
    }

    public override bool Start()
    {
        base.Start();
        Game.Instance.Tutorials.HighlightActive = true;

        List<int> coloredTiles = Globals.Grid.GetAllColoredIndices(true);

        for(int i = 0; i < coloredTiles.Count; ++i)
        {
            GameTile gt = Globals.Grid.GetGameTileAt(coloredTiles[i]);
            // Indices with no game tile are skipped instead of being highlighted or locked.
            if(gt == null) continue;
            
            // Contains scans the index list linearly, so each colored tile costs one pass over
            // Highlights.
            if(Contains(coloredTiles[i]))
            {
                gt.Highlight(true);
            }
            else
            {
                gt.Highlight(false);
                gt.Lock();
            }
        }

        // Started is empty, so a fade that finishes with this EndAction changes nothing further.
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

        List<int> coloredTiles = Globals.Grid.GetAllColoredIndices(true);

        for(int i = 0; i < coloredTiles.Count; ++i)
        {
            GameTile gt = Globals.Grid.GetGameTileAt(coloredTiles[i]);
            if(gt == null) continue;

            // Every colored tile is restored, including the ones that stayed highlighted
            // throughout the step.
            gt.Highlight(true);
            gt.Unlock();
        }
        base.End();
    }

    public override void End()
    {
        Ended();
    }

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
