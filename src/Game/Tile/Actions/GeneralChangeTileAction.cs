/*
 * Turns one board tile, either a game tile or an obstacle, into a new game tile, with a
 * color-change effect played over it first. The constructors record the tile, the target type,
 * whether to give it a letter, and which kind of tile is being replaced. Start copies the tile's
 * index and spawns the effect. The effect's completion callback then destroys the old tile,
 * creates the replacement and ends the action. A null tile, a missing effect object or a missing
 * effect component each end the action at once with nothing changed.
 */
using System;
using UnityEngine;

public class GeneralChangeTileAction : BaseAction
{
    public BaseTile OriginalTile;
	public GameTileType NewTile;
	public BoardTileType NewObstacle;
	public bool UseLetter;
    /// <summary>
    /// Set to true by the GameTile constructors and false by the ObstacleTile ones; it decides
    /// which cast and destroy call the completion callback uses.
    /// </summary>
    public bool ChangeFromGameTile;
    public int Index;

    public GeneralChangeTileAction(GameTile originalTile, GameTileType newType, bool letter)
    {
        ChangeFromGameTile = true;
        OriginalTile = originalTile;
        NewTile = newType;
        UseLetter = letter;
    }

    public GeneralChangeTileAction(GameTile originalTile, BoardTileType newType, bool letter)
    {
        ChangeFromGameTile = true;
        OriginalTile = originalTile;
        NewObstacle = newType;
        UseLetter = letter;
    }

    public GeneralChangeTileAction(ObstacleTile originalTile, GameTileType newType, bool letter)
    {
        ChangeFromGameTile = false;
        OriginalTile = originalTile;
        NewTile = newType;
        UseLetter = letter;
    }

    public GeneralChangeTileAction(ObstacleTile originalTile, BoardTileType newType, bool letter)
    {
        ChangeFromGameTile = false;
        OriginalTile = originalTile;
        NewObstacle = newType;
        UseLetter = letter;
    }

    public override bool Start()
    {
        base.Start();
        if (OriginalTile == null)
        {
            End();
            // Start still reports true here: the action began and has already ended.
            return true;
        }

        // The index is saved before the old tile is destroyed, because the callback needs it
        // afterwards to place the replacement.
        Index = OriginalTile.Index;

        var replacer = ResourceManager.Create("ColorChangeEffect");
        if (replacer == null) 
        {
            End();
            return true;
        }
        
        var effect = replacer.GetComponent<ColorChangeEffect>();
        if (effect == null)
        {
            End();
            return true;
        }

        effect.Initialize(Globals.Grid.GetPositionOf(Index), () => 
        {
            if (ChangeFromGameTile)
            {
                Globals.Board.DestroyTileObject((GameTile)OriginalTile, Index);
            }
            else
            {
                Globals.Board.DestroyObstacle((ObstacleTile)OriginalTile);
            }
            

            // A game tile is created only when NewTile is something other than GameTileType.None;
            // otherwise the obstacle branch runs.
            if (NewTile == GameTileType.None)
            {
                ChangeToObstacle();
            }
            else
            {
                ChangeToGameTile();
            }

            End();
        });

        return true;
    }

    private void ChangeToGameTile()
    {
        // The new tile sits at the saved index with the default boost for its type. With UseLetter
        // set, a letter from the Drop distribution list is assigned to it.
        GameTile tile = Globals.Board.CreateTileOnGrid(NewTile, Index, Game.Instance.Tiles.GetDefaultBoost(NewTile));
        if (UseLetter)
        {
            Game.Instance.CurrentLevel.LetterManager.AssignLetterToTile(tile, DistributionListType.Drop);
        }
    }

    private void ChangeToObstacle()
    {
    }

    public override void End()
    {
        base.End();
    }

    public override void ActiveUpdate()
    {
        
    }

    public override bool CanStart()
    {
        return true;
    }
}
