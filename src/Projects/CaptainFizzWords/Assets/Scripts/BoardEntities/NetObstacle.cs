using UnityEngine;

/// <summary>
/// Vines (BoardTileType.Net): they hold the tile of their square. Its health (the obstacle settings, at least 1) goes
/// down by one when the tile is matched or a boost hits the square; at none the vines break and let the tile go.
/// </summary>
public class NetObstacle : ObstacleTile
{
	public override void Initialize(GameTileData data)
	{
		mType = BoardTileType.Net;
		mActive = true;
		Intrusive = false;
		DeepIntrusive = false;
		Trap = true;
		Health = (data.ObstacleSettings > 0) ? data.ObstacleSettings : 1;

		SetTrap(Globals.Grid.GetGameTileAt(Index));
		SetSprite();
	}

	public override void SetSprite()
	{
		ObjectSprite.sprite = ResourceManager.GetSprite("Net_" + Health.ToString());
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

		ReleaseTrap();
		Globals.Level.Goals.SetupCollectObjectiveEffect(ObjectiveType.BreakVines, gameObject.transform.position);
		Globals.Grid.Change(Index);
		Globals.Board.DestroyObstacle(this);
	}
}
