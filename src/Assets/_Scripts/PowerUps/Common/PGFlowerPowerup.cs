using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pre-game boosters that put a special tile on the board: a star falls on a plain color tile and turns it into a
/// sunflower bomb (PGBomb), a lily line clear (PGLineClear) or a butterfly color purge (PGPurge).
/// </summary>
public class PGFlowerPowerup : BasePregamePowerup
{
	private GameTileType mTileType;
	private BoostType mBoost;

	public PGFlowerPowerup(PowerUpType type, GameTileType tileType, BoostType boost) : base(type)
	{
		mTileType = tileType;
		mBoost = boost;
	}

	public override void Activate()
	{
		base.Activate();

		List<GameTile> targets = PickPlainTiles(1);
		if (targets.Count == 0)
		{
			Finish();
			return;
		}

		ActionGroup group = Game.Instance.TileActions.CreateGroup("Pregame" + Type);
		ActionGetters.GetFlowerFallActions(targets[0], 0.25f, group, mTileType, mBoost);
		group.AddCallback(Finish);
		group.Play();
	}
}
