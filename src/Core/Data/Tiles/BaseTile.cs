/*
 * Base Unity component for board tiles. It holds lock, freeze and chain-evaluation flags and an
 * index, plus virtual hooks that do nothing here. Tiles have two lock levels, hard and soft, and
 * Locked reports either.
 */
using UnityEngine;

public class BaseTile : MonoBehaviour 
{
	public int id;

	public StateMachine mStates;

	protected bool mLocked = false;
	protected bool mSoftLocked = false;
	protected bool mFrozen = false;
	protected bool mChainEval = false;
	
	/// <summary>
	/// Stays -1 until Index is assigned.
	/// </summary>
	protected int mIndex = -1;
	
	public TileAction CurrentAction;
	
	public bool Locked {
		// True for a hard or a soft lock; HardLocked reports only the hard one.
		get { return mLocked || mSoftLocked; }
	}
	
	public bool HardLocked {
		get { return mLocked; }
	}
	
	public bool SoftLocked {
		get { return mSoftLocked; }
	}	
	
	public bool Frozen {
		get { return mFrozen; }
	}
	
	public bool ChainEvaluate {
		get { return mChainEval; }
		set { mChainEval = value; }
	}
	
	public void Lock() {
		// A hard lock replaces a soft one, so only mLocked remains set.
		mSoftLocked = false;
		mLocked = true;
	}
	
	public void SoftLock() {
		// Leaves any hard lock in place.
		mSoftLocked = true;
	}
	
	public void Unlock() {
		mLocked = false;
		mSoftLocked = false;
	}
	
	public void Freeze() {
		// A frozen tile is also hard-locked.
		Lock();
		mFrozen = true;
	}
	
	public void UnFreeze() {
		// Clears both lock levels as well, including a soft lock taken before freezing.
		Unlock();
		mFrozen = false;
	}
	
	public int Index {
		get { return mIndex; }
		set { mIndex = value; }
	}


	void Start ()
	{
	}

	void Update ()
	{
	}

	public virtual void Initialize (GameTileData data)
	{
	}

	public virtual void Terminate ()
	{
	}

	public virtual void SetSprite ()
	{
	}

	public virtual void SetSpriteTo (string s)
	{

	}

	public virtual void Damage (DamageType type, GameTileType color, int amount, ActionSet set) {}
	public virtual void InstantDamage (DamageType type, GameTileType color, int amount) {}
}
