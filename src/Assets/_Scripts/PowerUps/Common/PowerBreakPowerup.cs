/*
 * Lets the player break one highlighted tile. Activate marks the tiles that PowerUpManager allows,
 * TileSelect plays the break on the first valid touch and then completes, and Cancel puts the
 * highlight away unused. Complete reports the use to telemetry before the base class ends the
 * power-up.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The break power-up (PowerBreak): lightning breaks the tile the player touches; a boosted tile goes off.
/// </summary>
public class PowerBreakPowerup : BaseGamePowerup
{
	private bool mUsed;								// The tile is breaking: further touches wait for the end.

	public PowerBreakPowerup()
	{
		Type = PowerUpType.PowerBreak;
		ID = GameUtils.GetRCRIDForPowerUpType(Type);
	}

	public override void Activate(GameObject i_button)
	{
		base.Activate(i_button);
		ActivateButton(i_button);
		mUsed = false;
		mDefaultScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
		ActiveTiles.Clear();
		ActiveTiles.AddRange(PowerUpManager.GetSelectableTiles(false));
		HighlightTiles();
	}

	public override void TileSelect(GameTile tile)
	{
		// mUsed turns away any touch after the first; Activate clears it for the next use.
		if (mUsed || !IsActiveTile(tile.Index))
		{
			return;
		}
		mUsed = true;
		int index = tile.Index;
		RemoveObjects();
		ResetTiles(mDefaultScale);

		ActionGroup group = Game.Instance.TileActions.CreateGroup("PowerBreak");
		ActionGetters.GetTileBreakPowerActions(index, group);
		ActionGetters.GetTileBreakPowerSpecialEffect(index, group);
		// The chain reaction is seeded with the broken index alone.
		ActionGetters.GetChainReactionActions(0, new List<int> { index });
		Globals.Board.RegisterActiveChainActionCallback(group);
		group.Play();
		// Complete runs right after Play, without waiting for the break actions to finish.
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
