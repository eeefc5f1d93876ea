/*
 * Decides once per session whether the player earns a daily login reward, and which reward it is.
 * Initialize loads the saved RetentionRecord and the RetentionData configuration. It runs Login
 * only when the configuration and server time are both available. Login compares the server login
 * time with the stored device midnight to grow, keep or reset the streak. It then reuses the
 * reward already recorded for that streak day, or draws a new one from the current tier, saves it
 * and adds its goodies to Inventory. GiveReward later consumes the earned flag and opens any
 * tutorial dialog that Login requested.
 */
using UnityEngine;
using System.Collections.Generic;

public class RetentionManager
{
		
	private int mDayStreak = 0;
	private int mRetentionTier = 0;
	private RetentionData mData = null;
	/// <summary>
	/// Rewards already drawn, keyed by streak day as a decimal string, so another login on the same
	/// streak day returns the same reward.
	/// </summary>
	private RetentionRecord mRecord = null;
	private RetentionReward mTodaysReward = null;
	
	private bool mEarnedReward = false;
	private bool mInitialized = false;
	
	private bool mShowFirstTutorial = false,
				 mShowFailTutorial = false;
	
	public RetentionManager ()
	{
	}
	

	
	public bool EarnedReward
	{
		get
		{ return mEarnedReward; }
	}
	
	public int DayStreak
	{
		get
		{ return mDayStreak; }
	}
	
	public int RetentionTier
	{
		get
		{ return mRetentionTier; }
	}
	
	/// <summary>
	/// Any early return leaves mInitialized false, and the present getters below then return empty
	/// or zero values.
	/// </summary>
	public void Initialize()
	{
		mRecord = DataManager.Instance.GetFromLocal<RetentionRecord>(DataType.RetentionRecord);
		if (mRecord == null)
		{
			mRecord = new RetentionRecord();
		}
		
		mData = DataManager.Instance.GetData<RetentionData>(DataType.Retention);
		if (mData == null)
		{
			return;
		}
		
		if (!Globals.HasServerTime)
		{
			return;
		}

        mDayStreak = SaveUtils.GetDayStreak();
		mInitialized = true;
		
		Login();
	}	
	
	private void Login()
	{
		System.DateTime serverLogin = Globals.ServerLoginTime;
		System.DateTime midnightLastLogin = SaveUtils.GetDeviceMidnight();
		// Picks the branch below; a stored midnight on day 10 and a login at 15:00 on day 11 gives
		// 1.6 days, the ordinary streak case.
		System.TimeSpan dayDifference = serverLogin - midnightLastLogin;
		// Did the player just beat level 1? Give them a present!
		if (!SaveUtils.RetentionSeenBefore() && GameUtils.BeatLevelOne())
		{
			if (midnightLastLogin == default(System.DateTime))
			{
				SaveUtils.SetMidnight();
			}
			SaveUtils.SetRetentionSeen(true);
			mEarnedReward = true;
			
			mShowFirstTutorial = true;
		}
		// Did the player miss a day and is NOT defending his streak?
		else if ((dayDifference.TotalDays > 2) || SaveUtils.IsRetentionStreakBroken())
		{
			// Did they't see the why they lost dialog and are on day 2 or higher?
			if (!SaveUtils.SeenRetBreakBefore() && SaveUtils.GetDayStreak() > 0)
			{
				SaveUtils.SetRetBreakSeen(true);
				mShowFailTutorial = true;
			}
			
			// Reset the day streak and give them a new reward
			SaveUtils.ResetDaySteak();
			// The record is replaced and saved empty, so rewards kept under the old streak's day
			// keys are dropped; the midnight then moves forward by whole days, so a gap of 3.4
			// days moves it 3.
			mRecord = new RetentionRecord();
			DataManager.Instance.SaveUnversionedDataForConversionEditor<RetentionRecord>(DataType.RetentionRecord, mRecord, "");
			mEarnedReward = true;
			
			// Set the date to NOW
			SaveUtils.AddDaysToDeviceMidnight((serverLogin - midnightLastLogin).Days);
		}
		// For the most part, the player is having a proper streak!
		else if (dayDifference.TotalDays >= 1 && dayDifference.TotalDays <= 2)
		{
			this.mEarnedReward = true;
			SaveUtils.IncrementDayStreak();
			// Moving the midnight by one day keeps it on the day boundary before this login.
			SaveUtils.AddDaysToDeviceMidnight(1);
		}
		// The player may have more than one retention reward per day
		else if (SaveUtils.MultipleRetentionPerDay())
		{
			this.mEarnedReward = true;
			// The streak grows without moving the midnight, so later logins the same day can take
			// this branch again.
			SaveUtils.IncrementDayStreak();
		}
		// The player cannot take their reward, they logged in too early
		else if (dayDifference.TotalDays < 1)
		{
			this.mEarnedReward = false;
		}
		
		mDayStreak = SaveUtils.GetDayStreak();
		mRetentionTier = this.FindTier();
		
		// This runs after every branch, so a reward is drawn, recorded and added to Inventory even
		// when mEarnedReward ended up false.
		if (mRecord.Rewards.ContainsKey(mDayStreak.ToString()))
		{
			Logger.Log("A reward was already recorded for day # " + mDayStreak.ToString(), 1, LogTag.Data);
			mTodaysReward = mRecord.Rewards[mDayStreak.ToString()];
		}
		else
		{
			// Unity's integer Random.Range excludes its maximum, so any reward of the tier can be
			// picked; TieredRewards needs an entry at index mRetentionTier.
			this.mTodaysReward = this.Shuffle(mData.TieredRewards[mRetentionTier].Rewards[Random.Range(0, mData.TieredRewards[mRetentionTier].Rewards.Count)]);
			this.mRecord.Rewards.Add(mDayStreak.ToString(), this.mTodaysReward);
			DataManager.Instance.SaveUnversionedDataForConversionEditor<RetentionRecord>(DataType.RetentionRecord, mRecord, "");
			
			for (int i = 0; i < this.mTodaysReward.Goodies.Count; ++i)
			{
				Inventory.Add(this.mTodaysReward.Goodies[i].ID, this.mTodaysReward.Goodies[i].Quantity);
			}
		}
	}
	
	/// <summary>
	/// Returns the highest index whose day threshold is at or below the streak, or 0 if none;
	/// thresholds 0, 3 and 7 with a streak of 5 give tier 1.
	/// </summary>
	private int FindTier()
	{
		for (int i = mData.DayToUpgradeTier.Count - 1; i >= 0; --i)
		{
			if (mDayStreak >= this.mData.DayToUpgradeTier[i])
				return i;
		}
		return 0;
	}
	
	public void ForceLogin()
	{
		mEarnedReward = true;
		GiveReward();
	}
	
	/// <summary>
	/// Returns false and changes nothing until a reward is earned and the retention assets are
	/// downloaded, so callers can retry.
	/// </summary>
	public bool GiveReward()
	{
		if (!EarnedReward || !Globals.DownloadedRetentionAssets)
			return false;
		
		mEarnedReward = false;
		
		if (mShowFirstTutorial)
		{
			// Show new feature popup
			DialogManager.Instance.Show("RetentionTutorialDialog");
		}
		
		if (mShowFailTutorial)
		{
			DialogManager.Instance.Show("RetentionLostDialog");
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Fisher-Yates shuffle on a copy; the copy is assigned back onto the passed reward, so the
	/// configuration entry keeps the new order.
	/// </summary>
	private RetentionReward Shuffle(RetentionReward input)
	{
		if (input.Goodies.Count < 2) return input;
		
		List<TORREMEX> rcrs = new List<TORREMEX>();
	 	rcrs.AddRange(input.Goodies);
 		
		int n = rcrs.Count;
    	while (n > 1) 
		{
        	n--;
        	int k = Random.Range(0, n+1);
        	TORREMEX value = rcrs[k];
        	rcrs[k] = rcrs[n];
  	    	rcrs[n] = value;
   		}
		
		input.Goodies = rcrs;
		
		return input;
	}
	
	/// <summary>
	/// Uses the largest numeric key at or below the day; with keys 0 and 5 and day 7, key 5 is
	/// used.
	/// </summary>
	public string GetPresentNameForDay(int day)
	{
		if (!mInitialized) return string.Empty;
		int biggestTier = -1;
		foreach (string i in mData.DayToUpgradeGiftImage.Keys)
		{
			int index = Utils.StringToInt(i, 0);
			if (day >= index && 
				biggestTier < index)
			{
				biggestTier = index;
			}
		}
		
		if (!mData.DayToUpgradeGiftImage.ContainsKey(biggestTier.ToString()))
			return string.Empty;
		
		string final = mData.DayToUpgradeGiftImage[biggestTier.ToString()].ToString();
		if (mData.DayToUpgradeGiftImage[biggestTier.ToString()] == RetentionGiftSize.Gigantic)
		{
			// Gigantic gifts cycle through suffixes 1 to 3, so day 7 gives Gigantic2.
			final += ((day % 3) + 1).ToString();	
		}
		else
		{
			final += "1";
		}
		
		return final;
	}
	
	public string GetPresentNameForToday()
	{
		return GetPresentNameForDay(DayStreak);
	}
	
	public RetentionReward GetPresentForToday()
	{
		if (!mInitialized) return new RetentionReward();
		
		return mTodaysReward;
	}
	
	public RetentionReward GetPastPresent(int day)
	{
		if (!mInitialized) return new RetentionReward();
		
		if (mRecord.Rewards.ContainsKey(day.ToString()))
		{
			return mRecord.Rewards[day.ToString()];
		}
		
		Logger.Log("Error! could not find day # " + day.ToString() + " in retention record data!", 3, LogTag.Data);
		return new RetentionReward();
	}
	
	public float GetPresentOffset(string name)
	{
		if (!mInitialized) return 0;
		
		return mData.GetPresentOffset(name);
	}
}

[System.Serializable]
public class RetentionRecord : DataFile
{
	public Dictionary<string, RetentionReward> Rewards = new Dictionary<string, RetentionReward>();
}


/// <summary>
/// Each DayToUpgradeTier index is a tier number and its value the streak day that tier starts on,
/// as FindTier reads it; TieredRewards uses the same index.
/// </summary>
[System.Serializable]
public class RetentionData : DataFile
{
	// Key = Day #
	public List<int> DayToUpgradeTier = new List<int>();
	
	public List<RetentionTier> TieredRewards = new List<RetentionTier>();
	
	public Dictionary<string, RetentionGiftSize> DayToUpgradeGiftImage = new Dictionary<string, RetentionGiftSize>();

    public Dictionary<string, float> PresentOffset = new Dictionary<string, float>();
	
	public float GetPresentOffset(string name)
	{
		if ((PresentOffset != null) && (PresentOffset.ContainsKey(name)))
			return PresentOffset[name];
		
		return 175f;
	}
}

[System.Serializable]
public class RetentionTier
{
	public List<RetentionReward> Rewards = new List<RetentionReward>();
}

[System.Serializable]
public class RetentionReward
{
	public List<TORREMEX> Goodies = new List<TORREMEX>();
}

[System.Serializable]
public class RewardsData : DataFile
{
    public List<RewardTrack> Tracks = new List<RewardTrack>();
}

[System.Serializable]
public class RewardTrack
{
    public int ID;

    public List<RewardData> Rewards = new List<RewardData>();
}

[System.Serializable]
public class RewardData
{
    public string Message;
    public TORREMEX Reward;
}
