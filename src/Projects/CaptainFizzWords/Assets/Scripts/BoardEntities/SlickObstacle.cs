using UnityEngine;

/// <summary>
/// A slick over a square (BoardTileType.Slick): tiles move through and rest on it as on a plain square. Its health (the
/// obstacle settings, at least 1) goes down by one when the tile on it is matched or a boost hits the square; at none
/// it is wiped off.
/// </summary>
public class SlickObstacle : ObstacleTile
{
	public override void Initialize(GameTileData data)
	{
		mType = BoardTileType.Slick;
		mActive = true;
		Intrusive = false;
		DeepIntrusive = false;
		Trap = false;
		Health = (data.ObstacleSettings > 0) ? data.ObstacleSettings : 1;

		SetSprite();
	}

	public override void SetSprite()
	{
		ObjectSprite.sprite = ResourceManager.GetSprite(mType.ToString() + "_" + Health.ToString());
	}

	public override void DirectDamage(ActionSet set, int amount = 1)
	{
		set.AddAction(new HitAction(TakeHit));
	}

	public override void BoostDamage(ActionSet set, int amount = 1)
	{
		set.AddAction(new HitAction(TakeHit));
	}

	public override void InstantDirectDamage(int amount = 1)
	{
		TakeHit();
	}

	public override void InstantBoostDamage(int amount = 1)
	{
		TakeHit();
	}

	protected void TakeHit()
	{
		if (Health <= 0)
		{
			return;
		}
		Health -= 1;
		if (Health > 0)
		{
			SetSprite();
			return;
		}
		Cleared();
	}

	/// <summary>
	/// At no health it is wiped off.
	/// </summary>
	protected virtual void Cleared()
	{
		Globals.Board.DestroyObstacle(this);
	}
}
