using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The color star power-up (PowerStar): a star falls on the color tile the player touches and turns the tiles around
/// it to its color; the matches that this makes are played.
/// </summary>
public class PowerStarPowerup : BaseGamePowerup
{
	public PowerStarPowerup()
	{
		Type = PowerUpType.PowerStar;
		ID = GameUtils.GetRCRIDForPowerUpType(Type);
	}

	public override void Activate(GameObject i_button)
	{
		base.Activate(i_button);
		ActivateButton(i_button);
		mDefaultScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
		ActiveTiles.Clear();
		ActiveTiles.AddRange(PowerUpManager.GetSelectableTiles(true));
		HighlightTiles();
	}

	public override void TileSelect(GameTile tile)
	{
		if (!IsActiveTile(tile.Index))
		{
			return;
		}
		RemoveObjects();
		ResetTiles(mDefaultScale);
		Globals.Board.HandleStarFall(new List<GameTile> { tile });
		Complete();
	}

	public override void Cancel(System.Action endAction = null)
	{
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
