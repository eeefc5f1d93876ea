/*
 * Plays the hint for a suggested swap, with each of two tiles bumping toward the other's cell and
 * back. Start launches two independent tweens, each reporting to FinishBump. Once both have
 * completed, FinishHint clears the board's HintAction and ends the action. Interrupt kills any
 * remaining tweens, snaps both tiles to their grid position and rest scale, and then finishes the
 * same way.
 */
using UnityEngine;
using System.Linq;
using System;

public class TileHintAction : BaseAction
{
    private GameTile mTile1;
    private GameTile mTile2;
    private TweenComp mComp1;
    private TweenComp mComp2;
    private int BumpsComplete;

    public TileHintAction(GameTile t1, GameTile t2)
    {
        mTile1 = t1;
        mTile2 = t2;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        base.Start();
        // Each tile targets the other's index, so the two move toward each other.
        mComp1 = Bump(mTile1, mTile2.Index);
        mComp2 = Bump(mTile2, mTile1.Index);

        return true;
    }

    private TweenComp Bump(GameTile bump, int target)
    {
        // find how far off dimension we are going - horizontal or vertical?
        Direction dir = Globals.Grid.GetDifferenceBetween(bump.Index, target);

        Vector3 orgScale = (Vector3)Game.Instance.InnerGridDimensions;
        Vector3 scale = orgScale * 1.1f;
        // A horizontal neighbour (dir.y 0) squashes the width and a vertical one squashes the
        // height. With scale at 1.1x rest, the squash is 0.55x, then 0.85 * 1.1 = 0.935x.
        Vector3 endStepScale1 = (dir.y == 0) ? new Vector3(scale.x * 0.5f, scale.y, scale.z) : new Vector3(scale.x, scale.y * 0.5f, scale.z);
        Vector3 endStepScale2 = (dir.y == 0) ? new Vector3(scale.x * 0.85f, scale.y, scale.z) : new Vector3(scale.x, scale.y * 0.85f, scale.z);

        // The control object travels 30% of the way toward the neighbour's cell and dips back to
        // 5%. Because the moves are local, a final move to zero returns it home.
        Vector3 pos = (Globals.Grid.GetPositionOf(target) - Globals.Grid.GetPositionOf(bump.Index)) * 0.3f;
        Vector3 pos2 = (Globals.Grid.GetPositionOf(target) - Globals.Grid.GetPositionOf(bump.Index)) * 0.05f;

        TweenComp tween = Tween.CreateComp("HintBump");
        TweenSequence control = tween.AddSequence(bump.ControlObj, null, 0f);
        {
            control.AddClip(Tween.LocalMoveTo(pos, 0.25f, EaseType.EaseInQuad, 0f));
            control.AddClip(Tween.LocalMoveTo(pos2, 0.15f, EaseType.EaseOutQuad, 0f));
            control.AddClip(Tween.LocalMoveTo(pos, 0.16f, EaseType.EaseInQuad, 0f));
            control.AddClip(Tween.LocalMoveTo(Vector3.zero, 0.2f, EaseType.EaseOutQuad, 0f));
        }

        // Spine tiles only move and are not squashed.
        if (!bump.IsSpine)
        {
            TweenSequence obj = tween.AddSequence(bump.gameObject, null, 0f);
            // Squashes are anchored at half the bump offset, so the tile deforms toward its
            // neighbour; the first clip starts 0.05 s late.
            obj.AddClip(Tween.ScaleTo(endStepScale1, 0.2f, EaseType.EaseInQuad, 0.05f).RelativeTo(pos * 0.5f, true));
            obj.AddClip(Tween.ScaleTo(endStepScale2, 0.15f, EaseType.EaseInQuad, 0f).RelativeTo(pos * 0.5f, true));
            obj.AddClip(Tween.ScaleTo(endStepScale1, 0.16f, EaseType.EaseInQuad, 0f).RelativeTo(pos * 0.5f, true));
            obj.AddClip(Tween.ScaleTo(scale, 0.15f, EaseType.EaseInQuad, 0f).RelativeTo(pos * 0.5f, true));
            obj.AddClip(Tween.ScaleTo(orgScale, 0.05f, EaseType.EaseInQuad, 0f).RelativeTo(pos * 0.5f, true));
        }

        tween.OnComplete = FinishBump;
        tween.Play();
        return tween;
    }

    public void FinishBump()
    {
        // The hint finishes only after both tiles' tweens have reported completion.
        BumpsComplete++;
        if (BumpsComplete >= 2)
        {
            FinishHint();
        }
    }

    public void FinishHint()
    {
        Game.Instance.CurrentLevel.Board.HintAction = null;
        mComp1 = null;
        mComp2 = null;
        End();
    }

    public override void Interrupt()
    {
        // A killed tween leaves the tile mid-bump, so its control offset, world position and scale
        // are reset to rest.
        if (mComp1 != null)
        {
            mComp1.Kill();
            mTile1.ControlObj.transform.localPosition = Vector3.zero;
            mTile1.gameObject.transform.position = Globals.Grid.GetPositionOf(mTile1.Index);
            mTile1.gameObject.transform.localScale = (Vector3)Game.Instance.InnerGridDimensions;
        }

        if (mComp2 != null)
        {
            mComp2.Kill();
            mTile2.ControlObj.transform.localPosition = Vector3.zero;
            mTile2.gameObject.transform.position = Globals.Grid.GetPositionOf(mTile2.Index);
            mTile2.gameObject.transform.localScale = (Vector3)Game.Instance.InnerGridDimensions;
        }

        Game.Instance.CurrentLevel.Board.HintAction = null;

        FinishHint();
    }
}
