/*
 * Tracks progress for a fixed set of achievements keyed by id. AchievementTracker builds the whole
 * set in its constructor and forwards each call to the matching GCAchievement. For an unknown id
 * it logs a warning and returns false, an empty string or 0. GCAchievement counts Current toward
 * Total, derives Percent as Current divided by Total and latches IsComplete once Percent reaches
 * 1. Unlock, Increment, Update and GCUpdate can set completion, and Decrement is the only call
 * that clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class AchievementTracker
{
    /// <summary>
    /// Keyed by the same id each GCAchievement stores, and filled only by CreateAchievements, so
    /// the set of valid ids is fixed after construction.
    /// </summary>
    private Dictionary<string, GCAchievement> mAchievements;

    //-----------------------------------------------------------
    public AchievementTracker()
    {
        CreateAchievements();
    }

    //-----------------------------------------------------------
    public bool Contains(string i_id)
    {
        // Lets callers test an id without triggering the warning that the other methods log.
        return mAchievements.ContainsKey(i_id);
    }

    //-----------------------------------------------------------
    public bool AchievementComplete(string i_id)
    {
        // Every accessor below repeats this guard: an unknown id logs a warning and returns a
        // neutral value instead of letting the indexer throw KeyNotFoundException.
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return false;
        }

        return (mAchievements[i_id].IsComplete);
    }

    //-----------------------------------------------------------
    public string DescriptionAchieved(string i_id)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return string.Empty;
        }

        return (mAchievements[i_id].DescriptionAchieved);
    }

    //-----------------------------------------------------------
    public string DescriptionUnachieved(string i_id)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return string.Empty;
        }

        return (mAchievements[i_id].DescriptionUnachieved);
    }

    //-----------------------------------------------------------
    public void Descriptions(string i_id, string i_descAchieve, string i_descUnachieve)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return;
        }

        // Both texts are overwritten together, so to keep one of them unchanged, pass its current
        // value.
        mAchievements[i_id].DescriptionAchieved = i_descAchieve;
        mAchievements[i_id].DescriptionUnachieved = i_descUnachieve;
    }

    //-----------------------------------------------------------
    public void Unlock(string i_id)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return;
        }

        // Forces completion regardless of the current count.
        mAchievements[i_id].Unlock();
    }

    //-----------------------------------------------------------
    public float Progress(string i_id)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return 0;
        }

        // Returns a fraction rather than a percentage: 20 of 40 gives 0.5.
        return mAchievements[i_id].Percent;
    }

    //-----------------------------------------------------------
    public void Progress(string i_id, float i_progress)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return;
        }

        // Same effect as GCUpdateAchievement: the float is a fraction of Total, not a count.
        mAchievements[i_id].GCUpdate(i_progress);
    }

    //-----------------------------------------------------------
    public void IncrementAchievement(string i_id)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return;
        }

        // Has no effect once the achievement is complete.
        mAchievements[i_id].Increment();
    }

    //-----------------------------------------------------------
    public void DecrementAchievement(string i_id)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return;
        }

        // Also clears completion, as described in GCAchievement.Decrement.
        mAchievements[i_id].Decrement();
    }

    //-----------------------------------------------------------
    public void UpdateAchievement(string i_id, int i_amount)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return;
        }

        // i_amount is a count added to Current and may be negative.
        mAchievements[i_id].Update(i_amount);
    }

    //-----------------------------------------------------------
    public void GCUpdateAchievement(string i_id, float i_progress)
    {
        if (!mAchievements.ContainsKey(i_id))
        {
            Debug.LogWarning("Warning: Achievements does not have ID -- " + i_id);
            return;
        }

        // i_progress is a fraction of Total, and values at or below zero are ignored.
        mAchievements[i_id].GCUpdate(i_progress);
    }

    //-----------------------------------------------------------
    private void CreateAchievements()
    {
        // Dictionary.Add throws ArgumentException on a repeated id, so each key must be unique.
        // Each key is also passed as the achievement's own id, so ID matches the lookup key.
        mAchievements = new Dictionary<string, GCAchievement>();
        
        // Create All Lvl 5 Linking Certificates
        mAchievements.Add ( "CgkIk6CD0o0WEAIQAA" , new GCAchievement("CgkIk6CD0o0WEAIQAA" , 1 , 10));   //      GLOW 5
        // In every entry, the second constructor argument is Total, the number of steps needed,
        // and the third is Points. With Total 1, one Increment, an Update(1) or a GCUpdate of at
        // least 1.0 completes it, while GCUpdate(0.5) gives (int)0.5 = 0 and does not.
        mAchievements.Add ( "CgkIk6CD0o0WEAIQAQ" , new GCAchievement("CgkIk6CD0o0WEAIQAQ" , 1 , 10));   //      YEARN 5
        mAchievements.Add ( "CgkIk6CD0o0WEAIQAg" , new GCAchievement("CgkIk6CD0o0WEAIQAg" , 1 , 5));   //      CREATE 5
        mAchievements.Add ( "CgkIk6CD0o0WEAIQAw" , new GCAchievement("CgkIk6CD0o0WEAIQAw" , 1 , 10));   //      NEED 5
        mAchievements.Add ( "CgkIk6CD0o0WEAIQBQ" , new GCAchievement("CgkIk6CD0o0WEAIQBQ" , 1 , 10));   //      FIRE 5
        mAchievements.Add ( "CgkIk6CD0o0WEAIQBA" , new GCAchievement("CgkIk6CD0o0WEAIQBA" , 1 , 10));   //      EARTH 5

        // World Pack and Room Levels
        mAchievements.Add ( "CgkIk6CD0o0WEAIQFw" , new GCAchievement("CgkIk6CD0o0WEAIQFw" , 1 , 20));   //      GLOW 20
        mAchievements.Add ( "CgkIk6CD0o0WEAIQGA" , new GCAchievement("CgkIk6CD0o0WEAIQGA" , 1 , 20));   //      EARTH 20
        mAchievements.Add ( "CgkIk6CD0o0WEAIQGQ" , new GCAchievement("CgkIk6CD0o0WEAIQGQ" , 1 , 20));   //      FIRE 20
        mAchievements.Add ( "CgkIk6CD0o0WEAIQGg" , new GCAchievement("CgkIk6CD0o0WEAIQGg" , 1 , 20));   //      NEED 20
        mAchievements.Add ( "CgkIk6CD0o0WEAIQGw" , new GCAchievement("CgkIk6CD0o0WEAIQGw" , 1 , 20));   //      YEARN 20
        mAchievements.Add ( "CgkIk6CD0o0WEAIQHA" , new GCAchievement("CgkIk6CD0o0WEAIQHA" , 1 , 20));   //      CREATE 20
        mAchievements.Add ( "CgkIk6CD0o0WEAIQHQ" , new GCAchievement("CgkIk6CD0o0WEAIQHQ" , 1 , 20));   //      ROOMAE
        mAchievements.Add ( "CgkIk6CD0o0WEAIQHg" , new GCAchievement("CgkIk6CD0o0WEAIQHg" , 1 , 20));   //      ROOMBC
        mAchievements.Add ( "CgkIk6CD0o0WEAIQHw" , new GCAchievement("CgkIk6CD0o0WEAIQHw" , 1 , 20));   //      ROOMCA
        mAchievements.Add ( "CgkIk6CD0o0WEAIQIA" , new GCAchievement("CgkIk6CD0o0WEAIQIA" , 1 , 20));   //      ROOMAG
        mAchievements.Add ( "CgkIk6CD0o0WEAIQIQ" , new GCAchievement("CgkIk6CD0o0WEAIQIQ" , 1 , 20));   //      ROOMBD
        mAchievements.Add ( "CgkIk6CD0o0WEAIQIg" , new GCAchievement("CgkIk6CD0o0WEAIQIg" , 1 , 20));   //      ROOMCA
        mAchievements.Add ( "CgkIk6CD0o0WEAIQIw" , new GCAchievement("CgkIk6CD0o0WEAIQIw" , 1 , 20));   //      ROOMAW
        mAchievements.Add ( "CgkIk6CD0o0WEAIQJA" , new GCAchievement("CgkIk6CD0o0WEAIQJA" , 1 , 20));   //      ROOMBX
        mAchievements.Add ( "CgkIk6CD0o0WEAIQJQ" , new GCAchievement("CgkIk6CD0o0WEAIQJQ" , 1 , 20));   //      ROOMCY
        mAchievements.Add ( "CgkIk6CD0o0WEAIQJg" , new GCAchievement("CgkIk6CD0o0WEAIQJg" , 1 , 20));   //      ROOMDZ
        mAchievements.Add ( "CgkIk6CD0o0WEAIQJw" , new GCAchievement("CgkIk6CD0o0WEAIQJw" , 1 , 20));   //      ROOMEAA
        mAchievements.Add ( "CgkIk6CD0o0WEAIQKA" , new GCAchievement("CgkIk6CD0o0WEAIQKA" , 1 , 20));   //      ROOMEBB
        mAchievements.Add ( "CgkIk6CD0o0WEAIQKQ" , new GCAchievement("CgkIk6CD0o0WEAIQKQ" , 1 , 20));   //      ROOMECC
        mAchievements.Add ( "CgkIk6CD0o0WEAIQKg" , new GCAchievement("CgkIk6CD0o0WEAIQKg" , 1 , 20));   //      ROOMEDD

        // Here Total is a larger count: Total 40 needs 40 Increment calls, or GCUpdate(0.5) sets
        // Current to 20 and Percent to 0.5.
        mAchievements.Add ( "CgkIk6CD0o0WEAIQDw" , new GCAchievement("CgkIk6CD0o0WEAIQDw" , 40 , 10));   //      ALL_100
        mAchievements.Add ( "CgkIk6CD0o0WEAIQDQ" , new GCAchievement("CgkIk6CD0o0WEAIQDQ" , 300 , 10));   //      ALL_300
        mAchievements.Add ( "CgkIk6CD0o0WEAIQEA" , new GCAchievement("CgkIk6CD0o0WEAIQEA" , 50 , 10));   //      EARTH_100
        mAchievements.Add ( "CgkIk6CD0o0WEAIQCA" , new GCAchievement("CgkIk6CD0o0WEAIQCA" , 70 , 10));   //      EARTH_300
        mAchievements.Add ( "CgkIk6CD0o0WEAIQEQ" , new GCAchievement("CgkIk6CD0o0WEAIQEQ" , 50 , 10));   //      FIRE_100
        mAchievements.Add ( "CgkIk6CD0o0WEAIQCQ" , new GCAchievement("CgkIk6CD0o0WEAIQCQ" , 70 , 10));   //      FIRE_300
        mAchievements.Add ( "CgkIk6CD0o0WEAIQCg" , new GCAchievement("CgkIk6CD0o0WEAIQCg" , 70 , 10));   //      GLOW_100
        mAchievements.Add ( "CgkIk6CD0o0WEAIQEg" , new GCAchievement("CgkIk6CD0o0WEAIQEg" , 40 , 10));   //      GLOW_300
        mAchievements.Add ( "CgkIk6CD0o0WEAIQEw" , new GCAchievement("CgkIk6CD0o0WEAIQEw" , 100 , 10));   //      NEED_100
        mAchievements.Add ( "CgkIk6CD0o0WEAIQBw" , new GCAchievement("CgkIk6CD0o0WEAIQBw" , 100 , 10));   //      NEED_300
        mAchievements.Add ( "CgkIk6CD0o0WEAIQFA" , new GCAchievement("CgkIk6CD0o0WEAIQFA" , 500 , 10));   //      YEARN_100
        mAchievements.Add ( "CgkIk6CD0o0WEAIQDA" , new GCAchievement("CgkIk6CD0o0WEAIQDA" , 500 , 10));   //      YEARN_300
        mAchievements.Add ( "CgkIk6CD0o0WEAIQDg" , new GCAchievement("CgkIk6CD0o0WEAIQDg" , 100 , 10));   //      CREATE_100
        mAchievements.Add ( "CgkIk6CD0o0WEAIQCw" , new GCAchievement("CgkIk6CD0o0WEAIQCw" , 10 , 50));   //      CREATE_300

        // Completions ACHIEVEMENTS
        mAchievements.Add ( "CgkIk6CD0o0WEAIQFg" , new GCAchievement("CgkIk6CD0o0WEAIQFg" , 50 , 50));   //      packs
        // The cast truncates: Total 200 with GCUpdate(0.333) gives Current (int)66.6 = 66.
        mAchievements.Add ( "CgkIk6CD0o0WEAIQFQ" , new GCAchievement("CgkIk6CD0o0WEAIQFQ" , 200 , 10));
        mAchievements.Add ( "CgkIk6CD0o0WEAIQBg" , new GCAchievement("CgkIk6CD0o0WEAIQBg" , 50 , 5));   //      trees

        // The achievements that the game unlocks, by the ids it unlocks them with
        mAchievements.Add ( "YOUR_ACHIEVEMENT_ID" , new GCAchievement("YOUR_ACHIEVEMENT_ID" , 1 , 10));   //      Facebook login
        mAchievements.Add ( "YOUR_LOGIN_ACHIEVEMENT_ID" , new GCAchievement("YOUR_LOGIN_ACHIEVEMENT_ID" , 1 , 10));   //      Facebook logged in
        mAchievements.Add ( "YOUR_QUOTE_SHARER_ACHIEVEMENT_ID" , new GCAchievement("YOUR_QUOTE_SHARER_ACHIEVEMENT_ID" , 1 , 10));   //      quote shared
        mAchievements.Add ( "YOUR_ALPHABET_ACHIEVEMENT_ID" , new GCAchievement("YOUR_ALPHABET_ACHIEVEMENT_ID" , 1 , 10));   //      26 letters
        mAchievements.Add ( "YOUR_SOLVE_ACHIEVEMENT_ID" , new GCAchievement("YOUR_SOLVE_ACHIEVEMENT_ID" , 1 , 10));   //      quote solved
        mAchievements.Add ( "YOUR_COMPLETE_ACHIEVEMENT_ID" , new GCAchievement("YOUR_COMPLETE_ACHIEVEMENT_ID" , 1 , 10));   //      quote completed

        // Print All Achievements
        string print = "----------- Tracked Achievements Length: " + mAchievements.Count + " -----------\n";
        // Builds one log line per entry with its id and Total. Dictionary enumeration order is not
        // guaranteed to follow insertion order.
        foreach (KeyValuePair<string, GCAchievement> pair in mAchievements)
        {
            print += ("\tID: " + pair.Key + "\tNumber: " + pair.Value.Total + "\n");
        }

        print += "-----------------------------------------";
        Logger.Log(print, 1, LogTag.Server);
    }
}

[System.Serializable]
public class GCAchievement
{
    private string      mID;
    private string      mDescriptionAchieved;
    private string      mDescriptionUnachieved;
    private int         mTotal;
    /// <summary>
    /// Steps made toward mTotal. Only Update clamps it at zero, so Decrement can take it below
    /// zero, and Update can push it above mTotal.
    /// </summary>
    private int         mCurrent;
    private int         mPts;
    /// <summary>
    /// Set by Unlock or whenever Percent reaches 1, and cleared only by Decrement. It can therefore
    /// stay true after Current falls below Total through Update or GCUpdate.
    /// </summary>
    private bool        mIsComplete;

    //----------------------------------------------------------------
    public GCAchievement(string i_id, int i_total, int i_pts)
    {
        // Both descriptions stay null until they are set through the tracker's Descriptions call.
        mID = i_id;
        mTotal = i_total;
        mPts = i_pts;
        mCurrent = 0;
    }

    //----------------------------------------------------------------
    public string ID
    {
        get
        {
            return mID;
        }
    }

    //----------------------------------------------------------------
    public string DescriptionAchieved
    {
        get
        {
            return mDescriptionAchieved;
        }

        set
        {
            mDescriptionAchieved = value;
        }
    }

    //----------------------------------------------------------------
    public string DescriptionUnachieved
    {
        get
        {
            return mDescriptionUnachieved;
        }

        set
        {
            mDescriptionUnachieved = value;
        }
    }

    //----------------------------------------------------------------
    public float Percent
    {
        get
        {
            // Guards against division by zero for a Total of 0. With Current above Total the
            // result exceeds 1: 45 of 40 gives 1.125.
            if (mTotal == 0)
            {
                return 0;
            }

            return (float)mCurrent / (float)mTotal;
        }
    }

    //----------------------------------------------------------------
    public int Total
    {
        get
        {
            return mTotal;
        }
    }

    //----------------------------------------------------------------
    public int Current
    {
        get
        {
            return mCurrent;
        }
    }

    //----------------------------------------------------------------
    public int Points
    {
        get
        {
            return mPts;
        }
    }

    //----------------------------------------------------------------
    public bool IsComplete
    {
        get
        {
            return mIsComplete;
        }
    }

    //----------------------------------------------------------------
    public void Unlock()
    {
        // Current is set to Total, so Percent reports exactly 1 after an unlock.
        mCurrent = mTotal;
        mIsComplete = true;
    }

    //----------------------------------------------------------------
    public void Increment()
    {
        // Once complete, further increments are ignored, so counting stops at the step that
        // reached completion.
        if (mIsComplete)
        {
            return;
        }

        ++mCurrent;

        if (Percent >= 1)
        {
            mIsComplete = true;
        }
    }

    //----------------------------------------------------------------
    public void Decrement()
    {
        // Always steps down and clears completion. Current can go below zero here: 0 becomes -1.
        --mCurrent;

        if (mIsComplete)
        {
            mIsComplete = false;
        }
    }

    //----------------------------------------------------------------
    public void Update(int i_amount)
    {
        // Adds a signed amount. With Total 10 and Current 8, Update(3) gives 11 and completes.
        // With Current 2, Update(-5) gives -3, which is clamped to 0. Falling below Total leaves
        // mIsComplete unchanged.
        mCurrent += i_amount;

        if (Percent >= 1)
        {
            mIsComplete = true;
        }
        else if (mCurrent < 0)
        {
            mCurrent = 0;
        }
    }

    //----------------------------------------------------------------
    public void GCUpdate(float i_progress)
    {
        if (i_progress <= 0)
        {
            return;
        }

        // Replaces Current instead of adding to it. With Total 40, progress 0.75 gives 30, and a
        // later 0.5 lowers it to 20 without clearing completion. The cast truncates, so Total 3
        // with progress 0.5 gives 1.
        mCurrent = (int)(mTotal * i_progress);

        if (Percent >= 1)
        {
            mIsComplete = true;
        }
    }
}
