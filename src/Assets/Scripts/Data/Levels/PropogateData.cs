/*
 * Holds one propagation of a tile along a path of grid directions. It starts either from a match,
 * with the tile read at the source cell and Spawn null, or from a Dispenser, whose type is taken
 * only when Tally returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropogateData
{
    public Dispenser Spawn; // Null for from matches
    public Direction StartDirection;

    public int Index;
    public GameTileType TileType;

    public int PropoStepStart;

    public GameTile Tile;
    public List<Direction> PropoPath = new List<Direction>();

    public bool UsePayloadSettings;

    public PropogateData(Direction fromDir, Direction toDir)
    {
        Spawn = null;
        Tile = Globals.Grid.GetGameTileAt(fromDir);
        StartDirection = fromDir;
        PropoPath.Add(toDir);
    } // from a Match

    public PropogateData(Dispenser dispenser)
    {
        Spawn = dispenser;
        StartDirection = dispenser.CreationPos;
        if(dispenser.Tally())
        {
            UsePayloadSettings = true;
            TileType = dispenser.TileType;
        }
        else
        {
            TileType = GameTileType.None;
        }
       
    } // from a Dispenser

    /// <summary>
    /// Pops the last path step and stores its grid index in Index, so Index follows the most
    /// recently removed step; the path must be non-empty or the list indexer throws.
    /// </summary>
    public void RemoveLast()
    {
        Index = Globals.Grid.GetIndexAt(PropoPath[PropoPath.Count - 1], false);
        PropoPath.RemoveAt(PropoPath.Count - 1);
    }

}
