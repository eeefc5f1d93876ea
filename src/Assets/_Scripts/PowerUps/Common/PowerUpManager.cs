using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the power-ups. The in-game ones (PowerBreak, PowerSwap, PowerStar, PowerDrag) are activated from the game
/// HUD; while one is active it takes the touches on the board (TouchIntercept, SwipeIntercept, ReleaseIntercept and
/// drags) until it is used or cancelled. The pre-game boosters chosen in the pre-game dialog are prepped here and
/// applied by PregameAction as the level starts. A power-up must be unlocked to be offered; the unlocked ones are
/// saved in the "PowerUps" record.
/// </summary>
public class PowerUpManager
{
	private const string kNone = "None";
	private const string kActive = "Active";

	private Dictionary<PowerUpType, BaseGamePowerup> mGamePowers = new Dictionary<PowerUpType, BaseGamePowerup>();
	private BaseGamePowerup mActive;
	private List<PowerUpType> mPrepped = new List<PowerUpType>();
	private List<PowerUpType> mUnlocked = new List<PowerUpType>();
	private object mLock = new object();

	/// <summary>
	/// "None" when no in-game power-up is active, "Active" while one is.
	/// </summary>
	public string State { get; private set; }

	/// <summary>
	/// True while an in-game power-up shows itself on the board (or puts itself away): touches are held back.
	/// </summary>
	public bool ActivationLock { get; set; }

	public bool IsPregamePowerupPrepped
	{
		get { return mPrepped.Count > 0; }
	}

	public bool IsAnInGamePowerUpUnlocked
	{
		get
		{
			return IsPowerupUnlocked(PowerUpType.PowerBreak) || IsPowerupUnlocked(PowerUpType.PowerSwap)
				|| IsPowerupUnlocked(PowerUpType.PowerStar) || IsPowerupUnlocked(PowerUpType.PowerDrag);
		}
	}

	public void Initialize()
	{
		State = kNone;
		ActivationLock = false;
		mActive = null;
		mPrepped.Clear();
	}

	/// <summary>
	/// Reads which power-ups the player has unlocked.
	/// </summary>
	public void Parse()
	{
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("PowerUps", true);
		lock (mLock)
		{
			mUnlocked.Clear();
			foreach (PowerUpType type in Utils.GetEnumValues<PowerUpType>())
			{
				SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(type.ToString(), false);
				if (field != null && field.Boolean)
				{
					mUnlocked.Add(type);
				}
			}
		}
	}

	/// <summary>
	/// Makes the in-game power-ups.
	/// </summary>
	public void Setup()
	{
		mGamePowers.Clear();
		AddGamePower(new PowerBreakPowerup());
		AddGamePower(new PowerSwapPowerup());
		AddGamePower(new PowerStarPowerup());
		AddGamePower(new PowerDragPowerup());
	}

	private void AddGamePower(BaseGamePowerup power)
	{
		power.Available = true;
		mGamePowers.Add(power.Type, power);
	}

	public bool IsPowerupUnlocked(PowerUpType type)
	{
		lock (mLock)
		{
			return mUnlocked.Contains(type);
		}
	}

	public void UnlockPowerUp(PowerUpType type)
	{
		lock (mLock)
		{
			if (mUnlocked.Contains(type))
			{
				return;
			}
			mUnlocked.Add(type);
		}
		Logger.Log("Power-up unlocked: " + type, 1, LogTag.Default);
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("PowerUps", true);
		record.GetSaveLoadField(type.ToString(), true).Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	#region In-game power-ups

	/// <summary>
	/// The HUD's button of an in-game power-up was pressed: the power-up shows itself on the board and waits for the
	/// player's touch. Pressing the button of the active one puts it away. With none left, the store offers some.
	/// </summary>
	public void ActivatePowerUp(PowerUpType type, GameObject button)
	{
		if (ActivationLock)
		{
			return;
		}
		if (mActive != null)
		{
			if (mActive.Type == type)
			{
				CancelPowerUp(null);
			}
			return;
		}

		BaseGamePowerup power;
		if (!mGamePowers.TryGetValue(type, out power) || !IsPowerupUnlocked(type) || !power.Useable)
		{
			return;
		}
		if (Game.Instance.CurrentLevel.Data.BlockedPowers.Contains(type))
		{
			return;
		}
		if (Inventory.Instance.CountOf(power.ID) <= 0 && !Game.Instance.Tutorials.IsActive)
		{
			OfferPowerUp(type, button);
			return;
		}

		Logger.Log("Activating power-up " + type, 1, LogTag.Default);
		mActive = power;
		State = kActive;
		Signal.AddListener<Vector2, Vector2>(SigType.HoldingDown, HandleDrag, true);
		power.Activate(button);
		Signal.Send<PowerUpType>(SigType.UseBooster, type);
	}

	private void OfferPowerUp(PowerUpType type, GameObject button)
	{
		PowerUpStoreController store = (PowerUpStoreController)DialogManager.Instance.Show("PowerUpStoreDialog");
		if (!StoreManager.Instance.Shop.StoreSlots.ContainsKey(type.ToString()))
		{
			Logger.Log("No store slot for " + type, Logger.Level.Error, LogTag.Store);
			return;
		}
		StoreItem item = StoreManager.Instance.GetStoreItemForStoreSlot(type.ToString());
		store.SetUp(item, delegate() { Game.Instance.CurrentLevel.Resume(); ActivatePowerUp(type, button); }, delegate() { Game.Instance.CurrentLevel.Resume(); }, Game.Instance.CurrentLevel.Data.ID);
	}

	/// <summary>
	/// Puts the active in-game power-up away without using it.
	/// </summary>
	public void CancelPowerUp(Action endAction)
	{
		if (mActive == null)
		{
			if (endAction != null)
			{
				endAction();
			}
			return;
		}
		mActive.Cancel(endAction);
	}

	/// <summary>
	/// The active power-up is done (used or cancelled).
	/// </summary>
	public void EndActive()
	{
		Signal.RemoveListener<Vector2, Vector2>(SigType.HoldingDown, HandleDrag);
		mActive = null;
		State = kNone;
	}

	/// <summary>
	/// A touch on a board tile: the active power-up takes it. False when none is active.
	/// </summary>
	public bool TouchIntercept(GameTile tile)
	{
		if (mActive == null)
		{
			return false;
		}
		if (!ActivationLock)
		{
			mActive.TileSelect(tile);
		}
		return true;
	}

	public bool SwipeIntercept(Vector2 start, Vector2 dir)
	{
		if (mActive == null)
		{
			return false;
		}
		if (!ActivationLock)
		{
			mActive.Swipe(start, dir);
		}
		return true;
	}

	public bool ReleaseIntercept(Vector2 pos)
	{
		if (mActive == null)
		{
			return false;
		}
		if (!ActivationLock)
		{
			mActive.Release(pos);
		}
		return true;
	}

	/// <summary>
	/// The finger moves over the board while a power-up is active: the power-up follows it.
	/// </summary>
	private void HandleDrag(Vector2 thisDrag, Vector2 totalDrag)
	{
		if (mActive != null && !ActivationLock)
		{
			mActive.Drag(thisDrag);
		}
	}

	/// <summary>
	/// The board indices of the tiles that an in-game power-up may act on: tiles free to act on, and, when asked, only
	/// color tiles.
	/// </summary>
	public static List<int> GetSelectableTiles(bool colorOnly)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < Globals.Grid.Size; i++)
		{
			if (!Globals.Grid.IsValid(i))
			{
				continue;
			}
			GameTile tile = Globals.Grid.GetGameTileAt(i);
			if (tile == null || tile.Locked || tile.Trapped || (colorOnly && !tile.IsColorTile))
			{
				continue;
			}
			indices.Add(i);
		}
		return indices;
	}

	#endregion

	#region Pre-game boosters

	/// <summary>
	/// Chooses a pre-game booster for the next level.
	/// </summary>
	public void PrepPregameBooster(PowerUpType type)
	{
		if (!mPrepped.Contains(type))
		{
			mPrepped.Add(type);
		}
	}

	public void UnPrepPregamePowerup(PowerUpType type)
	{
		mPrepped.Remove(type);
	}

	public void ResetPregamePowerups()
	{
		mPrepped.Clear();
	}

	/// <summary>
	/// The chosen pre-game boosters, ready to apply, in the order they were chosen.
	/// </summary>
	public BasePregamePowerup[] GetPreppedPowerUpActions()
	{
		List<BasePregamePowerup> powers = new List<BasePregamePowerup>();
		for (int i = 0; i < mPrepped.Count; i++)
		{
			switch (mPrepped[i])
			{
				case PowerUpType.PGBomb:
					powers.Add(new PGFlowerPowerup(PowerUpType.PGBomb, GameTileType.Box, BoostType.Bomb));
					break;
				case PowerUpType.PGLineClear:
					powers.Add(new PGFlowerPowerup(PowerUpType.PGLineClear, GameTileType.LineClear, BoostType.Cross));
					break;
				case PowerUpType.PGPurge:
					powers.Add(new PGFlowerPowerup(PowerUpType.PGPurge, GameTileType.ColorPurge, BoostType.ColorPurge));
					break;
				case PowerUpType.PGStar:
					powers.Add(new PGStarPowerup());
					break;
			}
		}
		return powers.ToArray();
	}

	#endregion
}
