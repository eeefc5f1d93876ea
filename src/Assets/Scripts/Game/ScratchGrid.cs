/*
 * Builds a working copy of the live grid, with one ScratchTile per cell in the same row-major
 * order, so that tile placement and movement can be tried while only this array changes. Each cell
 * records its colored tile, its board type (Empty off the board, Normal, or an obstacle type) and
 * an id. The Place and Move calls act only on Normal cells. The below and diagonal-below lookups
 * return a new Empty tile past the grid edge. The Checked flag lets a pass skip tiles it has
 * already visited until UnCheckAll clears it.
 */
using UnityEngine;
using System.Text;

public class ScratchGrid
{
    /// <summary>
    /// One entry per grid cell, indexed like Globals.Grid.
    /// </summary>
    private ScratchTile[] mTiles;
    /// <summary>
    /// The constructor hands out ids 0 to Size-1, one per cell, and GetNextId continues from there.
    /// </summary>
    private int mNextId;

    /// <summary>
    /// Cells off the board become Empty. Board cells with no game tile become Normal or take the
    /// obstacle's type. Cells with a game tile copy its type and board type, and copy
    /// IsLockedOrBlocked into Locked.
    /// </summary>
    public ScratchGrid()
    {
        // Without a current level, the constructor returns before creating any tiles.
        if (Game.Instance.CurrentLevel == null)
        {
            return;
        }
        mNextId = 0;
        mTiles = new ScratchTile[Globals.Grid.Size];
        for (int i = 0; i < mTiles.Length; i++)
        {
			//outside of board
			if (!Globals.Grid.IsOnBoard(i))
			{
				mTiles[i] = new ScratchTile(GameTileType.None, BoardTileType.Empty, mNextId);
				mNextId++;
			}
			//Empty is it's on the board but no tile is there
			else if (Globals.Grid.GetGameTileAt(i) == null)
			{
				//Empty is only possible to place
				if (Globals.Grid.GetObstacleTileAt(i) == null)
				{
                mTiles[i] = new ScratchTile(GameTileType.None, BoardTileType.Normal, mNextId);
                mNextId++;
				}
				//Obstacle won't be able to have a tile over it
				else
				{
					mTiles[i] = new ScratchTile(GameTileType.None, Globals.Grid.GetObstacleTileAt(i).Type, mNextId);
					mNextId++;
				}
			} 
			//Only gametile
			else if (Globals.Grid.GetObstacleTileAt(i) == null)
			{
				mTiles[i] = new ScratchTile(Globals.Grid.GetGameTileAt(i).Type, BoardTileType.Normal, mNextId);
                mTiles[i].Locked = (Globals.Grid.IsLockedOrBlocked(i));
                mNextId++;
			}
			//Combination of the two
			else
			{
				mTiles[i] = new ScratchTile(Globals.Grid.GetGameTileAt(i).Type, Globals.Grid.GetObstacleTileAt(i).Type, mNextId);
                mTiles[i].Locked = (Globals.Grid.IsLockedOrBlocked(i));
                mNextId++;
			}
			
        }

    }

    public int GetNextId()
    {
        int output = mNextId;
        mNextId++;
        return output;
    }
    public ScratchTile GetTileAt(int index)
    {
        return mTiles[index];
    }

    /// <summary>
    /// Overwrites the cell with a new tile that uses the given id; does nothing on Empty or
    /// obstacle cells.
    /// </summary>
    public void PlaceTile(GameTileType t, int i, int id)
    {
        //If there's an obstacle, return and fail to place
        if (mTiles[i].Board != BoardTileType.Normal)
        {
            return;
        }
        mTiles[i] = new ScratchTile(t, BoardTileType.Normal, id);
    }

    /// <summary>
    /// Stores the given object itself, so later changes to it show up in the grid.
    /// </summary>
    public void PlaceTile(ScratchTile st, int i)
    {
        if (mTiles[i].Board != BoardTileType.Normal)
        {
            return;
        }
        mTiles[i] = st;
    }

    /// <summary>
    /// Both cells must be Normal, or nothing changes. The source becomes an empty Normal tile with
    /// id -1, and st is placed at the target whatever the source held.
    /// </summary>
    public void MoveTile(ScratchTile st, int source, int target)
    {
        if (mTiles[target].Board != BoardTileType.Normal || mTiles[source].Board != BoardTileType.Normal)
            return;

        mTiles[source] = new ScratchTile();
        mTiles[target] = st;
    }

    public void MoveTile(int source, int target)
    {
        if (mTiles[target].Board != BoardTileType.Normal || mTiles[source].Board != BoardTileType.Normal)
            return;
        ScratchTile st = mTiles[source];
        mTiles[source] = new ScratchTile();
        mTiles[target] = st;
    }

    /// <summary>
    /// Moves only the tile type and id, while board type, Locked and Checked stay with each cell.
    /// No board check is made, and the target's previous tile and id are overwritten.
    /// </summary>
    public void MoveGameTileOnly(int source, int target)
    {
        GameTileType sourceTile = mTiles[source].Tile;
        int sourceId = mTiles[source].Id;

        mTiles[source].Tile = GameTileType.None;
        mTiles[source].Id = -1;

        mTiles[target].Tile = sourceTile;
        mTiles[target].Id = sourceId;

    }

    /// <summary>
    /// Resets the cell to an empty Normal tile with id -1, whatever its board type was before.
    /// </summary>
    public void ClearAt(int i)
    {
        mTiles[i] = new ScratchTile(GameTileType.None, BoardTileType.Normal, -1);
    }

    public void ClearAll()
    {
        for (int i = 0; i < mTiles.Length; i++)
        {
            mTiles[i] = new ScratchTile(GameTileType.None, BoardTileType.Normal, -1);
        }
    }

    /// <summary>
    /// False for indices outside the array as well as for Empty cells.
    /// </summary>
    public bool IsOnBoard(int index)
    {
        if (index < 0 || index >= mTiles.Length)
            return false;

        return (mTiles[index].Board != BoardTileType.Empty);
    }

    /// <summary>
    /// Last-row cells get a new Empty tile; with width 9 and 81 cells, indices 72 to 80 have
    /// nothing below.
    /// </summary>
    public ScratchTile GetBelow(int index)
    {
        if (index >= mTiles.Length - Globals.Grid.Width)
        {
            return new ScratchTile(GameTileType.None, BoardTileType.Empty, -1);
        }
        return mTiles[index + Globals.Grid.Width];
    }

    /// <summary>
    /// Cells in the right column or the last row get a new Empty tile; otherwise it returns one row
    /// down and one column right, so index 10 gives 20 on a width-9 grid.
    /// </summary>
    public ScratchTile GetRightBelow(int index)
    {
        int col = Globals.Grid.GetColOfIndex(index);
        if (col == Globals.Grid.Width - 1 || index >= mTiles.Length - (Globals.Grid.Width + 1))
        {
            return new ScratchTile(GameTileType.None, BoardTileType.Empty, -1);
        }
        return mTiles[index + Globals.Grid.Width + 1];
    }

    /// <summary>
    /// Cells in the left column or the last row get a new Empty tile; otherwise it returns one row
    /// down and one column left, so index 10 gives 18 on a width-9 grid.
    /// </summary>
    public ScratchTile GetLeftBelow(int index)
    {
        int col = Globals.Grid.GetColOfIndex(index);
        if (col == 0 || index >= mTiles.Length - (Globals.Grid.Width - 1))
        {
            return new ScratchTile(GameTileType.None, BoardTileType.Empty, -1);
        }
        return mTiles[index + Globals.Grid.Width - 1];
    }

    public void UnCheckAll()
    {
        for (int i = 0; i < mTiles.Length; i++)
        {
            mTiles[i].UnCheck();
        }
    }

    /// <summary>
    /// Logs the grid one row per line after the caller's label: a space for Empty, '.' and 'O' for
    /// Normal without and with a tile, 'S' and 'T' for Slick without and with a tile, and 'X' for
    /// any other board type.
    /// </summary>
    public void PrintGrid(string s)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("-------- CASCADE GRID ---------\n" + s + "\n");
        for (int i = 0; i < mTiles.Length; i++)
        {
            if (mTiles[i].Board == BoardTileType.Empty)
            {
                sb.Append(" ");
            }
            else if (mTiles[i].Board == BoardTileType.Normal)
            {
                if (mTiles[i].Tile == GameTileType.None)
                    sb.Append(".");
                else
                    sb.Append("O");
            }
            else if (mTiles[i].Board == BoardTileType.Slick)
            {
                if (mTiles[i].Tile == GameTileType.None)
                    sb.Append("S");
                else
                    sb.Append("T");
            }
            else
            {
                sb.Append("X");
            }

            if ((i + 1) % Globals.Grid.Width == 0)
                sb.Append("\n");
        }
        Logger.Log(sb.ToString(), 2);
    }
}



public class ScratchTile
{
    //Tile is what colored tile gets placed first there
    //Board are blockers, slicks and empty will happen later.
    public GameTileType Tile;
    public BoardTileType Board;
#region Temp Data
    /// <summary>
    /// Copied from the live grid at construction; it excludes the tile from IsFree.
    /// </summary>
    public bool Locked;
    /// <summary>
    /// Set by Check and cleared by UnCheck or UnCheckAll; it excludes the tile from IsFree.
    /// </summary>
    public bool Checked;
    public int Id;

    public ScratchTile()
    {
        Tile = GameTileType.None;
        Board = BoardTileType.Normal;
        Locked = false;
        Checked = false;
        Id = -1;
    }

    public ScratchTile(GameTileType t, BoardTileType b, int id)
    {
        Tile = t;
        Board = b;
        Id = id;
        Locked = false;
        Checked = false;
    }
#endregion

    public bool IsEmpty
    {
        get
        {
            return Tile == GameTileType.None && Board == BoardTileType.Normal;
        }
    }
    /// <summary>
    /// True only for a tile on a Normal cell that is neither locked nor checked.
    /// </summary>
    public bool IsFree
    {
        get
        {
            return Tile != GameTileType.None && Board == BoardTileType.Normal && !Locked && !Checked;
        }
    }

    public void Check()
    {
        Checked = true;
    }
    public void UnCheck()
    {
        Checked = false;
    }

}
