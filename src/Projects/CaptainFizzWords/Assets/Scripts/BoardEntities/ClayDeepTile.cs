using UnityEngine;

/// <summary>
/// Clay under a square (deep layer, BoardTileType.Clay): sand that a match made next to it also hits, and that counts
/// for the clay objective when it is cleared.
/// </summary>
public class ClayDeepTile : SandDeepTile
{
	public override void Initialize(GameTileData data)
	{
		base.Initialize(data);
		mType = BoardTileType.Clay;
		SetSprite();
	}

	public override void NearDamage(int amount, GameTileType color, ActionSet set)
	{
		set.AddAction(new HitAction(TakeHit));
	}

	public override void InstantNearDamage(int amount, GameTileType color)
	{
		TakeHit();
	}

	protected override void Cleared()
	{
		Globals.Level.Goals.ObjectiveCollected(ObjectiveType.Clay);
		base.Cleared();
	}
}
