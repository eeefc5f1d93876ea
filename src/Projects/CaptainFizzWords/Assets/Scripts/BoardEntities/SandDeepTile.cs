using UnityEngine;

/// <summary>
/// Sand under a square (deep layer, BoardTileType.Sand). Its health (the deep settings, at least 1) goes down by one
/// when the tile over it is matched or a boost hits the square; at none it is cleared.
/// </summary>
public class SandDeepTile : ObstacleTile
{
	public override void Initialize(GameTileData data)
	{
		mType = BoardTileType.Sand;
		mActive = true;
		Intrusive = false;
		DeepIntrusive = false;
		Trap = false;
		Health = (data.DeepSettings > 0) ? data.DeepSettings : 1;

		SetSprite();
	}

	public override void SetSprite()
	{
		ObjectSprite.sprite = ResourceManager.GetSprite(mType.ToString() + "_" + Health.ToString());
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
	/// At no health it is cleared off.
	/// </summary>
	protected virtual void Cleared()
	{
		Globals.Board.DestroyDeepTile(this);
	}
}
