/// <summary>
/// Animates one game tile dropping into its cell along a precomputed path. Start stops the tile's
/// current cascade, arms it, builds the move sequence and, for dispenser tiles, fades the tile in
/// and triggers one dispense after the same delay. The sequence's end callback restores full
/// opacity, unlocks the tile, ends the action and snaps the tile onto its final cell.
/// </summary>
public class PropogateAction : BaseAction
{
	GameTile mTile;
	PropogateData mData;

	bool IsDispenser;

	float mDelay;
	const float kDispenserWaitBase = 0.2f;

	public PropogateAction(GameTile tile, PropogateData data)
	{
		mTile = tile;
		mData = data;

		IsDispenser = data.Spawn != null;

		// The delay is PropogateStepTime times the start step, plus 0.2 seconds for a dispenser.
		// For example, a step time of 0.1 and a start step of 3 give 0.3 seconds, or 0.5 for a
		// dispenser.
		mDelay = CascadeUtil.PropogateStepTime * mData.PropoStepStart;

		if(IsDispenser)
		{
			mDelay += kDispenserWaitBase;
		}
	}

	public override void Initialize ()
	{
		base.Initialize ();
	}

	public override bool CanStart()
	{
		//If we don't have a target anymore, we should not eveen be in here.
		if(mTile == null) return false;
		return true;
	}
	
	public override void ActiveUpdate()
	{

	}

	public override bool Start()
	{
		mTile.StopCurrentCascade();
		mTile.Arm();
		PlayDrop();
		Dispense();
		return true;
	}

	public void PlayDrop()
	{
		TweenComp comp = Tween.CreateComp("PropogateTileAction");

		if(comp == null) return;

		TweenSequence seque = comp.AddSequence(mTile.gameObject, FinishDrop, mDelay);

		if(seque == null) return;

		// The tile is placed at the path start before the tweens run, so the first MoveTo begins
		// from there.
		mTile.transform.position = Globals.Grid.GetPositionOf(mData.StartDirection);

		// (-1, -1) matches no grid cell, so the first path step always becomes a move.
		Direction last = new Direction(-1, -1);

		for (int i = 0; i < mData.PropoPath.Count; i++)
		{
			Direction step = mData.PropoPath[i];
			UnityEngine.Vector3 pos = Globals.Grid.GetPositionOf(mData.PropoPath[i]);

			//Direction neutral.  Wait in place
			if(last.x == step.x && last.y == step.y)
			{
				seque.AddClip(Tween.OnUpdate(DoNothing, CascadeUtil.PropogateStepTime, 
	            	EaseType.Linear));
			}
			else
			{
				last = step;
				seque.AddClip(Tween.MoveTo(pos, CascadeUtil.PropogateStepTime, EaseType.Linear, 0, false));	
			}
		}

		comp.Play();

		if(mData.Spawn != null)
		{
			TweenComp fade = Tween.CreateComp("propogateFade");

			float startTime = CascadeUtil.PropogateStepTime * mData.PropoStepStart;
			float endTime = CascadeUtil.PropogateStepTime;

			// The fade starts after the same delay as the drop and runs for one step length,
			// driving opacity from 0 to 1 through FadeIn.
			TweenSequence fadeSeq = fade.AddSequence(mTile.gameObject, null, mDelay);
			
			fadeSeq.AddClip(Tween.OnUpdate(FadeIn, endTime, EaseType.Linear));
			fade.Play();
		}
	}
	
	public void Dispense()
	{
		if(!IsDispenser) return;

		// The obstacle at the spawn index is cast to DispenserObstacle. If no obstacle is there,
		// the dispense is skipped.
		DispenserObstacle dis = (DispenserObstacle)Globals.Grid.GetObstacleTileAt(mData.Spawn.Index);

		if(dis == null)
		{
			return;
		}

		Wait.For(mDelay, ()=>
		{
			dis.Dispense(1);
		});
	}

	public void DoNothing(float val)
	{

	}

	public void FadeIn(float val)
	{
		mTile.SetOpacity(val);
	}

	public void FinishDrop()
	{
		mTile.SetOpacity(1);
		mTile.Unlock();
		End();
		// Placed after End, this sets the tile exactly on its own index position once the path is
		// finished.
		mTile.gameObject.transform.position = Globals.Grid.GetPositionOf(mData.Index);
	}
}
