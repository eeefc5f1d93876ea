/*
 * Handles a cactus hit on the tiles that GetInstantX returns for Index. Each free tile gives up
 * its letter. Tiles with a real boost stay on the board and are re-indexed; all other tiles are
 * destroyed. The obstacle tile and the deep tile at each index from GetIndicesAtV take one point
 * of Cactus boost damage. The action ends on a 0.4 second timer and does not wait for any
 * animation.
 */
using System;

public class CactusHitAction : BaseAction 
{
	private int Index;
	private bool Quick;

	public CactusHitAction(int index, bool quick)
	{
		Index = index;
		Quick = quick;
	}

	public override bool CanStart ()
	{
		return true;
	}

	public override bool Start()
	{
		base.Start();

		Globals.Grid.SetInstantGrid();

		var targets = Globals.Grid.GetInstantX(Index, 1);

		for (int i = 0; i < targets.Count; i++)
		{
			var tile = targets[i];

			// Null, trapped and hard-locked tiles are skipped entirely. They keep their letter and
			// are not destroyed.
			if (tile == null || tile.Trapped || tile.HardLocked)
				continue;
			
			tile.StopCurrentCascade();
			tile.CollectLetter(true);

			// A tile whose boost is neither NA nor Letter stays on the board. Chain evaluation is
			// turned off and its Index is recomputed from its current world position.
			if (tile.Boost != BoostType.NA && tile.Boost != BoostType.Letter)
			{
				tile.ChainEvaluate = false;
				tile.Index = Globals.Grid.GetIndexAt(tile.gameObject.transform.position);
			}
			else
			{
				Globals.Board.DestroyTileObject(tile, tile.Index, true);
			}
		}

		var obsTargets = Globals.Grid.GetIndicesAtV(Index);

		for (int i = 0; i < obsTargets.Count; i++)
		{
			ActionGetters.GetChainReactionActions(0, obsTargets);
		}

		// The obstacle layer and the deep layer are damaged separately, so a cell that holds both
		// takes one hit on each.
		for (int i = 0; i < obsTargets.Count; i++)
		{
			ObstacleTile obs = Globals.Grid.GetObstacleTileAt(obsTargets[i]);
			if (obs != null) obs.InstantDamage(DamageType.Boost, GameTileType.Cactus, 1);

			ObstacleTile deep = Globals.Grid.GetDeepTileAt(obsTargets[i]);
			if (deep != null) deep.InstantDamage(DamageType.Boost, GameTileType.Cactus, 1);
		}

		Wait.For(0.4f, End);

		return true;
	}
}
