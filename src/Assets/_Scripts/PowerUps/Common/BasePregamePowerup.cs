using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pre-game booster, chosen in the pre-game dialog and applied to the board as the level starts (PregameAction):
/// Activate spends one from the inventory and changes the board; the action given to OnComplete is called when the
/// board is done.
/// </summary>
public class BasePregamePowerup
{
	public RCRID ID;
	public PowerUpType Type;

	private Action mOnComplete;

	public BasePregamePowerup(PowerUpType type)
	{
		Type = type;
		ID = GameUtils.GetRCRIDForPowerUpType(type);
	}

	/// <summary>
	/// Sets what is called once the booster is done with the board.
	/// </summary>
	public void OnComplete(Action onComplete)
	{
		mOnComplete = onComplete;
	}

	/// <summary>
	/// Spends the booster and applies it; subclasses change the board, then call Finish.
	/// </summary>
	public virtual void Activate()
	{
		Logger.Log("Applying pre-game booster " + Type, 1, LogTag.Default);
		Inventory.Spend(ID, 1);
		TelemetryManager.ProcessUsePowerup(Type);
		Signal.Send<PowerUpType>(SigType.UseBooster, Type);
	}

	/// <summary>
	/// The booster is done with the board.
	/// </summary>
	protected void Finish()
	{
		Signal.Send<PowerUpType>(SigType.EndBooster, Type);
		if (mOnComplete != null)
		{
			Action complete = mOnComplete;
			mOnComplete = null;
			complete();
		}
	}

	/// <summary>
	/// Up to count random plain color tiles of the board: free to act on, with no letter and no boost.
	/// </summary>
	protected List<GameTile> PickPlainTiles(int count)
	{
		List<GameTile> plain = new List<GameTile>();
		for (int i = 0; i < Globals.Grid.Size; i++)
		{
			if (!Globals.Grid.IsValid(i))
			{
				continue;
			}
			GameTile tile = Globals.Grid.GetGameTileAt(i);
			if (tile == null || !tile.IsColorTile || tile.Locked || tile.Trapped || tile.Letter != LetterType.None)
			{
				continue;
			}
			if (tile.Boost != BoostType.Normal && tile.Boost != BoostType.None)
			{
				continue;
			}
			plain.Add(tile);
		}

		List<GameTile> picked = new List<GameTile>();
		while (picked.Count < count && plain.Count > 0)
		{
			int r = UnityEngine.Random.Range(0, plain.Count);
			picked.Add(plain[r]);
			plain.RemoveAt(r);
		}
		return picked;
	}
}
