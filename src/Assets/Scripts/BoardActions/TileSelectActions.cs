/*
 * Select and unselect animations for one tile. Selecting lifts the control object 0.15 up, scales
 * the tile to 1.2x grid size, drops the shadow 0.15 and fades it. Unselecting moves all three back
 * to rest and fades the shadow back to opaque. Both first call the tile's InterruptAction and then
 * register themselves as its InterruptableAction, so the next select or unselect can cut a running
 * one short.
 */
using UnityEngine;
using System;

public class TileSelectionAction : BaseAction
{
	private GameTile mTile;

    private TweenComp mComp;

    public TileSelectionAction(GameTile tile)
    {
        mTile = tile;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        // Any animation still running on the tile is interrupted before this one takes over its
        // transforms.
        mTile.InterruptAction();

        base.Start();
        
        // get final scales and positions here
        Vector3 orgScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
        Vector3 scale = orgScale * 1.2f;
        Vector3 pos = new Vector3(0f, 0.15f, 0f);

        mComp = Tween.CreateComp("SelectTileAnimation");

        mComp.AddSequence(mTile.ControlObj, End).AddClip(Tween.LocalMoveTo(pos, 0.25f, EaseType.EaseOutQuart, 0f));
        mComp.AddSequence(mTile.gameObject, End).AddClip(Tween.ScaleTo(scale, 0.25f, EaseType.EaseOutQuart, 0f));
        mComp.AddSequence(mTile.Shadow.gameObject, End).AddClip(Tween.LocalMoveTo(new Vector3(0f, -0.15f, 0f), 0.25f, EaseType.EaseOutQuart, 0f));

        // This sequence only drives the shadow alpha through ShadowOut, alongside the shadow's
        // move.
        mComp.AddSequence(mTile.Shadow.gameObject).AddClip(Tween.OnUpdate(ShadowOut, 0.25f, EaseType.EaseOutQuart, 0f));

        mComp.OnComplete = End;
		mTile.InterruptableAction = this;
        mComp.Play();

        return true;
    }

    private void ShadowOut(float val)
    {
        // As val goes from 0 to 1, alpha falls from 1.0 to 0.35; at val 0.5 it is 0.675.
        float col = ((1f - val) * 0.65f) + 0.35f;
        mTile.Shadow.color = new Color(1f, 1f, 1f, col);
    }

    public override void Interrupt()
    {
        // The tween is killed where it stands, so an interrupted selection leaves the tile partly
        // lifted for the next action to animate from.
        mComp.Kill();
        End();
    }
}

public class TileUnselectAction : BaseAction
{
    private GameTile mTile;
    private System.Action mEndAction;

    private TweenComp mComp;

    private float StartingShadowAlpha;

    public TileUnselectAction(GameTile tile, System.Action endAction = null)
    {
        mTile = tile;
        mEndAction = endAction;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        // Captured before interrupting so the fade starts from the shadow's current alpha, for
        // example 0.35 after a full selection.
        StartingShadowAlpha = mTile.Shadow.color.a;
        mTile.InterruptAction();
        base.Start();
        
        Vector3 orgScale = (Vector3)Game.Instance.InnerGridDimensions;

        mComp = Tween.CreateComp("SelectTileAnimation");
        mComp.AddSequence(mTile.ControlObj, End).AddClip(Tween.LocalMoveTo(Vector3.zero, 0.25f, EaseType.EaseOutQuart, 0f));
        mComp.AddSequence(mTile.gameObject, End).AddClip(Tween.ScaleTo(orgScale, 0.25f, EaseType.EaseOutQuart, 0f));
        mComp.AddSequence(mTile.Shadow.gameObject, End).AddClip(Tween.LocalMoveTo(Vector3.zero, 0.25f, EaseType.EaseOutQuart, 0f));

        mComp.AddSequence(mTile.Shadow.gameObject).AddClip(Tween.OnUpdate(ShadowIn, 0.25f, EaseType.EaseOutQuart, 0f));

        mComp.OnComplete = FinishUnselect;
        
        mTile.InterruptableAction = this;
        mComp.Play();

        return true;
    }
    
    private void ShadowIn(float val)
    {
        // Fades the shadow from the captured alpha up to fully opaque.
        float col = Mathf.Lerp(StartingShadowAlpha, 1f, val);
        mTile.Shadow.color = new Color(1f, 1f, 1f, col);
    }

    private void FinishUnselect()
    {
        // The caller's callback runs before End, only when the tween completes normally, not on
        // Interrupt.
        if (mEndAction != null)
        {
            mEndAction();
        }
        End();
    }

    public override void Interrupt()
    {
        mComp.Kill();
        // The tile is snapped fully to rest, its state is forced to "Rest" and its depth is reset,
        // so an interrupted unselect still leaves a resting tile.
        mTile.ControlObj.transform.localPosition = Vector3.zero;
        mTile.gameObject.transform.localScale = (Vector3)Game.Instance.InnerGridDimensions;
        mTile.Shadow.gameObject.transform.localPosition = Vector3.zero;
        mTile.Shadow.color = new Color(1f, 1f, 1f, 1f);

        mTile.mStates.ForceSetState("Rest");

        mTile.SetDepth(false);
        End();
    }
}
