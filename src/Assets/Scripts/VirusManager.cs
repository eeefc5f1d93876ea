/*
 * Tracks the grid indices holding virus obstacles and spreads the virus onto adjacent colour
 * tiles. The first GetAngry only arms spreading; each later call spreads once and re-arms, until
 * CalmDown disarms and rescans. When candidates exist but none pass the board's null-or-locked
 * filter, a non-rage infection adds one point of rage. RageSpread spends rage one infection at a
 * time, recursing until rage runs out, an infection fails or no candidate is left. Each infection
 * locks the tile, records its index, updates the clear-thorns goal and places a virus obstacle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VirusManager
{
    /// <summary>
    /// The getter clamps negative rage to 0, so Enraged is true only for positive rage.
    /// </summary>
    public bool Enraged { get { if (mRage < 0) { mRage = 0; } return mRage > 0; } }
    private System.Collections.Generic.List<int> mVirusSquares = new System.Collections.Generic.List<int>();
    private int mRage;
    private bool mAngry;

    private Random rng = new Random();

    public VirusManager()
    {
        FindVirus();
    }

    public void FindVirus()
    {
        mVirusSquares.Clear();
        for (int i = 0; i < Game.Instance.CurrentLevel.Data.Grid.Count; i++)
        {
            if (Globals.Grid.GetObstacleTileAt(i) != null && Globals.Grid.GetObstacleTileAt(i).Type == BoardTileType.Virus)
            {
                mVirusSquares.Add(i);
            }
        }
    }

    public void GetAngry()
    {
        if (mAngry)
        {
            Spread();
        }
        mAngry = true;
    }

    public void CalmDown()
    {
        mAngry = false;
        FindVirus();
    }

    public void Spread()
    {
        // There is no spreading once time runs out in speed mode, or once moves run out in any
        // other mode.
        if (Globals.Level.Data.Mode == LevelModeType.Speed)
        {
            if (Globals.Level.Goals.TimeRemaining <= 0)
            {
                return;
            }
        }
        else if( Globals.Level.Goals.MovesRemaining <= 0)
        {
            return;
        }

        if (mVirusSquares.Count == 0 || !mAngry)
        {
            return;
        }

        // With no adjacent candidates, both anger and rage are cleared.
        if (FindValids().Count == 0)
        {
            mAngry = false;
            mRage = 0;
            return;
        }

        mAngry = false;
        InfectIndexInGroup();
    }

    public void RageSpread()
    {
        if (mVirusSquares.Count == 0)
        {
            Logger.Log("ERROR: RageSpread is being called with no Virus present!");
            return;
        }

        if (FindValids().Count == 0)
        {
            mRage = 0;
            mAngry = false;
            return;
        }

        if (InfectIndexInGroup(true))
        {
            mRage--;
        }
        else
        {
            // A failed infection stops here without spending rage.
            return;
        }

        if (Enraged)
        {
            RageSpread();
        }
    }

    public bool InfectIndexInGroup(bool rage = false)
    {
        List<int> validIndexes = Globals.Board.NullOrLockedFilter(FindValids());

        if (validIndexes.Count == 0)
        {
            if (!rage)
            {
                mRage++;
            }
            return false;
        }

        // Random.Range with int arguments excludes the upper bound, so any valid index can be
        // picked.
        int index = validIndexes[Random.Range(0, validIndexes.Count)];
        GameTile gt = Globals.Grid.GetGameTileAt(index);
        if (gt == null)
        {
            Logger.Log("ERROR: Virus was called to spread on a null GameTile square.");
            return false;
        }
        gt.Lock();
        mVirusSquares.Add(index);
		Globals.Level.Goals.ChangeClearAllTarget(ObjectiveType.ClearThorns);
        Game.Instance.CurrentLevel.Board.CreateObstacleOnGrid(index, BoardTileType.Virus);

        return true;
    }

    /// <summary>
    /// Returns the first entry of indices that is a recorded virus square, or -1 if there is none,
    /// so the caller's order decides which one wins.
    /// </summary>
    public int FindThornsIndexFromList(List<int> indices)
    {
        for (int i = 0; i < indices.Count; i++)
        {
            if (mVirusSquares.Contains(indices[i]))
            {
                return indices[i];
            }
        }

        return -1;
    }

    private System.Collections.Generic.List<int> FindValids()
    {
        // Rescans first, so adjacency is computed from the grid as it is now.
        FindVirus();

        List<int> target = Globals.Grid.GetIndicesAdjacentToGroup(mVirusSquares);

        // Only adjacent squares with no obstacle and a colour game tile are kept; the loop walks
        // backwards so RemoveAt is safe mid-loop.
        for (int i = target.Count - 1; i >= 0; i--)
        {
            if (Globals.Grid.GetObstacleTileAt(target[i]) != null)
            {
                target.RemoveAt(i);
            }
            else
            {
                GameTile gt = Globals.Grid.GetGameTileAt(target[i]);
                if (gt == null)
                {
                    target.RemoveAt(i);
                }
                else
                {
                    if (!gt.IsColorTile)
                    {
                        target.RemoveAt(i);
                    }
                }
            }
        }

        return target;
    }
}
