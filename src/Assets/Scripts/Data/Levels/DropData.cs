/*
 * Describes one tile drop on the grid: either a tile already on the board falling some rows, or a
 * new tile coming out of a Dispenser. It records the start and end positions, the landing index
 * and the tile type to place. A null Spawn tells the two cases apart, and FirstBoardIndex branches
 * on it.
 */
using UnityEngine;

public class DropData
{
    public Dispenser Spawn;
    public Direction Start;
    public Direction End;
    public int Index;

    public GameTileType DropTileType;

    public int FallDist;

    public int DispenseTotal;

    public bool UsePayloadSettings;

    
    // Automatically Dropped from Falling
    public DropData(int start, int fallDist)
    {
        Spawn = null;
        Start = Globals.Grid.GetDirectionAt(start);
        // The landing index is start moved fallDist rows along y, and End is read back from that
        // index so both name the same cell.
        Index = Globals.Grid.GetIndexRelativeTo(start, new Direction(0, fallDist));
        End = Globals.Grid.GetDirectionAt(Index);
        DropTileType = Globals.Grid.GetGameTileAt(start).Type;
        FallDist = fallDist;
    }

    // Dropped From Dispenser
    public DropData(Dispenser dis, int fallDist, int dispenseTotal)
    {
        DispenseTotal = dispenseTotal;
        Spawn = dis;
        if (dis.Top)
        {
            // Top dispensers start the tile above CreationPos by the rows not yet fallen:
            // CreationPos (3,0), DispenseTotal 4 and fallDist 1 give Start (3,-3) and End (3,1).
            Start = new Direction(dis.CreationPos.x, dis.CreationPos.y - (DispenseTotal-fallDist));
        }
        else
        {
            Start = dis.CreationPos;
        }

        End = new Direction(Start.x, dis.CreationPos.y + fallDist);
        Index = Globals.Grid.GetIndexAt(End, false);
        // Only when Tally returns true does the drop take the dispenser's tile type and payload
        // settings; otherwise its type is None.
        if(dis.Tally())
        {
            UsePayloadSettings = true;
            DropTileType = dis.TileType;
        }
        else
        {
            DropTileType = GameTileType.None;
        }
        FallDist = fallDist;
    }


    public int FirstBoardIndex
    {
        get
        {
            if (Spawn == null)
            {
                // For a falling tile this adds one grid width to Start's index, giving the cell
                // one row past Start.
                return Globals.Grid.GetIndexAt(Start, false) + Globals.Grid.Width;
            }
            else
            {
                Direction firstBoard = new Direction(Spawn.CreationPos.x, Spawn.CreationPos.y + 1);
                return Globals.Grid.GetIndexAt(firstBoard, false);
            }
        }
    }



}
