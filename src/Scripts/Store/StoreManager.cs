using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;

public class StoreManager
{
	// SINGLETON OBJECT
	public static StoreManager _instance;
	public static StoreManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new StoreManager();
			}
			return _instance;
		}
	}
	
	// LIST OF ALL ITEMS
	public StoreData List;
	public ShopData Shop;
	
	
	// REFERENCE OBJECTS
	// NOTE: for now we'll Load & Save from pre-defined places.
	// In the future, we could store this info in the Player Save somewhere, and we would just call SaveLoadManager.SaveData()
	// whenever we wanted to write to disk.
	public void Parse()
	{
		List = DataManager.Instance.GetData<StoreData>(DataType.Store, "x");
		
		// Missing data yields empty containers so later lookups do not meet null.
		if(List == null)
			List = new StoreData();
		
		
		Shop = DataManager.Instance.GetData<ShopData>(DataType.Shop, "x");
		
		if(Shop == null)
			Shop = new ShopData();
		
	}
	
	
	public StoreItem CreateStoreItem(int id, string name)
	{
		// This item already exists!
		for (int i = 0; i < List.Items.Count; i++)
		{
			// Only UniqueName is checked for duplicates, so a repeated ID is still accepted.
			if(List.Items[i].UniqueName == name)
				return null;
		}
		
		// Otherwise, create a new StoreItem
		StoreItem obj = new StoreItem(id, name);
		List.Items.Add(obj);
		return obj;
	}
	
	public void RemoveStoreItem(int id)
	{
		for (int i = 0; i < List.Items.Count; i++)
		{
			if(List.Items[i].ID == id)
				List.Items.RemoveAt(i);
		}
	}
	
	public StoreItem GetItem(int id)
	{
		for (int i = 0; i < List.Items.Count; i++)
		{
			if(List.Items[i].ID == id)
				return List.Items[i];
		}
		return null;
	}
	
	
	
	public void SaveStoreData()
	{
		// Only the item list is saved; Shop data is not written here.
		DataManager.Instance.SerializeAndSaveNewVersion(DataType.Store, List, "1");
	}
	
	
	public List<StoreItem> GetStoreItemsRewardingId(RCRID inventoryId)
	{
		List<StoreItem> sl = new List<StoreItem>();
		
		for (int i = 0; i < List.Items.Count; i++)
		{
			for (int j = 0; j < List.Items[i].Rewards.Count; j++)
			{
				if(List.Items[i].Rewards[j].ID == inventoryId)
				{
					sl.Add(List.Items[i]);
					break;
				}
			}
		}
		
		return sl;
	}
	
	
	
	
	public StoreItem GetStoreItemByUniqueName(string name)
	{
		for (int i = 0; i < List.Items.Count; i++)
		{
			if(name == List.Items[i].UniqueName)
			{
				return List.Items[i];
			}
		}
		
		// Returns an empty item rather than null, so callers get ID 0 and empty lists; GetItem
		// returns null instead.
		return new StoreItem();
	}
	
	public StoreItem GetStoreItemByUniqueID(int id)
	{
		for (int i = 0; i < List.Items.Count; i++)
		{
			if(id == List.Items[i].ID)
			{
				return List.Items[i];
			}
		}
		
		return new StoreItem();
	}
	
	/// <summary>
	/// /for purchase managaer to know whether to check for iap 
	/// </summary>
	/// <returns><c>true</c>, if has cost was fonded, <c>false</c> otherwise.</returns>
	/// <param name="item">Item.</param>
	public Boolean ItemHasCurrencyCost(StoreItem item)
	{
		for(int i = 0; i < item.Costs.Count; i++)
		{
			if(item.Costs[i].ID == RCRID.Currency)
			{
				if(item.Costs.Count != 1)
				{
					Logger.Log("Warning! Store item cost includes Currency and something else! Other costs will not be processed properly.",2,LogTag.Default);
				}
				return true;
			}
		}
		
		return false;
	}
	
	
	public StoreItem GetStoreItemForStoreSlot(string slotName)
	{
		if(Shop.StoreSlots.ContainsKey(slotName) == false)
			return new StoreItem();
		
		return GetStoreItemByUniqueID(Shop.StoreSlots[slotName]);
	}
	
    public int LifeTimeSpent(int toAdd = 0)
	{
		// A zero argument only reads the lifetime total; a nonzero one also records a purchase and
		// updates the tier.
		int result = SaveUtils.LifeTimeSpent(toAdd, false);
		if (toAdd != 0)
		{
			SaveUtils.LifeTimePurchaseCount(1);
			int storeTier = SaveUtils.SavedPurchaseTier();
			// The purchase is counted against the tier held before any promotion.
			PurchasesPerTier(storeTier, true);
			// Each purchase promotes one tier up to the tier the lifetime spend allows, restarting
			// the tier clock.
			if (storeTier < GetMaxPurchaseTier())
			{
				SaveUtils.SavedPurchaseTier(storeTier + 1);
				SaveUtils.EnteredPurchaseTierTime(DateTime.UtcNow);
				SaveUtils.PurchasePositionOffset(new TimeSpan(1));
            }
			else
			{
				// At the top tier the offset equals the time already spent in the tier, which
				// pushes the drop deadline to now plus the drop span.
				SaveUtils.PurchasePositionOffset(DateTime.UtcNow - SaveUtils.EnteredPurchaseTierTime());
            }
		}
		
		return result;
    }
	
	/// <summary>
	/// Time left until the current purchase tier drops.
	/// </summary>
	/// <returns>The time to drop tier.</returns>
	public TimeSpan CurrentTimeToDrop()
	{
		//may not be necessary, since if it's one, you shouldn't be able to drop any more
		return DropTierTimespan(CurrentPurchaseTier());
    }
	
	private TimeSpan DropTierTimespan(int fromTier)
	{
		// Tier 1 is the floor, so a fixed 7 days is returned instead of a computed span.
		if(fromTier <= 1)
		{
			Logger.Log("Error! Cannot drop farther than Purchase Tier 1!", 2, LogTag.Store);
			return new TimeSpan(7, 0, 0, 0);
		}
        float fromRatio = PurchasesPerTier(fromTier);
        float toRatio = PurchasesPerTier(fromTier - 1);
        TimeSpan max = GameUtils.StringToTimeSpan(Game.Instance.Tuning.Store.MaxTimeToDropTier);
        // Scales the maximum drop time by the purchase counts of the two tiers. With 2 purchases
        // at each tier the factor is 1 + 1/4 = 1.25, so a 4-day maximum becomes 5 days. The result
        // is never below MinTimeToDropTier.
        float newTicks = max.Ticks * (1.0f + (1.0f + fromRatio - toRatio) / (fromRatio + toRatio));
        max = TimeSpan.FromTicks((long)newTicks);
        TimeSpan min = GameUtils.StringToTimeSpan(Game.Instance.Tuning.Store.MinTimeToDropTier);
        return max > min ? max : min;
    }
	
	/// <summary>
	/// For finding what tier a player has stayed in longest
	/// </summary>
	/// <returns>The tier.</returns>
	/// <param name="tier">Tier.</param>
	/// <param name="addPurchase">If set to <c>true</c> add purchase.</param>
	private int PurchasesPerTier(int tier, bool addPurchase = false)
	{
		// Each tier keeps its own counter field in the "Purchases" record; an added purchase is
		// counted before the value is returned.
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases").GetSaveLoadField("PurchasesAtTier" + tier.ToString());
		if (addPurchase)
		{
			field.Integer ++;
		}
		return field.Integer;
    }
	
	public int GetMostCommonTier()
	{
		int mostPurchases = 0;
		int mostCommonTier = 0;
        // Ties keep the lower tier, and with no purchases the result is tier 0.
        for(int i = 0; i < Game.Instance.Tuning.Store.TierThreshold.Count; i ++)
		{
			if (PurchasesPerTier(i) > mostPurchases)
			{
				mostPurchases = PurchasesPerTier(i);
				mostCommonTier = i;
            }
		}
		
		return mostCommonTier;
	}
	
	private int GetMaxPurchaseTier()
	{
		int lifeTimeSpent = LifeTimeSpent();
        // Returns the first tier whose threshold exceeds lifetime spend, so thresholds must
        // ascend. With [0, 10, 50], a spend of 20 gives tier 2, and a spend of 60 gives the last
        // index.
        for (int i = 0; i < Game.Instance.Tuning.Store.TierThreshold.Count; i++)
        {
			int tierSpendNeed = Game.Instance.Tuning.Store.TierThreshold[i];
			if(lifeTimeSpent < tierSpendNeed)
			{
				return i;
            }
        }
		
		return Game.Instance.Tuning.Store.TierThreshold.Count - 1;
	}
	
	public int CurrentPurchaseTier()
	{
		DateTime now = DateTime.UtcNow;
		DateTime entered = SaveUtils.EnteredPurchaseTierTime();
		int maxTier = GetMaxPurchaseTier();
		int currentTier = SaveUtils.SavedPurchaseTier();
		DateTime willDrop = entered + SaveUtils.PurchasePositionOffset() + DropTierTimespan(currentTier);
		// Drops one tier per elapsed drop span, each span measured from the previous drop, and
		// never goes below tier 1.
		while (now > willDrop && currentTier > 1)
		{
			currentTier --;
			// The entered time becomes the moment of the drop, so later calls measure from there.
			SaveUtils.EnteredPurchaseTierTime(willDrop > now ? now : willDrop);
			willDrop = willDrop + DropTierTimespan(currentTier);
			SaveUtils.PurchasePositionOffset(new TimeSpan(1));
			SaveUtils.SavedPurchaseTier(currentTier);
        }
		
		SaveLoadManager.Instance.RequestSave();
		
		return currentTier;
	}
	
	
}
