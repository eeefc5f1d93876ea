/*
 * Slides an obstacle tile to a grid cell with a 0.25 second iTween move. On End it places the tile
 * at that index in the grid and marks the given game tile as trapped. Start always returns true,
 * and completion comes from iTween's completion callback, which passes this action back as the
 * parameter.
 */
using UnityEngine;

public class ActorAction : BaseAction
{   
    private ObstacleTile mEnemy;

    private GameTile mGameTile;

    /// <summary>
    /// Grid index of the destination cell.
    /// </summary>
    private int mTarget;

    public ActorAction(ObstacleTile enemy, GameTile tile, int targetIndex)
    {
        mEnemy = enemy;
        mGameTile = tile;
        mTarget = targetIndex;
    }

    public override void Initialize()
    {

    }

    public override void ActiveUpdate()
    {

    }

    public override bool Start()
    {
        base.Start();
        Vector3 pos = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(mTarget);
        iTween.MoveTo(mEnemy.gameObject, iTween.Hash("position", pos, "time", 0.25f, "easeType", "easeOutQuart", "oncompletetarget", Game.Instance.TileActions.gameObject, "onComplete", "ActionOnComplete", "oncompleteparams", this));
        return true;
    }

    public override void End()
    {
        base.End();
        // Placement happens after base.End, so the set has already been told this action finished
        // when the tile lands in the grid.
        Game.Instance.CurrentLevel.Board.Grid.PlaceTile(mEnemy, mTarget);
        if(null != mGameTile)
        {
            mGameTile.Trapped = true;
        }
    }

    public override bool CanStart()
    {
        return true;
    }
}
