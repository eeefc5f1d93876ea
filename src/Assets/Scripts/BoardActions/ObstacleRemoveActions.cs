/*
 * Two board actions that remove a blossom obstacle tile. The collect variant spawns an
 * objective-collection effect reporting a Blossom objective, and the break variant spawns only a
 * break effect. Both destroy the tile object immediately and end after a fixed 0.25 second wait.
 */
using UnityEngine;
using System.Linq;
using System;

public class BlossomCollectAction : BaseAction
{
    public GameTile mTile;

    public BlossomCollectAction(GameTile tile)
    {
        mTile = tile;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        base.Start();

        GameObject go = ResourceManager.Create("FX_BlossomCollectObjective", mTile.ControlObj.transform.position);
        ObjectiveCollectionHandler handle = go.GetComponent<ObjectiveCollectionHandler>();
        handle.Activate(ObjectiveType.Blossom);

        // The tile is destroyed before the wait, so the wait only keeps the action open while the
        // effect plays.
        Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        Wait.For(0.25f, End);
        return true;
    }
}

public class BlossomBreakAction : BaseAction
{
    public GameTile mTile;

    public BlossomBreakAction(GameTile tile)
    {
        mTile = tile;
    }

    public override bool CanStart() { return true; }

    public override bool Start()
    {
        base.Start();

        GameObject go = ResourceManager.Create("FX_BlossomBreak", mTile.ControlObj.transform.position);

        Globals.Board.DestroyTileObject(mTile, mTile.Index, true);

        Wait.For(0.25f, End);
        return true;
    }
}
