/*
 * After a 0.5 second delay, resolves the level and collects every on-board game tile that carries
 * a boost. It bursts them all in one call and ends when the burst reports back, or at once if no
 * tile has a boost.
 */
using System.Collections.Generic;
using UnityEngine;


public class ProcessBoostsAction : BaseAction
{
    public ProcessBoostsAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        Wait.For(0.5f, BurstBoosts);

        return true;
    }

    public void BurstBoosts()
    {
        Game.Instance.CurrentLevel.Resolve();

        var list = new List<GameTile>();

        // Indices run from 0 to Grid.Size - 1. Off-board cells, empty cells and tiles with boost
        // NA are skipped.
        for (int i = 0; i < Globals.Grid.Size; i++)
        {
            if (!Globals.Grid.IsOnBoard(i))
                continue;
            
            GameTile tile = Globals.Grid.GetGameTileAt(i);

            if (tile == null || tile.Boost == BoostType.NA)
                continue;

            list.Add(tile);
        }

        if (list.Count > 0)
        {
            ActionGetters.RunBurstAllBoostsActions(list, End);
        }
        else 
        {
            End();
        }

    }
}
