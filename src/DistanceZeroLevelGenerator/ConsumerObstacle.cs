/*
 * Runs a board obstacle that grows through numbered animation stages as drops arrive, and pays out
 * a reward through a played action group once growth reaches the target. AddGrowth raises growth
 * and counts one pending drop. Each later ConsumeTiles call settles one drop, redraws the stage,
 * plays a sound and checks whether the reward is due. The flower count comes from the settings
 * string, is shown on CountText and drops by one per reward. Initialize must run first, since it
 * creates the spine animation that SetDepth and SetSprite use and registers the obstacle with the
 * current level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConsumerObstacle : ObstacleTile
{
    public GameObject CounterObject;
    public TextMesh CountText;
    public GameObject ObjectAnim;
    public GameObject FlowerSprite;
    
    private int mGrowth;
    private int mGrowthTarget;
    private SpineAnim mAnimation;
    private int mFlowerCount;
    private int mFlowersCollected;
    /// <summary>
    /// Drops counted by AddGrowth but not yet settled by ConsumeTiles; the reward waits until this
    /// is back at zero.
    /// </summary>
    private int mPendingDrops;
    /// <summary>
    /// True from the start of CollectReward until the reward action group's final callback runs.
    /// </summary>
    private bool mProcessing;
    
    public ConsumerObstacle()
    {
    }

    public bool Processing
    {
    	get { return mProcessing; }
    }

    public bool Available
    {
        get;
        set;
    }

    public int FlowerCount
    {
        get
        {
            return mFlowerCount;
        }
        // Setting the count also zeroes mFlowersCollected, so FlowersRemaining equals the new
        // value straight after a set.
        set
        {
            mFlowerCount = value;
            CountText.text = mFlowerCount.ToString();
            mFlowersCollected = 0;
        }
    }

    public int GrowthLevels
    {
        get { return mGrowthTarget; }
        set { mGrowthTarget = value; }
    }

    public int FlowersRemaining
    {
        get { return mFlowerCount - mFlowersCollected; }
    }

    public override void Initialize(GameTileData data)
    {
        mType = BoardTileType.Consumer;
        mActive = true;
        Intrusive = true;
        DeepIntrusive = true;
        Trap = false;

        Available = true;
        mGrowth = 1;
        mGrowthTarget = 4;
        mFlowersCollected = 0;

        // The FlowerCount setter writes CountText here already; the explicit write below repeats
        // it after the sprite setup.
        ParseSettignsData(data.ObstacleSettings);
        mAnimation = SpineAnimManager.Instance.GetSpineAnim("WildFlower", ObjectAnim.transform, false);
        FlowerSprite.SetActive(false);
        SetSprite();
        SetDepth();

        CountText.text = mFlowerCount.ToString();

        Game.Instance.CurrentLevel.RegisterConsumer(this);
    }

    public override void SetDepth()
    {
        mAnimation.GameObj.transform.localPosition = new Vector3(-0.5f, -0.5f);
        mAnimation.GameObj.transform.localScale = Vector3.one * 0.62f;

        int row = Globals.Grid.GetRowOfIndex(Index);
        // Example: row 2 without highlight gives 500 + 30 + 1 = 531, and with highlight 781.
        int depth = 500 + 10 * (row + 1) + 1 + (mHighlight ? 250 : 0);
        mAnimation.SetDepth(depth);

    }

    public override void SetSprite()
    {
        // Growth 0 swaps the animation for a static dirt sprite; any other value plays "stage"
        // plus the number, so growth 3 plays "stage3".
        if(mGrowth == 0)
        {
            FlowerSprite.GetComponent<SpriteRenderer>().sprite = ResourceManager.GetSprite("WildFlowerDirt");
            FlowerSprite.SetActive(true);
            ObjectAnim.SetActive(false);
        }
        else
        {
            FlowerSprite.SetActive(false);
            ObjectAnim.SetActive(true);
            mAnimation.PlayAnimation("stage" + mGrowth, false);
        }
    }

    public void SetGrowth(int i)
    {
        mGrowth = i;
    }

    public void AddGrowth()
    {
        mGrowth++;
        mPendingDrops++;
        // Growth 4 or higher marks the obstacle unavailable whatever mGrowthTarget holds.
        if (mGrowth >= 4)
        {
            Available = false;
        }

    }

    public void ParseSettignsData(string settings)
    {
        string[] dataArray = settings.Split(',');
        // A single comma-free value is read as the flower count; any comma switches to the default
        // of one flower.
        if (dataArray.Length == 1)
        {
            FlowerCount = Utils.StringToInt(dataArray[0], 0);
        }
        else
        {
            DefaultSettings();
        }
    }

    public void ParseSettignsData(int settings)
    {
        FlowerCount = settings;
    }

    void DefaultSettings()
    {
        FlowerCount = 1;
    }

    public override string GetSettingsData()
    {
        return mFlowerCount.ToString();
    }

    public override int GetSettingsInt()
    {
        return mFlowerCount;
    }

    public void ConsumeTiles(int qty)
    {
        mPendingDrops--;
        // From growth 5 up, the drop is still settled but nothing is redrawn or rewarded.
        if (mGrowth >= 5) return;

        SetSprite();
        DoSound();
        // Example with target 4: growth 1 plus three AddGrowth calls gives growth 4 with 3
        // pending. The first two ConsumeTiles calls leave 2 and 1 pending, and only the third, at
        // 0, collects.
        if (mGrowth == mGrowthTarget && mPendingDrops == 0)
        {
            mProcessing = true;
            CollectReward();
        }
    }

    void DoSound()
    {
        string cue = mGrowth == mGrowthTarget ? "Audio/Cues/TileWaterCollect2" : "Audio/Cues/TileWaterCollect1";
        AudioManager.Instance.PlayCue(cue, 0, true);
    }

    public SpineAnim GetAnim()
    {
        return mAnimation;
    }

    public void CollectReward()
    {
        Logger.Log("Consumer Reward!!!", 1, LogTag.Default);
        
        // Incrementing and then assigning FlowersRemaining through the setter lowers the count by
        // one and zeroes the collected tally, so 3 becomes 2.
        mFlowersCollected++;
        FlowerCount = FlowersRemaining;
        ActionGroup actionGroup = Game.Instance.TileActions.CreateGroup("ConsumerReward");
        List<int> gained = new List<int>();
        gained = ActionGetters.GetConsumerRewardActions(this, actionGroup);
        ActionGetters.GetChainReactionActions(1, gained);

        // Runs once the group finishes, clearing the processing flag before the board cascades.
        actionGroup.AddCallback(() =>
        {
            mProcessing = false;
            CascadeUtil.CascadeTiles(null);
        });
        
        actionGroup.Play();
    }

    public void Reset()
    {
        // Returns to stage 1 and availability without touching the flower count or the pending
        // drops.
        mGrowth = 1;
        CountText.text = (mFlowerCount - mFlowersCollected).ToString();
        Available = true;
        SetSprite();
    }
}
