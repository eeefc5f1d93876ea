using UnityEngine;

/// <summary>
/// Vines (BoardTileType.Net): a slick that holds the tile of its square; at no health the vines break and let the tile
/// go.
/// </summary>
public class NetObstacle : SlickObstacle
{
	public override void Initialize(GameTileData data)
	{
		base.Initialize(data);
		mType = BoardTileType.Net;
		Trap = true;
		SetSprite();
		SetTrap(Globals.Grid.GetGameTileAt(Index));
	}

	protected override void Cleared()
	{
		ReleaseTrap();
		Globals.Level.Goals.SetupCollectObjectiveEffect(ObjectiveType.BreakVines, gameObject.transform.position);
		Globals.Grid.Change(Index);
		base.Cleared();
	}
}
