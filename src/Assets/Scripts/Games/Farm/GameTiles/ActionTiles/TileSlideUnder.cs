/*
 * Slides the tile that passes behind another during a swap to grid index To. In quick play this is
 * a 0.1 s slide whose tween calls End. Otherwise the tile's z is first set to the target's depth,
 * and then a 0.3 s move starts after a 0.1 s delay. Completion is reported through
 * ActionOnComplete on TileActions. The spine swap animation plays only for tiles that have a spine
 * object and are not part of a returning swap.
 */
using UnityEngine;
using System.Collections;
 
/**
 * 
 * The TileSlideUnder class is for the object that gets swapped "behind" another on
 * the Y axis in an effort to give the game a pseudo-3D effect
 */


public class TileSlideUnderAction : BaseAction
{
    private GameTile Tile;
    private int From;
    private int To;
    private bool Return;

    public TileSlideUnderAction(GameTile t, int start, int end, bool returnSwap)
    {
        Tile = t;
        From = start;
        To = end;
        Return = returnSwap;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        GameTile current = Tile;
        Vector3 position = Globals.Grid.GetPositionOf(To);

        if (Globals.QuickPlay)
        {
            TweenComp tween = Tween.CreateComp("SlideBounceTileAction");
            var seq = tween.AddSequence(Tile.gameObject, End);
            seq.AddClip(Tween.MoveTo(position, 0.1f, EaseType.EaseInQuad));
            tween.Play();
        }
        else
        {
            if (Tile.SpineAnimObj != null && !Return)
            {
                Tile.SpineSwap(Globals.Grid.GetDifferenceBetween(From, To));
            }

            Vector3 localpos = current.gameObject.transform.localPosition;
            // Setting z before the move gives the tile its final depth for the whole slide, so it
            // draws at that depth while passing the other tile.
            localpos.z = position.z;
            current.gameObject.transform.localPosition = localpos;

            // The delay plus the move time means completion comes about 0.4 s after Start.
            Hashtable endArgs = iTween.Hash (
                "position",         position, 
                "time",             0.3f, 
                "delay",            0.1f, 
                "easeType",         "easeOutCubic",
                "oncompletetarget", Game.Instance.TileActions.gameObject, 
                "onComplete",       "ActionOnComplete", 
                "oncompleteparams", this
                );
            
            // Tween in the new position (local)
            iTween.MoveTo(Tile.gameObject, endArgs);
        }

        return true;
    }
}
