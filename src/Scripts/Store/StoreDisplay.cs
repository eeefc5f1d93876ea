using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class StoreEvent
{
	public string StartTime;
	public string EndTime;
	public string EventName;
	public List<StoreDisplay> EventTiers;
}

[Serializable]
public class StoreData : DataFile
{
	public int NextId;
	public List<StoreItem> Items = new List<StoreItem>();
}

[Serializable]
public class ShopData : DataFile
{
	public List<StoreEvent> Events = new List<StoreEvent>();
	public List<SpecialTrack> SpecialDisplayTracks = new List<SpecialTrack>();
	public List<StoreDisplay> ShortDisplayList = new List<StoreDisplay>();
	public List<StoreDisplay> FullDisplayList = new List<StoreDisplay>();
	public Dictionary<string, int> StoreSlots = new Dictionary<string, int>();
}


[Serializable]
public class SpecialTrack
{
	public string Type;
	
	public int CostThreshold;
	public List<StoreDisplay> Displays;
}

[Serializable]
/// <summary>
/// This is the display info for a store item in a specific version of the menu UI.
/// This is set, for example, for an item that appears in the smaller menu, and an item
/// with the exact same purchase info that appears in the bigger version.
/// </summary>
public class StoreDisplay
{
	public string PrefabName;
	public int ItemID;
	public List<string> Images = new List<string>();
	public List<string> Texts = new List<string>();
	public string EndTime;
	public string ExpirationOffset = null;
	public bool ShowCountdown = false;
}

[Serializable]
public class StoreItem
{
	// PRIMARY KEY
	public int ID;
	public string UniqueName;
	public string LocalizedName;
	public List<TORREMEX> Rewards = new List<TORREMEX>();
	public List<TORREMEX> Costs = new List<TORREMEX>();
	public List<TORREMEX> Requirements = new List<TORREMEX>();

	public StoreItem()
	{
	}
	
	/// <summary>
	/// LocalizedName starts as the unique name until something overwrites it.
	/// </summary>
	public StoreItem(int id, string name)
	{
		UniqueName = name;
		ID = id;
		LocalizedName = UniqueName;
	}
	
	public override string ToString()
	{
		// Only the first cost is shown; with no costs the text reads "0 of None".
		return ID + " - " + UniqueName + " - Cost: " + ((Costs.Count > 0) ? Costs[0].Quantity.ToString() : "0") + " of " + ((Costs.Count > 0) ? Costs[0].ID.ToString() : "None");
	}
	
	public string GetLocalizedName()
	{
		return LocalizedName;
	}
	
	/// <summary>
	/// Gets the localized currency cost of this item.
	/// </summary>
	/// <returns>The localized currency cost.</returns>
	public string GetLocalizedCurrencyCost()
	{
		// A string from PurchaseManager wins; on null the first Currency cost is formatted, and an
		// item with no Currency cost shows "FREE".
		string val = null;
		val = PurchaseManager.Instance.GetLocalizedCostString(this);
		
		if(val != null)
		{
			return val;
		}
		for(int i = 0; i < Costs.Count; i++)
		{
			if(Costs[i].ID == RCRID.Currency)
			{
				// Costs are stored in hundredths, so 499 formats as 4.99 with the current
				// culture's currency symbol.
				val = (Costs[i].Quantity*0.01f).ToString("C2");
				
				return val;
			}
		}
		
		return "FREE";
	}

	/// <summary>
	/// Returns the first matching reward's quantity, so duplicate entries are not summed; 0 when
	/// the type is absent.
	/// </summary>
	public int GetAmountOfRewardType(RCRID type)
	{
		for (int i = 0; i < Rewards.Count; i++)
		{
			if (Rewards[i].ID == type)
			{
				return Rewards[i].Quantity;
			}
		}

		return 0;
	}

	public int GetAmountOfCostType(RCRID type)
	{
		for (int i = 0; i < Costs.Count; i++)
		{
			if (Costs[i].ID == type)
			{
				return Costs[i].Quantity;
			}
		}

		return 0;
	}

}


[Serializable]
/// <summary>
/// Reward, Cost or Requirement
/// </summary>
public class TORREMEX
{
	public RCRID ID;
	public int Quantity;
	
	public TORREMEX()
	{}
	
	public TORREMEX(RCRID id, int qty)
	{
		ID = id;
		Quantity = qty;
	}
}
