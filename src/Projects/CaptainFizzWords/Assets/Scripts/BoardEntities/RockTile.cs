using UnityEngine;

/// <summary>
/// A rock. As a block (BoardTileType.Block) it fills its square; as a letter lock (BoardTileType.LetterLock) it holds
/// the letter tile of its square. Its health (the obstacle settings, at least 1) goes down by one for each hit of a
/// match next to it or of a boost, and for a match of the tile it holds; at none it breaks.
/// </summary>
public class RockTile : ObstacleTile
{
	public override void Initialize(GameTileData data)
	{
		mType = data.Board;
		mActive = true;
		Health = (data.ObstacleSettings > 0) ? data.ObstacleSettings : 1;

		if (mType == BoardTileType.LetterLock)
		{
			Intrusive = false;
			DeepIntrusive = false;
			Trap = true;
			SetTrap(Globals.Grid.GetGameTileAt(Index));
		}
		else
		{
			Intrusive = true;
			DeepIntrusive = true;
			Trap = false;
		}

		SetSprite();
	}

	public override void SetSprite()
	{
		ObjectSprite.sprite = ResourceManager.GetSprite(mType.ToString() + "_" + Health.ToString());
	}

	public override void NearDamage(int amount, GameTileType color, ActionSet set)
	{
		set.AddAction(new ReplaceTileAction(Index, ReplaceTileAction.Type.DamageRock));
	}

	public override void BoostDamage(ActionSet set, int amount = 1)
	{
		set.AddAction(new ReplaceTileAction(Index, ReplaceTileAction.Type.DamageRock));
	}

	public override void DirectDamage(ActionSet set, int amount = 1)
	{
		set.AddAction(new ReplaceTileAction(Index, ReplaceTileAction.Type.DamageRock));
	}

	public override void InstantNearDamage(int amount, GameTileType color)
	{
		DoDamage();
	}

	public override void InstantBoostDamage(int amount = 1)
	{
		DoDamage();
	}

	public override void InstantDirectDamage(int amount = 1)
	{
		DoDamage();
	}

	/// <summary>
	/// Takes one hit: cracks, or breaks at no health left (lets its tile go, counts for the rocks objective, leaves the
	/// board).
	/// </summary>
	public void DoDamage()
	{
		Health -= 1;
		if (Health > 0)
		{
			SetSprite();
			return;
		}

		ReleaseTrap();
		if (mType == BoardTileType.Block)
		{
			Globals.Level.Goals.SetupCollectObjectiveEffect(ObjectiveType.ClearRocks, gameObject.transform.position);
		}
		Globals.Grid.Change(Index);
		Globals.Board.DestroyObstacle(this);
	}
}
