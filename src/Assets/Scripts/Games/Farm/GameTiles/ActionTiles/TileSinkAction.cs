/*
 * Removes a tile that has sunk. When the tile's type has a matching objective in the level, it
 * spawns that objective's effect at the tile, activates it, destroys the tile at once and ends the
 * action 0.25 s later. The pairs are ItemStrong with StrongDropLetter, Item with DropLetter, and
 * SeedDrop with DropSeeds. In every other case the tile is tweened down for 0.35 s, then
 * destroyed, and the action ends.
 */
using UnityEngine;

public class TileSinkAction : BaseAction
{
    private GameTile mTile;

    public TileSinkAction(GameTile tile) 
	{
        mTile = tile;
	}

	public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
	{
        GameObject prefab = null;
        ObjectiveType type = ObjectiveType.None;

        // A tile type whose objective is missing from the level falls through to the plain drop.
        if (mTile.Type == GameTileType.ItemStrong && Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.StrongDropLetter)) 
        {
            prefab = ResourceManager.Create("FX_StrongDropLetterObjective", mTile.TileObj.transform.position);
            type = ObjectiveType.StrongDropLetter;
        }

        else if (mTile.Type == GameTileType.Item && Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.DropLetter))
        {
            prefab = ResourceManager.Create("FX_DropLetterObjective", mTile.TileObj.transform.position);
            type = ObjectiveType.DropLetter;
        }

        else if (mTile.Type == GameTileType.SeedDrop && Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.DropSeeds))
        {
            prefab = ResourceManager.Create("FX_SeedDropObjective", mTile.TileObj.transform.position);
            type = ObjectiveType.DropSeeds;
        }

        else // This should be a normal Sink when the sink is just falling
        {
            TweenComp tween = Tween.CreateComp("ObjectiveCollect");
            var seq = tween.AddSequence(mTile.gameObject, EndNormalDrop);
            seq.AddClip(Tween.MoveTo(new Vector3(0, -2, 0), 0.35f, EaseType.EaseInQuad));
            tween.Play();
            return true;
        }

        // Only the three objective branches reach this point, and each has assigned prefab from
        // ResourceManager.Create.
        var handler = prefab.GetComponent<ObjectiveCollectionHandler>();

        handler.Activate(type);

        // The tile is destroyed at once, and the spawned effect carries the visual from here.
        Game.Instance.CurrentLevel.Board.DestroyTileObject(mTile, mTile.Index);

        Wait.For(0.25f, End);

        return true;
    }

    private void EndNormalDrop()
    {
        Game.Instance.CurrentLevel.Board.DestroyTileObject(mTile, mTile.Index);
        End();
    }

    /// <summary>
    /// Maps the same three tile types to their objective types, and returns None for any other
    /// type.
    /// </summary>
    private ObjectiveType ObjType
    {
        get
        {
            switch (mTile.Type)
            {
                case GameTileType.Item:
                    return ObjectiveType.DropLetter;
                case GameTileType.ItemStrong:
                    return ObjectiveType.StrongDropLetter;
                case GameTileType.SeedDrop:
                    return ObjectiveType.DropSeeds;
            }

            return ObjectiveType.None;
        }
	}

}
