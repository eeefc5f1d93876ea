using UnityEngine;
using System.Collections.Generic;

/***********************************************
/* Legend: 
/*    *This class tracks all achievements in the game and evaluates that they have been attained and awards rewards once that is done.
/*    *It needs to check achievements a limited amount of times.
 *    *Potentially, there should be save data on what achievements have already been awarded so that there won't be a flood of popups or a check on each level win?
/***********************************************/
public class Achievements
{
    /// <summary>
    /// Achievements are referred to by their index in this list. EvaluateAchievements passes those
    /// indices to AwardAchievements, so the list order must not change between the two calls.
    /// </summary>
    List<Achievement> AchievementList = new List<Achievement>();
    
    public Achievements()
    {
        // LoadAchievementData adds entries without clearing the list. Calling Initialize again
        // after construction therefore appends a second copy of every achievement.
        Initialize();
    }

    public void Initialize()
    {
        LoadAchievementData();
        // Must run after LoadAchievementData, because it walks the entries that the load adds.
        UpdateAchievements();
    }
    
    //This would pull in all achievements for the game
    private void LoadAchievementData()
    {
        /***********Stars Achievements************/
        Achievement star1 = new Achievement("StarsAchievement_01", AchievementType.Stars, 5);
        AchievementList.Add(star1);
        /******************************************/

        /***********Score Achievements*************/
        Achievement score1 = new Achievement("ScoreAchievement_01", AchievementType.Score, 5000);
        AchievementList.Add(score1);
        /******************************************/
    }

    //This would connect us to save data in order to set the current values of achievements (fastest way to do this would be in a loop?)
    private void UpdateAchievements()
    {
        for (int i = 0; i < AchievementList.Count; i++)
        {
        }
    }

    //This will evaluate all achievements and report whether any are newly achieved and not presented to the player as done yet.
    public bool EvaluateAchievements()
    {
        List<int> AwardList = new List<int>();

        for (int i = 0; i < AchievementList.Count; i++)
        {
            // && short-circuits, so achievements already marked Achieved never reach
            // CheckAchievement. That check reads save data for every level.
            if (AchievementList[i].Achieved == false && AchievementList[i].CheckAchievement() == true)
            {
                AwardList.Add(i);
            }
        }
        AwardAchievements(AwardList);
        // True when at least one achievement became satisfied in this pass.
        return AwardList.Count > 0;
    }
    
    private void AwardAchievements(List<int> achievedList)
    {
        for (int i = 0; i < achievedList.Count; i++)
        {
        }
    }
}

public class Achievement 
{
    public int GUID;    // Globally unique identifier for Achievement

    public string Name;           // Key value to look up the test name and assign localized achievement name
    public string LocalizedName;
    public AchievementType Type;  // what type is this achievement? (stars, coins, quotes viewed, etc)              
    public int Target;            // points, etc you need      
    public int Current;           // points, etc you have       
    public bool Achieved;
    
    public List<TORREMEX> Rewards;     // Rewards for achieving the task

    /// <summary>
    /// Every achievement gets GUID 0. LocalizedName starts as the lookup key, and Current and
    /// Achieved keep their defaults of 0 and false.
    /// </summary>
    public Achievement(string name, AchievementType type, int target)
    {
        GUID = 0;
        LocalizedName = name;
        Name = name;
        Type = type;
        Target = target;
    }
    
    public bool CheckAchievement()
    {
        // Types with no case here are never achieved.
        switch (Type)
        {
            case AchievementType.Stars:
                return (CheckStars());
            case AchievementType.Score:
                return (CheckScore());
            case AchievementType.Quotes:
                return (CheckStars());
            default:
                return false;
        }
    }

    /// <summary>
    /// Sums StarCount over every level in Game.Instance.LevelsList and compares only that total
    /// with Target. For example, three levels with 2, 3 and 1 stars give 6, which meets a Target of
    /// 5.
    /// </summary>
    public bool CheckStars()
    {
        int totalStarCheck = 0;
        int totalScoreCheck = 0;
        
        SaveLoadManager.SaveLoadFile fileData = SaveLoadManager.Instance.GetSaveLoadFile();

        for (int index = Game.Instance.LevelsList.Count, i = 0; i < index; ++i)
        {
            LevelSaveData levelData = SaveUtils.GetLevelSaveData(Game.Instance.LevelsList[i].ID);

            totalScoreCheck += levelData.Score;
            totalStarCheck += levelData.StarCount;
		}

        Logger.Log("Total Stars: " + totalStarCheck + " - Total Score: " + totalScoreCheck, LogType.Dialog, LogTag.Default);

        if (totalStarCheck >= Target)
        {
            return true;
        }

        return false;
    }

    public bool CheckScore()
    {
        int totalScoreCheck = 0;

        for (int index = Game.Instance.LevelsList.Count, i = 0; i < index; ++i)
        {
            totalScoreCheck += SaveUtils.GetLevelSaveData(Game.Instance.LevelsList[i].ID).Score;
        }

        // The total is an int sum of every level's score. For example, scores of 2600 and 2400
        // reach a Target of 5000.
        return totalScoreCheck >= Target;
    }

    public bool CheckQuotes()
    {
        return true;
    }
}
