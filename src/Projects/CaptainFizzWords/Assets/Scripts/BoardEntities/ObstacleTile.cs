using UnityEngine;

/// <summary>
/// A tile of the obstacle layer (over the game tile) or of the deep layer (under it). An intrusive obstacle fills its
/// square: no game tile plays there. A trap holds the game tile of its square in place. A deep intrusive obstacle
/// keeps hits off the deep tile under it. Hits come in through Damage and InstantDamage and go to the reaction for their
/// kind, which each obstacle gives.
/// </summary>
public class ObstacleTile : BaseTile
{
	public SpriteRenderer ObjectSprite;

	public int Health;
	public bool Trap;
	public bool Intrusive;
	public bool DeepIntrusive;

	protected BoardTileType mType;
	protected bool mActive;
	protected bool mHighlight;

	// The game tile this obstacle holds, when it is a trap.
	protected GameTile mTrappedTile;

	public BoardTileType Type
	{
		get { return mType; }
	}

	/// <summary>
	/// Raises the obstacle over the darkened board (tutorials, power ups) or puts it back.
	/// </summary>
	public void Highlight(bool b)
	{
		mHighlight = b;
		SetDepth();
	}

	/// <summary>
	/// Holds a game tile in place.
	/// </summary>
	public virtual void SetTrap(GameTile tile)
	{
		mTrappedTile = tile;
		if (mTrappedTile != null)
		{
			mTrappedTile.Trapped = true;
		}
	}

	/// <summary>
	/// Lets the held game tile go.
	/// </summary>
	protected void ReleaseTrap()
	{
		if (mTrappedTile != null)
		{
			mTrappedTile.Unlock();
			mTrappedTile.Trapped = false;
			mTrappedTile = null;
		}
	}

	/// <summary>
	/// The sorting order of the obstacle's sprite for its row.
	/// </summary>
	public virtual void SetDepth()
	{
		if (ObjectSprite == null)
		{
			return;
		}
		int row = Globals.Grid.GetRowOfIndex(Index);
		ObjectSprite.sortingOrder = 500 + 10 * row + 2 + (mHighlight ? 250 : 0);
	}

	public override void Damage(DamageType type, GameTileType color, int amount, ActionSet set)
	{
		switch (type)
		{
			case DamageType.Boost:
				BoostDamage(set, amount);
				break;
			case DamageType.Direct:
				DirectDamage(set, amount);
				break;
			case DamageType.Adjacent:
				NearDamage(amount, color, set);
				break;
		}
	}

	public override void InstantDamage(DamageType type, GameTileType color, int amount)
	{
		switch (type)
		{
			case DamageType.Boost:
				InstantBoostDamage(amount);
				break;
			case DamageType.Direct:
				InstantDirectDamage(amount);
				break;
			case DamageType.Adjacent:
				InstantNearDamage(amount, color);
				break;
		}
	}

	/// <summary>
	/// The reactions to a hit, added to the action set of the hit; an obstacle that does not react to a kind of hit
	/// leaves it as is.
	/// </summary>
	public virtual void BoostDamage(ActionSet set, int amount = 1)
	{
	}

	public virtual void DirectDamage(ActionSet set, int amount = 1)
	{
	}

	public virtual void NearDamage(int amount, GameTileType color, ActionSet set)
	{
	}

	/// <summary>
	/// The reactions to a hit that takes effect at once.
	/// </summary>
	public virtual void InstantBoostDamage(int amount = 1)
	{
	}

	public virtual void InstantDirectDamage(int amount = 1)
	{
	}

	public virtual void InstantNearDamage(int amount, GameTileType color)
	{
	}

	/// <summary>
	/// The settings of the obstacle as text; for most obstacles its health.
	/// </summary>
	public virtual string GetSettingsData()
	{
		return Health.ToString();
	}

	/// <summary>
	/// The settings of the obstacle as the level data keeps them; for most obstacles its health.
	/// </summary>
	public virtual int GetSettingsInt()
	{
		return Health;
	}

	/// <summary>
	/// An action for an obstacle's reaction to a hit, so that it takes effect in its turn in the action set.
	/// </summary>
	protected class HitAction : BaseAction
	{
		private System.Action mHit;

		public HitAction(System.Action hit)
		{
			mHit = hit;
		}

		public override bool CanStart()
		{
			return true;
		}

		public override bool Start()
		{
			base.Start();
			mHit();
			End();
			return true;
		}
	}
}
