/*
 * Actions that clear a matched tile from the board, differing in effect and timing. Item tiles
 * play a burst animation and, when the level has a DropLetter objective, spawn that objective's
 * collection effect; other tiles spawn a match effect. Removal finishes in FinishRemove, which
 * collects the tile's letter, destroys the tile object and ends the action. TileRemoveAction and
 * TileSplashRemoveAction also shrink the tile over 0.22 s and play a reaction cue chosen by the
 * board's match run count.
 */
using UnityEngine;
using System.Linq;
using System;

public class TileRemoveAction : BaseAction
{
    private GameTile mTile;
    /// <summary>
    /// Optional callback, run after the tile is destroyed and before End.
    /// </summary>
    private System.Action mEndAction;

    public TileRemoveAction(GameTile t, System.Action end = null)
    {
        mTile = t;
        mEndAction = end;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        base.Start();
        // Item tiles skip the shrink effect and the reaction cue entirely.
        if (mTile.Type == GameTileType.Item)
        {
            ShellRemove();
            return true;
        }

        Vector3 orgScale = (Vector3)Game.Instance.InnerGridDimensions;

        GameObject go = ResourceManager.Create("MatchEffect");
        go.transform.position = mTile.transform.position;
        go.GetComponent<TileRemoveEffect>().Initialize(mTile.Type, false);

        // The shrink targets 10% of the grid size with EaseInBack, and FinishRemove runs when the
        // sequence completes.
        TweenSequence seq = Tween.CreateComp("TileRemoveScale").AddSequence(mTile.gameObject, FinishRemove);
        seq.AddClip(Tween.ScaleTo(Vector3.Scale(new Vector3(0.1f, 0.1f, 0.1f), orgScale),
            0.22f, EaseType.EaseInBack, 0f));
		seq.Play();

        // A cue plays only when the run count has changed since the last cue, so many tiles
        // removed in one run produce a single cue. Count 0 is silent, 1 to 4 map to cues a to d,
        // and 5 or more use cue e.
        if (Game.Instance.CurrentLevel.Board.MatchRunCount != Game.Instance.CurrentLevel.Board.LastMatchRunCountUsed)
        {
            switch (Game.Instance.CurrentLevel.Board.MatchRunCount)
            {
                case 0:
                    break;
                case 1:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3a");
                    break;
                case 2:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3b");
                    break;
                case 3:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3c");
                    break;
                case 4:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3d");
                    break;
                default:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3e");
                    break;
            }
        }
        // Recorded even when no cue played, including at count 0.
        Game.Instance.CurrentLevel.Board.LastMatchRunCountUsed = Game.Instance.CurrentLevel.Board.MatchRunCount;

        return true;
    }

    private void ShellRemove()
    {
        mTile.SpineAnimObj.PlayAnimation("burst", false);

        if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.DropLetter))
        {
            GameObject go = ResourceManager.Create("FX_DropLetterObjective", Globals.Grid.GetPositionOf(mTile.Index));
            ObjectiveCollectionHandler handle = go.GetComponent<ObjectiveCollectionHandler>();
            handle.Activate(ObjectiveType.DropLetter);
        }

        // Gives the burst animation 0.5 s before the tile is destroyed.
        Wait.For(0.5f, FinishRemove);
    }

    private void FinishRemove()
    {
        // The letter is collected before the tile object is destroyed.
        mTile.CollectLetter(true);
        Globals.Board.DestroyTileObject(mTile, mTile.Index, true);

        if (mEndAction != null)
        {
            mEndAction();
        }

        End();
    }
}

public class TileSplashRemoveAction : BaseAction
{
    private GameTile mTile;

    public TileSplashRemoveAction(GameTile t)
    {
        mTile = t;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        base.Start();

        Vector3 orgScale = (Vector3)Game.Instance.InnerGridDimensions;

        // Same flow as TileRemoveAction but with a water-break effect, no item branch and no end
        // callback.
        GameObject go = ResourceManager.Create("MatchEffectWaterBreak");
        go.transform.position = mTile.transform.position;
        go.GetComponent<TileRemoveEffect>().Initialize(mTile.Type, false);

        TweenSequence seq = Tween.CreateComp("TileRemoveScale").AddSequence(mTile.gameObject, FinishRemove);
        seq.AddClip(Tween.ScaleTo(Vector3.Scale(new Vector3(0.1f, 0.1f, 0.1f), orgScale),
            0.22f, EaseType.EaseInBack, 0f));
		seq.Play();

        if (Game.Instance.CurrentLevel.Board.MatchRunCount != Game.Instance.CurrentLevel.Board.LastMatchRunCountUsed)
        {
            switch (Game.Instance.CurrentLevel.Board.MatchRunCount)
            {
                case 0:
                    break;
                case 1:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3a");
                    break;
                case 2:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3b");
                    break;
                case 3:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3c");
                    break;
                case 4:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3d");
                    break;
                default:
                    AudioManager.Instance.PlayCue("Audio/Cues/ReactionMatch3e");
                    break;
            }
        }
        Game.Instance.CurrentLevel.Board.LastMatchRunCountUsed = Game.Instance.CurrentLevel.Board.MatchRunCount;

        return true;
    }

    private void FinishRemove()
    {
        mTile.CollectLetter(true);
        Globals.Board.DestroyTileObject(mTile, mTile.Index, true);

        End();
    }
}

public class TileSwellRemoveAction : BaseAction
{
    private GameTile mTile;
    private float mDelay;

    public TileSwellRemoveAction(GameTile t, float delay)
    {
        mTile = t;
        mDelay = delay;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        base.Start();

        // A null tile skips the animation and the removal.
        if (mTile == null) { return true; }

        // Swell is uniform and based on the current x scale. At scale 1 the tile goes to 1.25,
        // 0.9, 1 and 0.9 over 0.5 s after mDelay, then QuickRemove runs.
        float scale = mTile.gameObject.transform.localScale.x;
        Vector3 swellScale = Vector3.one * (scale * 1.25f);
        Vector3 orgScale = Vector3.one * (scale * 0.9f);

        TweenSequence seq = Tween.CreateSequence("Swell", mTile.gameObject, QuickRemove, mDelay);
        seq.AddClip(Tween.ScaleTo(swellScale, 0.15f, EaseType.EaseInOutQuad, 0f));
        seq.AddClip(Tween.ScaleTo(orgScale, 0.15f, EaseType.EaseInOutQuad, 0f));

        seq.AddClip(Tween.ScaleTo(Vector3.one * scale, 0.1f, EaseType.EaseInOutQuad, 0f));
        seq.AddClip(Tween.ScaleTo(orgScale, 0.1f, EaseType.EaseInQuad, 0f));

		seq.Play();
        
        return true;
    }
    private void QuickRemove()
    {
        if (mTile.Type == GameTileType.Item)
        {
            ShellRemove();
            return;
        }

        GameObject go = ResourceManager.Create("MatchEffect");
        go.transform.position = mTile.transform.position;
        // The quick paths pass true here, where the shrinking removals above pass false.
        go.GetComponent<TileRemoveEffect>().Initialize(mTile.Type, true);

        FinishRemove();
    }

    private void ShellRemove()
    {
        mTile.SpineAnimObj.PlayAnimation("burst", false);

		if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.DropLetter))
        {
            GameObject go = ResourceManager.Create("FX_DropLetterObjective", Globals.Grid.GetPositionOf(mTile.Index));
            ObjectiveCollectionHandler handle = go.GetComponent<ObjectiveCollectionHandler>();
            handle.Activate(ObjectiveType.DropLetter);
        }

        Wait.For(0.5f, FinishRemove);
    }

    private void FinishRemove()
    { 
		mTile.CollectLetter(true);
		Globals.Board.DestroyTileObject(mTile, mTile.Index, true);

        End();
    }
}

public class TileQuickRemoveAction : BaseAction
{
    private GameTile mTile;
    private float mDelay;

    public TileQuickRemoveAction(GameTile t, float delay)
    {
        mTile = t;
        mDelay = delay;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        base.Start();

        // No animation; the removal simply happens after mDelay.
        Wait.For(mDelay, QuickRemove);

        return true;
    }
    private void QuickRemove()
    {
        if (mTile.Type == GameTileType.Item)
        {
            ShellRemove();
            return;
        }

        GameObject go = ResourceManager.Create("MatchEffect");
        go.transform.position = mTile.transform.position;
        go.GetComponent<TileRemoveEffect>().Initialize(mTile.Type, true);

        FinishRemove();
    }

    private void ShellRemove()
    {
        mTile.SpineAnimObj.PlayAnimation("burst", false);

		if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.DropLetter))
        {
            GameObject go = ResourceManager.Create("FX_DropLetterObjective", Globals.Grid.GetPositionOf(mTile.Index));
            ObjectiveCollectionHandler handle = go.GetComponent<ObjectiveCollectionHandler>();
            handle.Activate(ObjectiveType.DropLetter);
        }

        // Unlike the other item removals, there is no 0.5 s wait here, so the tile is destroyed
        // right after the burst starts.
        FinishRemove();
    }

    private void FinishRemove()
    {
        mTile.CollectLetter(true);
        Globals.Board.DestroyTileObject(mTile, mTile.Index, true);

        End();
    }
}
