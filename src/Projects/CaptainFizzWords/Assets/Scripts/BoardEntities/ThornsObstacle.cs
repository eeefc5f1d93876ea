using UnityEngine;

/// <summary>
/// Thorns (BoardTileType.Virus): they fill their square, over the tile they grew on. One hit of a match next to them
/// or of a boost breaks them. The virus manager grows new thorns when it is not calmed by breaking some.
/// </summary>
public class ThornsObstacle : ObstacleTile
{
	private bool mInvulnerable;

	/// <summary>
	/// True once the thorns are breaking, so that a second hit does not break them again.
	/// </summary>
	public bool Invulnerable
	{
		get { return mInvulnerable; }
	}

	public override void Initialize(GameTileData data)
	{
		mType = BoardTileType.Virus;
		mActive = true;
		Intrusive = true;
		DeepIntrusive = true;
		Trap = false;
		Health = 1;
		mInvulnerable = false;

		GameTile tile = Globals.Grid.GetGameTileAt(Index);
		if (tile != null)
		{
			tile.Lock();
		}

		SetSprite();
	}

	public override void SetSprite()
	{
		ObjectSprite.sprite = ResourceManager.GetSprite("Thorns");
	}

	public override void NearDamage(int amount, GameTileType color, ActionSet set)
	{
		set.AddAction(new ReplaceTileAction(Index, ReplaceTileAction.Type.RemoveVirus));
	}

	public override void BoostDamage(ActionSet set, int amount = 1)
	{
		set.AddAction(new ReplaceTileAction(Index, ReplaceTileAction.Type.RemoveVirus));
	}

	public override void InstantNearDamage(int amount, GameTileType color)
	{
		BreakThorns();
	}

	public override void InstantBoostDamage(int amount = 1)
	{
		BreakThorns();
	}

	/// <summary>
	/// Breaks the thorns: frees the tile under them, calms the virus, counts for the thorns objective and plays the
	/// removal, which takes them off the board.
	/// </summary>
	public void BreakThorns()
	{
		if (mInvulnerable)
		{
			return;
		}
		mInvulnerable = true;
		Health = 0;

		GameTile tile = Globals.Grid.GetGameTileAt(Index);
		if (tile != null)
		{
			tile.Unlock();
		}
		Globals.Grid.Change(Index);

		Globals.Level.VirusDamaged();
		Globals.Level.Goals.SetupCollectObjectiveEffect(ObjectiveType.ClearThorns, gameObject.transform.position);

		ActionGroup group = Game.Instance.TileActions.CreateGroup("RemoveThorns" + Index);
		ActionSet set = group.AddActionSet();
		set.AddAction(new ObstacleAction(Index, ObstacleAction.Type.RemoveThorns));
		group.Play();
	}
}
