/*
 * Holds a power-up's identity, availability and lock, with Useable true only while available and
 * unlocked. Activate locks it. Cancel and Complete both unlock it, reset the move timer and end
 * the active power-up. Only Complete spends one item from the inventory (skipped during tutorials)
 * and sends EndBooster. Cancel runs its optional callback last. The input hooks do nothing and are
 * left for subclasses.
 */
using System;
using UnityEngine;

public class BasePowerUp
{
	public RCRID ID;
	public PowerUpType Type;
	public bool Available;

	protected bool mLocked = false;

	public bool Useable { get { return Available && !mLocked; } }
	
	public virtual void Activate()
	{
		mLocked = true;
	}
	
	public virtual void Cancel(System.Action endAction = null)
	{
		mLocked = false;
		Game.Instance.ResetMoveTime();
		Game.Instance.PowerUps.EndActive();
		Available = true;
		
		if(endAction != null)
		{
			endAction();
		}
	}

	public virtual void Complete()
	{
		mLocked = false;
		Game.Instance.ResetMoveTime();
		Game.Instance.PowerUps.EndActive();
		Available = true;

		if(!Game.Instance.Tutorials.IsActive)
		{
			Inventory.Spend(ID, 1);
		}

		Signal.Send(SigType.EndBooster, Type);
	}

	public virtual void TileSelect(GameTile tile)
	{
	}

	public virtual void Swipe(Vector2 start, Vector2 dir)
	{
	}

	public virtual void Release(Vector2 pos)
	{
	}

	public virtual void Drag(Vector2 delta)
	{
	}
}
