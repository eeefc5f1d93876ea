using UnityEngine;

/// <summary>
/// The swap power-up (PowerSwap): the player touches a tile, then a tile beside it, and the two swap places whether or
/// not they make a match. Touching the first tile again lets it go; touching a tile not beside it chooses that one.
/// </summary>
public class PowerSwapPowerup : BaseGamePowerup
{
	private GameTile mFirst;

	public PowerSwapPowerup()
	{
		Type = PowerUpType.PowerSwap;
		ID = GameUtils.GetRCRIDForPowerUpType(Type);
	}

	public override void Activate(GameObject i_button)
	{
		base.Activate(i_button);
		ActivateButton(i_button);
		mFirst = null;
		mDefaultScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
		ActiveTiles.Clear();
		ActiveTiles.AddRange(PowerUpManager.GetSelectableTiles(false));
		HighlightTiles();
	}

	public override void TileSelect(GameTile tile)
	{
		if (!IsActiveTile(tile.Index))
		{
			return;
		}
		if (mFirst == null)
		{
			Choose(tile);
			return;
		}
		if (mFirst == tile)
		{
			StartShake(tile);
			mFirst = null;
			return;
		}
		if (!Globals.Grid.GetIndicesAdjacent(mFirst.Index).Contains(tile.Index))
		{
			StartShake(mFirst);
			Choose(tile);
			return;
		}

		GameTile first = mFirst;
		mFirst = null;
		RemoveObjects();
		ResetTiles(mDefaultScale);
		Globals.Board.ForceSwap(first, tile);
		Complete();
	}

	/// <summary>
	/// The first tile of the swap stops shaking and waits for its partner.
	/// </summary>
	private void Choose(GameTile tile)
	{
		mFirst = tile;
		StopShake(tile.Index);
		tile.transform.localScale = mDefaultScale;
		tile.transform.position = Globals.Grid.GetPositionOf(tile.Index);
	}

	public override void Cancel(System.Action endAction = null)
	{
		mFirst = null;
		RemoveObjects();
		ResetTiles(mDefaultScale);
		base.Cancel(endAction);
	}

	public override void Complete()
	{
		TelemetryManager.ProcessUsePowerup(Type);
		base.Complete();
	}
}
