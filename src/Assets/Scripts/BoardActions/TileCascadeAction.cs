/*
 * Animates one tile dropping from a start cell to an end cell, optionally emitted by a dispenser
 * obstacle. The constructor derives the waypoints, fall time and start delay from DropData. Start
 * runs Cascade, which picks an instant, quick, spine or normal tween, and Dispense, which fires
 * the dispenser after the same delay. Tween callbacks clear the tile's CurrentCascadeAction and
 * end the action, either at landing (EndDropHit) or at tween completion (EndAll). Cancel snaps the
 * tile to its final position, scale and full opacity.
 */
using UnityEngine;
using System.Linq;
using System;

public class TileCascadeAction : BaseAction
{
    /// <summary>
    /// Fall time grows by this many seconds per world unit between the start and end positions.
    /// kBaseFallTime and kDispenserWaitBase are also reused below as squash and stretch factors, so
    /// changing them changes the tile's shape as well as its timing.
    /// </summary>
    private const float kFallTimeMult = 0.025f;
    private const float kBaseFallTime = 0.1f;
    private const float kDelayFactor = 0.04f;

    private const float kDispenserWaitMult = 0.125f;
    private const float kDispenserWaitBase = 0.20f;

    private GameTile Tile;
    private float Delay;
    private bool QuickFall;

	private TweenComp mTween;
	private Vector3 mTargetScale;

    private Vector3 StartPosition;
    private Vector3 TargetPosition1;
    private Vector3 TargetPosition2;

    private float FallTime;
    private bool IsDispenser;
    private int FallDistance;

	private DropData mData;

    public TileCascadeAction(GameTile t, DropData data, float delay, bool quick, System.Action endAction)
    {
		mData = data;
        Tile = t;
        // A non-null Spawn marks a tile coming out of a dispenser, which turns on the fade-in and
        // Dispense.
        IsDispenser = data.Spawn != null;
        FallDistance = data.FallDist;

        Delay = delay;
        QuickFall = quick;
        EndCallback = endAction;


        StartPosition = Globals.Grid.GetPositionOf(data.Start);

        // The first waypoint sits 0.6 cell heights below the start; the tween eases into it before
        // the linear fall to the end cell.
        TargetPosition1 = StartPosition - new Vector3(0f, Globals.Grid.SquareDimensions.y * 0.6f, 0f);
        TargetPosition2 = Globals.Grid.GetPositionOf(data.End);

        // Example: a distance of 2 units gives 0.1 + 2 * 0.025 = 0.15 s normally, or 0.05 + 0.05 =
        // 0.1 s when quick.
        float dist = Vector3.Distance(StartPosition, TargetPosition2);
        if (quick)
        {
            FallTime = 0.05f + dist * kFallTimeMult;
        }
        else
        {
            FallTime = kBaseFallTime + dist * kFallTimeMult;
        }

        // For a non-top dispenser, with DispenseTotal 3, FallDist 1 and delay 2: wait = 0.125 * 2
        // + 0.2 = 0.45, so Delay = 2 * 0.04 + 0.45 = 0.53 s. Otherwise the same delay gives 0.08
        // s.
        if (data.Spawn != null && !data.Spawn.Top)
        {
            float wait = kDispenserWaitMult * (data.DispenseTotal - data.FallDist) + kDispenserWaitBase;
            Delay = delay * kDelayFactor + wait;
        }
        else
        {
            Delay = delay * kDelayFactor;
        }
    }

    /// <summary>
    /// While autoplay is engaged, the shaped animation is skipped and the tile moves to its cell in
    /// 0.05 s.
    /// </summary>
    public bool InstantPlay { get { return Game.Instance.AutoPlayEngaged; } }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        base.Start();
        Cascade();
        Dispense();

        return true;
    }

    public void Cascade()
    {
        // The tile is placed at the start cell first, because the move tweens run from its current
        // position.
        Tile.transform.position = StartPosition;
        if (InstantPlay)
        {
            // Stored so KillAnimation can restore the scale even on the instant path.
            mTargetScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
            InstantCascade(TargetPosition2);
            return;
        }

        float dist = Vector3.Distance(StartPosition, TargetPosition2);

        Vector3 orgPosition1 = StartPosition - new Vector3(0f, Globals.Grid.SquareDimensions.y * 0.6f, 0f);
        Vector3 orgScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);

		mTargetScale = orgScale;

        // Stretch strength ramps with distance and caps at 1 from 3 units on. For example, dist
        // 1.5 gives 0.5, so the falling scale is 0.9x wide and 1.05y tall.
        float totalScale = dist > 3f ? 1f : dist / 3f;
        Vector3 tempScale1 = new Vector3(orgScale.x * (1f - kDispenserWaitBase * totalScale), orgScale.y * (1f + kBaseFallTime * totalScale), 1f);

        if (QuickFall)
        {
            QuickCascade(TargetPosition1, TargetPosition2, orgScale, tempScale1, FallTime, Delay);
        }
        else
        {
            // Spine tiles land without the squash rebound used for normal tiles.
            if (Tile.IsSpine)
            {
                SpineCascade(TargetPosition1, TargetPosition2, orgScale, tempScale1, FallTime, Delay);
            }
            else
            {
                NormalCascade(TargetPosition1, TargetPosition2, orgScale, tempScale1, totalScale, FallTime, Delay);
            }
        }
    }

    public void SpineCascade(Vector3 target1, Vector3 target2, Vector3 scale, Vector3 fallScale, float time, float delay)
    {
        // Scale clips are taken relative to an offset half a scale height down, so the tile
        // deforms about that lower point rather than its centre.
        float tempY = scale.y * -0.5f;

        mTween = Tween.CreateComp("SlideBounceTileAction");
        // When the position sequence completes, its callback hands this action to Tile.Settle.
        TweenSequence pos = mTween.AddSequence(Tile.gameObject, delegate
        {
            Tile.Settle(this);
        }, delay);
        pos.AddClip(Tween.MoveTo(target1, kBaseFallTime, EaseType.EaseInQuad, 0f, false));
        // The linear leg uses whatever remains of the fall time, so the move lasts exactly `time`
        // after the delay.
        pos.AddClip(Tween.MoveTo(target2, time - kBaseFallTime, EaseType.Linear, 0f, false));

        TweenSequence scl = mTween.AddSequence(Tile.gameObject, null, delay);
        scl.AddClip(Tween.ScaleTo(fallScale, kBaseFallTime, EaseType.EaseOutQuad, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));
        // The scale sequence runs 0.1 + (time - 0.15) + 0.15 = time + 0.1 s, so EndDropHit fires
        // 0.1 s after the tile reaches its cell.
        scl.AddClip(Tween.ScaleTo(fallScale, time - 0.15f, EaseType.EaseOutQuad, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));
        scl.AddClip(Tween.ScaleTo(scale, 0.15f, EaseType.EaseOutCubic, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true).SetOnComplete(EndDropHit));

        if (IsDispenser)
        {
            TweenSequence fadeSeq = mTween.AddSequence(Tile.gameObject, null, delay);
            // FadeTile receives the tween's progress value as opacity, fading the dispensed tile
            // in over 0.175 s from the same delay.
            fadeSeq.AddClip(Tween.OnUpdate(FadeTile, 0.175f, EaseType.Linear, 0f));
        }

        // EndAnimation only clears references; EndDropHit ends the action on this path.
        mTween.OnComplete = EndAnimation;
        mTween.Play();        
	}

    public void NormalCascade(Vector3 target1, Vector3 target2, Vector3 scale, Vector3 fallScale, float scaleFactor, float time, float delay)
    {
        float tempY = scale.y * -0.5f;

        // With scaleFactor 1, the impact squash is 1.15x by 0.8y, and the rebound is 0.9x by 1.05y
        // before returning to rest scale.
        Vector3 endStepScale1 = new Vector3(scale.x * (1f + 0.15f * scaleFactor), scale.y * (1f - kDispenserWaitBase * scaleFactor), 1f);
        Vector3 endStepScale2 = new Vector3(scale.x * (1f - kBaseFallTime * scaleFactor), scale.y * (1f + 0.05f * scaleFactor), 1f);

        mTween = Tween.CreateComp("SlideBounceTileAction");
        TweenSequence pos = mTween.AddSequence(Tile.gameObject, delegate
        {
            Tile.Settle(this);
        }, delay);
        pos.AddClip(Tween.MoveTo(target1, kBaseFallTime, EaseType.EaseInQuad, 0f, false));
        pos.AddClip(Tween.MoveTo(target2, time - kBaseFallTime, EaseType.Linear, 0f, false));

        TweenSequence scl = mTween.AddSequence(Tile.gameObject, null, delay);
        scl.AddClip(Tween.ScaleTo(fallScale, kBaseFallTime, EaseType.EaseOutQuad, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));
        scl.AddClip(Tween.ScaleTo(fallScale, time - 0.15f, EaseType.EaseOutQuad, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));
        // EndDropHit fires at the impact squash, so the two rebound clips keep playing after the
        // action has ended.
        scl.AddClip(Tween.ScaleTo(endStepScale1, 0.15f, EaseType.EaseOutCubic, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true).SetOnComplete(EndDropHit));

        scl.AddClip(Tween.ScaleTo(endStepScale2, kBaseFallTime, EaseType.EaseInOutCubic, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));
        scl.AddClip(Tween.ScaleTo(scale, kBaseFallTime, EaseType.EaseInOutCubic, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));

        if (IsDispenser)
        {
            TweenSequence fadeSeq = mTween.AddSequence(Tile.gameObject, null, delay);
            fadeSeq.AddClip(Tween.OnUpdate(FadeTile, 0.175f, EaseType.Linear, 0f));
        }

        mTween.OnComplete = EndAnimation;
        mTween.Play();
    }

    /// <summary>
    /// The quick path has no Settle callback and no landing hook; the action ends only when the
    /// whole tween completes, through EndAll.
    /// </summary>
    public void QuickCascade(Vector3 target1, Vector3 target2, Vector3 scale, Vector3 fallScale, float time, float delay)
    {
        float tempY = scale.y * -0.5f;

		TweenComp tween = mTween = Tween.CreateComp("SlideBounceTileAction");
        TweenSequence pos = tween.AddSequence(Tile.gameObject, null, delay);
        // A 0.05 s lead-in matches the 0.05 s base of the quick fall time, leaving `time - 0.05`
        // for the linear leg.
        pos.AddClip(Tween.MoveTo(target1, 0.05f, EaseType.EaseInQuad, 0f, false));
        pos.AddClip(Tween.MoveTo(target2, time - 0.05f, EaseType.Linear, 0f, false));

        TweenSequence scl = tween.AddSequence(Tile.gameObject, null, delay);
        scl.AddClip(Tween.ScaleTo(fallScale, kBaseFallTime, EaseType.EaseOutQuad, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));
        scl.AddClip(Tween.ScaleTo(fallScale, time - 0.15f, EaseType.EaseOutQuad, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));
        scl.AddClip(Tween.ScaleTo(scale, kBaseFallTime, EaseType.EaseInOutCubic, 0f).RelativeTo(new Vector3(0f, tempY, 0f), true));

        if (IsDispenser)
        {
            TweenSequence fadeSeq = tween.AddSequence(Tile.gameObject, null, delay);
            fadeSeq.AddClip(Tween.OnUpdate(FadeTile, 0.175f, EaseType.Linear, 0f));
        }

        tween.OnComplete = EndAll;
        tween.Play();
    }

    /// <summary>
    /// Only dispenser drops reach the obstacle lookup. Dispense(1) waits the same Delay as the
    /// tween, so the dispenser fires as the tile starts moving.
    /// </summary>
    public void Dispense()
    {
		if (!IsDispenser) 
		{
			return;
		}

		DispenserObstacle dis = (DispenserObstacle)Globals.Grid.GetObstacleTileAt(mData.Spawn.Index);
		// If there is no obstacle at the spawn index, nothing is dispensed, but the tile still
		// falls.
		if (dis == null)
		{
			return;
		}

		Wait.For(Delay, () => 
		{
			dis.Dispense(1);
		});
    }

    /// <summary>
    /// No fade runs on this path, so a dispensed tile is made fully visible up front; there is also
    /// no start delay.
    /// </summary>
    public void InstantCascade(Vector3 target)
    {
        if (IsDispenser)
        {
            Tile.SetOpacity(1f);
        }

        mTween = Tween.CreateComp("SlideBounceTileAction");
        TweenSequence pos = mTween.AddSequence(Tile.gameObject, null, 0f);
        pos.AddClip(Tween.MoveTo(target, 0.05f, EaseType.EaseInQuad, 0f, false));

        mTween.OnComplete = EndAll;
        mTween.Play();
    }

    private void EndDropHit()
    {
        // Only Cactus tiles react to landing, receiving the number of cells they fell.
        if (Tile.Type == GameTileType.Cactus)
        {
            Tile.DropHit(FallDistance, this);
        }
        // The Complete guard stops a second End when Cancel has already ended the action.
        if (!Complete)
        {
            End();
        }
    }

    private void EndAll()
    {
        // Clearing CurrentCascadeAction detaches the finished cascade from the tile. Nulling
        // mTween makes a later KillAnimation do nothing.
        if (Tile != null) 
		{
			int index = Tile.Index;

			Tile.CurrentCascadeAction = null;
			mTween = null;
		}

        if (!Complete) 
		{ 
			End(); 
		}
    }

    /// <summary>
    /// Same cleanup as EndAll but without End, for paths where EndDropHit ends the action.
    /// </summary>
    private void EndAnimation()
    {
        if (Tile != null) 
		{
			int index = Tile.Index;

            Tile.CurrentCascadeAction = null;
            mTween = null;
		}
    }

    public void FadeTile(float val)
    {
        Tile.SetOpacity(val);
    }

    /// <summary>
    /// The tile is snapped to its final state before ending, so a cancelled fall never leaves a
    /// tile between cells.
    /// </summary>
    public void Cancel()
    {
        KillAnimation();
		if (!Complete) { End(); }
    }

    public void KillAnimation()
    {
        // Returns early once the tween has completed or been killed, since EndAll and EndAnimation
        // null mTween.
        if (mTween == null)
        {
            return;
        }
        mTween.Stop();
        mTween = null;

        // Restores full opacity, the grid scale and the end cell position, matching what the
        // finished animation would have left.
        Tile.SetOpacity(1f);
        Tile.gameObject.transform.localScale = mTargetScale;
        Tile.gameObject.transform.position = TargetPosition2;
    }
}
