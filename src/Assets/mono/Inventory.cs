/*
 * Keeps the player's count of each RCRID item in one dictionary. It loads the counts from the
 * "Player" save record and writes the whole dictionary back after most changes. Parse adds an
 * entry for every enum value with Dictionary.Add, so Initialize must clear the dictionary before
 * each Parse. The static entry points read _instance directly, so Instance must have been accessed
 * first. Lives refill lazily: CountOf and Spend call UpdateLives, which credits one life for each
 * whole regeneration interval that has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{
	/* Singleton Instance */
	static Inventory _instance;
	public static Inventory Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new Inventory();
			}
			return _instance;
		}
	}

	/* Internal Members */
	Dictionary<RCRID, InventoryItem> mInventory = new Dictionary<RCRID, InventoryItem>();

	/* Public Methods */
	public void Initialize()
	{
		Logger.Log("Init Inventory", 1, LogTag.Default);

		mInventory.Clear();
	}

	public void Parse()
	{
        LoadInventory();
	}

	void LoadInventory()
	{
		Logger.Log("Load inventory", 1, LogTag.Default);
		
		SaveLoadManager.SaveLoadFile file = null;
		// The converted flag picks the file to read. Save sets the flag on its first call, so
		// until then both loading and saving use the regular file.
		if (SaveUtils.GetHasConvertedInventorySave()) {
			file = SaveLoadManager.Instance.GetStaticSaveLoadFile ();
		} else {
			file = SaveLoadManager.Instance.GetSaveLoadFile();
		}
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Player", true);

		IEnumerable<RCRID> enumValues = Utils.GetEnumValues<RCRID>();
		foreach(RCRID key in enumValues)
		{			
			// Passing false means a missing field is not created, so a null result marks an item
			// that has never been saved and gets its default instead.
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField( key.ToString(), false );
			if( field != null )
			{
				// The saved count is used as it is and is not clamped to the maximum here.
				mInventory.Add( key, new InventoryItem( key, field.Integer, GetMaximum( key ) ) );
			}
			else
			{
				mInventory.Add( key, new InventoryItem( key, GetDefault( key ), GetMaximum( key ) ) );
			}
		}

		// Writes every entry back at once, including defaults for fields that were missing, so the
		// record then holds a field for each enum value.
		Inventory.Instance.Save();
	}

	/// <summary>
	/// Only Life has a non-zero starting amount, taken from the tuning data.
	/// </summary>
	int GetDefault(RCRID id)
	{
		Logger.Log("Get default: " + id, 1, LogTag.Default);
		switch(id) {
		case RCRID.Gem:
			return 0;
		case RCRID.Life:
			return Game.Instance.Tuning.Lives.StartingLives;
		case RCRID.PowerUpBreak:
			return 0;
		case RCRID.PowerUpDrag:
			return 0;
		case RCRID.PowerUpGuess:
			return 0;
		case RCRID.PowerUpStar:
			return 0;
		case RCRID.PowerUpSwap:
			return 0;
		case RCRID.SolvePowerUpHint:
			return 0;
		case RCRID.Star:
			return 0;
		default:
			return 0;
		}
	}

	/// <summary>
	/// A maximum of -1 means uncapped, because InventoryItem only clamps when MaxCount is positive.
	/// Power-ups are capped at 99.
	/// </summary>
	int GetMaximum(RCRID id)
	{
		switch(id) {
		case RCRID.Gem:
			return -1;
		case RCRID.Life:
			return Game.Instance.Tuning.Lives.MaxLives;
		case RCRID.PowerUpBreak:
			return 99;
		case RCRID.PowerUpDrag:
			return 99;
		case RCRID.PowerUpGuess:
			return 99;
		case RCRID.PowerUpStar:
			return 99;
		case RCRID.PowerUpSwap:
			return 99;
		case RCRID.SolvePowerUpHint:
			return 99;
		case RCRID.Star:
			return -1;
		case RCRID.InfiniteLifeHours:
			return -1;
		default:
			return -1;
		}
	}

	public static bool Spend( RCRID costId, int costQty )
	{
		return Spend( costId, costQty, RCRID.None, 0 );
	}

	/// <summary>
	/// The requirement is only checked, never deducted. A cost of None fails even when the
	/// requirement is met.
	/// </summary>
	public static bool Spend( RCRID costId, int costQty, RCRID requirementId, int requirementQty )
	{
		if( requirementId != RCRID.None )
		{
			if( !_instance.mInventory.ContainsKey( requirementId ) || _instance.mInventory[requirementId].Count < requirementQty )
			{
				return false;
			}
		}

		if( costId == RCRID.None )
		{
			return false;
		}

		if(!_instance.mInventory.ContainsKey(costId) || _instance.mInventory[costId].Count < costQty)
		{
			return false;
		}

		if( costId == RCRID.Life ) {
			// While the infinite-life end time lies in the future, spending lives succeeds and
			// deducts nothing.
			if( SaveUtils.InfiniteLifeEndTime( default(DateTime) ) > DateTime.UtcNow ) {
				return true;
			} else {
				// At full lives no regeneration interval has started, so the first life spent
				// starts the clock now. UpdateLives then credits any elapsed intervals before the
				// removal below.
				if( _instance.IsFull( RCRID.Life ) && costQty > 0 ) {
					SaveUtils.SetLastTimeLifeEarned( DateTime.UtcNow );
				}
				_instance.UpdateLives();
			}
		}

		_instance.Remove(costId, costQty);

		// The lives label is refreshed after every successful spend, whatever the cost item was.
		UIBindings.Instance.Refresh("LivesCount");

		return true;
	}

	/// use StoreItem instead (unless we are using this internally)
	public static bool ProcessTransaction( RCRID rewardId, int rewardQty, RCRID costId, int costQty )
	{
		Logger.Log("Warning! Transaction is being done without a StoreItem! Only use ProcessTransaction(StoreItem) in Onwords!", 2, LogTag.Default);
		return ProcessTransaction( new TORREMEX( rewardId, rewardQty ), new TORREMEX( costId, costQty ), null );
	}

	/// <summary>
	/// The cost is removed before the reward is added. A null argument skips its step, so passing
	/// only a reward grants it for free.
	/// </summary>
	public static bool ProcessTransaction( TORREMEX reward, TORREMEX cost, TORREMEX requirement )
	{
		if( requirement != null )
		{
			if(!_instance.mInventory.ContainsKey(requirement.ID) || _instance.mInventory[requirement.ID].Count < requirement.Quantity)
			{
				return false;
			}
		}

		if( cost != null )
		{
			if(!_instance.mInventory.ContainsKey(cost.ID) || _instance.mInventory[cost.ID].Count < cost.Quantity)
			{
				return false;
			}
			_instance.Remove( cost.ID, cost.Quantity );
		}

		if( reward != null )
		{
			Inventory.Add( reward.ID, reward.Quantity );
		}

		return true;
	}

	/// <summary>
	/// Passes when every requirement and every cost quantity is held. Empty lists pass.
	/// </summary>
	public static bool CanMakeTransaction( StoreItem item )
	{
		if( !_instance.RequirementsMet(item) ) return false;
		if( !_instance.CostsMet(item) ) return false;

		return true;
	}

	/* When a purchase is successful, deduct any non-currency costs and give the rewards */
	public static void ProcessSuccess( StoreItem item )
	{
		// Doesn't re-check affordability. Remove clamps counts at zero, so callers are expected to
		// have checked CanMakeTransaction.
		_instance.DeductCosts(item);
		_instance.GiveRewardsInternal( item );
	}

	public static void ProcessFailure( StoreItem item )
	{
		Logger.Log("Store purchase failed -- read server output for reason", 1, LogTag.Default);
	}

	bool RequirementsMet( StoreItem item )
	{
		if( item.Requirements.Count == 0 )
		{
			return true;
		}

		for( int nIndex = 0; nIndex < item.Requirements.Count; nIndex++ )
		{
			TORREMEX requirement = item.Requirements[nIndex];
			if( !Inventory.Instance.Contains( requirement.ID, requirement.Quantity ) )
			{
				return false;
			}
		}

		return true;
	}

	bool CostsMet( StoreItem item )
	{
		if( item.Costs.Count == 0 )
		{
			return true;
		}

		for( int nIndex = 0; nIndex < item.Costs.Count; nIndex++ )
		{
			TORREMEX cost = item.Costs[nIndex];
			if( !Contains( cost.ID, cost.Quantity ) )
			{
				return false;
			}
		}

		return true;
	}

	void DeductCosts( StoreItem item )
	{
		for( int nIndex = 0; nIndex < item.Costs.Count; nIndex++ )
		{
			Remove( item.Costs[nIndex].ID, item.Costs[nIndex].Quantity );
		}
	}

	public static void GiveRewards( StoreItem item )
	{
		_instance.GiveRewardsInternal(item);
	}

	void GiveRewardsInternal( StoreItem item )
	{
		for( int nIndex = 0; nIndex < item.Rewards.Count; nIndex++ )
		{
			Debug.Log( "Adding reward: " + item.Rewards[nIndex].ID + " Quanity: " + item.Rewards[nIndex].Quantity );
			// Gem rewards only produce a telemetry event and never change the local gem count.
			if( item.Rewards[nIndex].ID == RCRID.Gem ) {
				TelemetryManager.ProcessGainedGemEvent( item.Rewards[nIndex].Quantity, ItemSource.Purchased );
			} else {
				AddInternal(item.Rewards[nIndex].ID, item.Rewards[nIndex].Quantity);
			}
		}
	}

	// bonus item from user acheivements, etc.
	public static void GiveBonusReward ( RCRID id, int qty, ItemSource source, string sourceDetails = "" )
	{
		if( id != RCRID.Gem ) {
			_instance.AddInternal( id, qty );
		}
		// Purchased sources skip the reward event, but gems always produce the gem event.
		if( source != ItemSource.Purchased ) {
			TelemetryManager.ProcessGainedRewardEvent( id, qty, source, sourceDetails );
		}
		if( id == RCRID.Gem ) {
			TelemetryManager.ProcessGainedGemEvent( qty, source );
		}
	}

	public static bool Add( RCRID id, int qty )
	{
		return _instance.AddInternal(id, qty);
	}

	bool AddInternal( RCRID id, int qty)
	{
		// A new key unlocks the matching booster and returns before the refresh and Save further
		// down.
		if( !mInventory.ContainsKey( id ) ) {
			Logger.Log("Adding new Inventory Item " + id, 0, LogTag.Default);
			PowerUpType itemPowerUp = GameUtils.RCRIDToBooster( id );
			if( itemPowerUp != PowerUpType.INVALID && !Game.Instance.PowerUps.IsPowerupUnlocked( itemPowerUp ) ) {
				Game.Instance.PowerUps.UnlockPowerUp( itemPowerUp );
			}
			InventoryItem newInvItem = new InventoryItem(id, qty, GetMaximum(id));
			mInventory.Add( id, newInvItem );
			return true;
		} else if ( mInventory[id].IsFull ) {
			Logger.Log( "Inventory Item " + id + " Is Full", 0, LogTag.Default );
			return false;
		}

		Logger.Log("Adding " + qty + " to Inventory Item " + id, 0, LogTag.Default);
		mInventory[id].Add(qty);

		UIBindings.Instance.Refresh("LivesCount");

		Save();

		return true;
	}

	void Remove(RCRID id, int qty)
	{
		// Gem and unknown ids are ignored, so gem costs are checked elsewhere but never deducted
		// here.
		if( !mInventory.ContainsKey( id ) || id == RCRID.Gem )
		{
			return;
		}

		mInventory[id].Remove(qty);
		
		Save();
	}

	public static void RemoveAll(RCRID id)
	{
		_instance.RemoveAllInternal(id);
	}

	void RemoveAllInternal(RCRID id)
	{
		if( !mInventory.ContainsKey( id ) ) 
		{
			return;
		}
		mInventory[id].Count = 0;

		Save();
	}

	public static void Fill(RCRID id)
	{
		_instance.FillInternal(id);
	}

	/// <summary>
	/// Uncapped items (MaxCount of 0 or less) can't be filled. This path doesn't call Save, so the
	/// new count persists only on the next save.
	/// </summary>
	bool FillInternal(RCRID id)
	{
		if( !mInventory.ContainsKey( id ) || mInventory[id].MaxCount <= 0 ) 
		{
			return false;
		}
		mInventory[id].Count = mInventory[id].MaxCount;
		return true;
	}

	public void Save()
	{
		SaveLoadManager.SaveLoadFile file;
		if (SaveUtils.GetHasConvertedInventorySave()) {
			file = SaveLoadManager.Instance.GetStaticSaveLoadFile ();
		} else {
			file = SaveLoadManager.Instance.GetSaveLoadFile ();
			//doing this for the first "Save()" call, so that the inventory file is only being saved to once
			SaveUtils.SetHasConvertedInventorySave ();
		}

		// A missing file or record aborts the save with only a log entry.
		if( file == null )
		{
			Logger.Log( "Could not save Inventory", 2, LogTag.Default );
			return;
		}

		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord( "Player", true );
		if( record == null )
		{
			Logger.Log( "Could not save Inventory", 2, LogTag.Default );
			return;
		}

		Logger.Log( "*** SAVING INVENTORY ***", 0, LogTag.Default );
		
		foreach( InventoryItem item in mInventory.Values )
		{
			Logger.Log( "Saving: " + item.ID + " = " + item.Count, 0, LogTag.Default );
			// Passing true creates the field if needed, so items added after loading are also
			// written.
			record.GetSaveLoadField( item.ID.ToString(), true ).Integer = item.Count;
		}

		SaveLoadManager.Instance.RequestSave();
	}

	public bool Contains( RCRID id )
	{
		return mInventory.ContainsKey( id ) && mInventory[id].Count > 0;
	}

	public bool Contains( RCRID id, int count )
	{
		// A count of 0 makes this true for any key that is present.
		return ( mInventory.ContainsKey( id ) && mInventory[id].Count >= count );
	}

	public int CountOf(RCRID id)
	{
		if( !mInventory.ContainsKey( id ) )
		{
			return 0;
		}

		// Reading the Life count first credits regenerated lives, which may add lives and save.
		if( id == RCRID.Life && !IsFull( id ) ) {
			UpdateLives();
		}
		return mInventory[id].Count;
	}

	public int MaxOf(RCRID id)
	{
		if( !mInventory.ContainsKey( id ) )
		{
			return 0;
		}

		return mInventory[id].MaxCount;
	}

	public bool IsFull( RCRID id )
	{
		if( !mInventory.ContainsKey( id ) )
		{
			return false;
		}

		// Uses >=, so an uncapped item with MaxCount -1 reports full at any non-negative count.
		// This differs from InventoryItem.IsFull.
		return mInventory[id].Count >= mInventory[id].MaxCount;
	}

	public void PrintInventory()
	{
		foreach( InventoryItem item in mInventory.Values ) 
		{
			Logger.Log(item.ToString(), 1, LogTag.Default);
		}
	}

	/// <summary>
	/// The last-earned time is advanced in whole intervals rather than set to now, so partial
	/// progress toward the next life is kept. Example: a 30-minute interval, last earned 70 minutes
	/// ago and 3 of 5 lives gives two lives, with the stamp moved 60 minutes forward.
	/// </summary>
	void UpdateLives() {
		DateTime lastEarned = SaveUtils.GetLastTimeLifeEarned();
		TimeSpan lifeEarnWaitTime = new TimeSpan(0,Globals.MinutesToGainLife,0);
		DateTime currentTime = DateTime.UtcNow;
		while( !IsFull( RCRID.Life ) && (lastEarned.Add(lifeEarnWaitTime))<currentTime ) {
			lastEarned = lastEarned.Add(lifeEarnWaitTime);
			SaveUtils.SetLastTimeLifeEarned( lastEarned );
			// Each credited life goes through AddInternal, which saves and refreshes the UI on
			// every loop.
			Add( RCRID.Life, 1 );
		}
	}
}

public class InventoryItem
{
	public RCRID ID;
	public int Count;
	public int MaxCount;


	public InventoryItem( RCRID id, int qty, int max = 0 )
	{
		ID = id;
		Count = qty;
		MaxCount = max;
	}

	public bool IsFull
	{
		get
		{
			// Strictly greater, so an item sitting exactly at its maximum is not considered full.
			return MaxCount > 0 && MaxCount < Count;
		}
	}

	public void Add(int qty)
	{
		// For this item qty is hours. They extend from the later of now or the saved end time.
		// Example: 2 hours remaining plus 3 gives 5, while an expired timer gives now plus 3. The
		// item's own Count is not changed.
		if( ID == RCRID.InfiniteLifeHours ) {
			TimeSpan infiniteTimeAdded = new TimeSpan( qty, 0, 0 );
			DateTime endTime = DateTime.UtcNow;
			DateTime saveTime = SaveUtils.InfiniteLifeEndTime( DateTime.MinValue );
			if( endTime > saveTime ) {
				endTime = endTime.Add(infiniteTimeAdded);
			} else {
				endTime = saveTime;
				endTime = endTime.Add(infiniteTimeAdded);
			}
			SaveUtils.InfiniteLifeEndTime( endTime );
			Globals.UpdateInfLivesTime = true;
			// Also grants 5 lives through the static Add, which clamps them to the life maximum.
			Inventory.Add( RCRID.Life, 5 );
		} else {
			Count += qty;

			// Example: a power-up with max 99 at 97 plus 5 ends at 99.
			if( MaxCount > 0 && Count > MaxCount )
			{
				Count = MaxCount;
			}
		}
	}

	public void Remove(int qty)
	{
		// Removing more than is held sets the count to zero instead of making it negative.
		if(qty > Count)
		{
			Count = 0;
		}
		else
		{
			Count -= qty;
		}
	}

	public override string ToString()
	{
		return " ID: " + ID.ToString() + " Count: " + Count;
	}
}
