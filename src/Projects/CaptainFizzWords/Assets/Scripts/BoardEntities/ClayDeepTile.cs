using UnityEngine;

/// <summary>
/// Clay under a square (deep layer, BoardTileType.Clay). Its health (the deep settings, at least 1) goes down by one
/// when the tile over it is matched, a match is made next to it or a boost hits the square; at none it is cleared and
/// counts for the clay objective.
/// </summary>
public class ClayDeepTile : ObstacleTile
{
	public override void Initialize(GameTileData data)
	{
		mType = BoardTileType.Clay;
		mActive = true;
		Intrusive = false;
		DeepIntrusive = false;
		Trap = false;
		Health = (data.DeepSettings > 0) ? data.DeepSettings : 1;

		SetSprite();
	}

	public override void SetSprite()
	{
		ObjectSprite.sprite = ResourceManager.GetSprite("Clay_" + Health.ToString());
	}

	/// <summary>
	/// Deep tiles are drawn under the board's tiles.
	/// </summary>
	public override void SetDepth()
	{
		int row = Globals.Grid.GetRowOfIndex(Index);
		ObjectSprite.sortingOrder = 300 + 10 * row + (mHighlight ? 250 : 0);
	}

	public override void DirectDamage(ActionSet set, int amount = 1)
	{
		set.AddAction(new HitAction(TakeHit));
	}

	public override void NearDamage(int amount, GameTileType color, ActionSet set)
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

	public override void InstantNearDamage(int amount, GameTileType color)
	{
		TakeHit();
	}

	public override void InstantBoostDamage(int amount = 1)
	{
		TakeHit();
	}

	private void TakeHit()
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
		Globals.Level.Goals.ObjectiveCollected(ObjectiveType.Clay);
		Globals.Board.DestroyDeepTile(this);
	}
}
