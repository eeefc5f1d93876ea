/*
 * Egg obstacle that takes hits from neighbouring damage of its own colour and, after three hits,
 * turns random colour tiles into a reward type. NearDamage only queues a HitGenerator
 * ObstacleAction; HandleDamage counts health down from kBaseHealth and calls Award at zero. Award
 * builds an action group: one set that places the reward on target tiles locked in advance, then a
 * set that resets the generator, then a callback that re-checks the grid, unlocks the targets and
 * tallies one OpenEggs objective. Settings are kept as "colour,reward,amount".
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneratorObstacle : ObstacleTile
{
    private int		mHealth;
    /// <summary>
    /// Starting health, restored by Initialize and Reset; three counted hits bring it to zero.
    /// </summary>
    private int		kBaseHealth	=	3;

    private GameTileType	mColor;
    private string			mReward;
    private int				mRewardAmount;
    private List<int>		mTargets;

    public int Health { get { return mHealth; } set { mHealth = value; } }
    public GameTileType Color { get { return mColor; } set { mColor = value; } }
    public string Reward { get { return mReward; } set { mReward = value; } }
    public int RewardAmount { get { return mRewardAmount; } set { mRewardAmount = value; } }

    public override void Initialize(GameTileData data)
    {
        mType = BoardTileType.Generator;
        // ParseSettings runs before the flags below are set and already calls SetSprite when the
        // text parses.
        ParseSettings(data.ObstacleSettings);
        mActive = true;
        Intrusive = true;
        DeepIntrusive = true;
        Trap = false;
        
        mHealth = kBaseHealth;
        
        SetSprite();
    }

    public override void SetSprite()
    {
        // The sprite name is the colour plus "Egg", e.g. Red gives "RedEgg".
        Sprite sprite = ResourceManager.GetSprite(mColor.ToString()+"Egg");
        ObjectSprite.sprite = sprite;
    }

    public override void SetDepth()
    {
        // Draws in a band from 510, 10 per row, plus 1, plus 250 when highlighted; e.g. row 2
        // gives 531, or 781 highlighted.
        ObjectSprite.sortingOrder = 510 + Globals.Grid.GetRowOfIndex(Index) * 10 + 1 + (mHighlight ? 250 : 0);
    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
        // Only damage of the egg's own colour counts, and it is queued into the action set rather
        // than applied here.
        if (mColor == color)
        {
            ObstacleAction action = new ObstacleAction(Index, ObstacleAction.Type.HitGenerator);
            set.AddAction(action);
        }
    }

    private void ParseSettings(string settings)
    {
        string[] args = settings.Split(',');
        // Text that does not split into three parts falls back to Blue, reward "None" and amount
        // 0, returning without SetSprite.
        if (args.Length != 3)
        {
            //Error
            Color = GameTileType.Blue;
            Reward = "None";
            RewardAmount = 0;
            return;
        }
        
        Color = Utils.ParseEnum<GameTileType>(args[0]);
		// A colour that parses to None is replaced by Blue.
		if (Color == GameTileType.None)
		{
			Color = GameTileType.Blue;
		}
        Reward = args[1];
        RewardAmount = Utils.StringToInt(args[2]);
        SetSprite();
    }

    private void ParseSettings(int settings)
    {
        // The level data keeps a number: the colour that hits the egg (as the first of the text settings); the egg
        // hatches one letter item (LetterTileManager counts a drop letter for each egg).
        Color = (GameTileType)settings;
        if (Color == GameTileType.None)
        {
            Color = GameTileType.Blue;
        }
        Reward = "Item";
        RewardAmount = 1;
    }

    public override string GetSettingsData()
    {
        // Writes the same comma order that ParseSettings reads.
        return mColor + "," + mReward + "," + mRewardAmount.ToString();
    }

    public void HandleDamage()
    {
        mHealth -= 1;
        Logger.Log("Egg health = " + mHealth, 1);

        // At zero or below Award runs; health stays there until Reset.
        if (mHealth <= 0)
        {
            Award();
            return;
        }
    }

    private void Award()
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("GeneratorReward");

        ActionSet set1 = group.AddActionSetToBack();


        // The egg is locked before the reward actions are queued.
        Lock();
        if (mReward == "None")
        {

        }
        if (mReward == "Guess")
        {

        }
        
        else
        {
            // The reward string becomes a tile type and letter flag, and the targets are picked
            // and locked now, before the group plays.
            GameTileType type;
            bool letter;
            FillTypeAndLetter(out type, out letter);
            mTargets = GetRewardTargets(type);

            GeneratorAwardAction action = new GeneratorAwardAction(this, mTargets, type, letter);
            set1.AddAction(action);
        }

        // add set to reset generator
        ActionSet set2 = group.AddActionSetToBack();

        // This second set runs after the reward set and queues the ResetGenerator action.
        ObstacleAction obsAction = new ObstacleAction(Index, ObstacleAction.Type.ResetGenerator);
        set2.AddAction(obsAction);

        group.AddCallback(delegate
                          {
							// When the group ends, matches are processed if the evaluator finds
							// any; otherwise the tiles cascade.
							if (GridEvaluator.EvaluateGrid())
							{
								Globals.Board.ProcessMatches();
							}
							else
							{
								CascadeUtil.CascadeTiles(null);
							}

                              // unlock the tiles which had been awarded by the generator
                              if (mTargets != null)
                              {
                                  // Targets were locked in GetRewardTargets; they are unlocked
                                  // here and the list cleared so a later award starts empty.
                                  for (int i = 0; i < mTargets.Count; i++)
                                  {
                                      GameTile tile = Globals.Grid.GetGameTileAt(mTargets[i]);
                                      tile.Unlock();
                                  }
                                  mTargets.Clear();
                              }

                              Globals.Level.Goals.TallyObjective(ObjectiveType.OpenEggs,1);
                          });
        group.Play();
    }

    public void Reset()
    {
        mHealth = kBaseHealth;
    }
    
    

    /// <summary>
    /// Converts reward string into the appropriate type and letter
    /// </summary>
    private void FillTypeAndLetter(out GameTileType type, out bool letter)
    {
        // Initial setup
        string typeString = mReward;
        letter = false;

        // Check for letter rewards
        if (mReward.Contains("Letter"))
        {
            letter = true;
            // E.g. "RedLetter" gives type Red with letter true; "Item" and "ItemStrong" also carry
            // letters, and "Any" maps to type None.
            typeString = mReward.Substring(0, mReward.Length - "Letter".Length);
        }
        else if (mReward == "Item" || mReward == "ItemStrong")
        {
            letter = true;
        }

        // Check for an "Any" reward
        if (typeString == "Any")
        {
            type = GameTileType.None;
        }
        else
        {
            type = Utils.ParseEnum<GameTileType>(typeString);
        }
    }
    
    private List<int> GetRewardTargets(GameTileType rewardType)
    {
        List<int> internalTargets = new List<int>();
        // Candidates are valid cells holding a colour tile that is not locked or blocked, is not
        // already the reward type and has no letter.
        for (int i = 0; i < Globals.Grid.Size; i++)
        {
            if (Globals.Grid.IsValid(i))
            {
                if (!Game.Instance.Tiles.IsColor(Globals.Grid.GetGameTileAt(i).Type))
                {
                    continue;
                }
                if (Globals.Grid.IsLockedOrBlocked(i))
                {
                    continue;
                }
                if (Globals.Grid.GetGameTileAt(i).Type == rewardType)
                {
                    continue;
                }
                if (Globals.Grid.GetGameTileAt(i).Letter != LetterType.None)
                {
                    continue;
                }

                internalTargets.Add(i);
            }
        }

        List<int> targets = new List<int>();
        // Up to RewardAmount distinct cells are drawn at random and locked at once; e.g. an amount
        // of 3 with only 2 candidates returns 2, and no candidates returns an empty list.
        for (int i = 0; i < RewardAmount; i++)
        {
            if (internalTargets.Count == 0)
            {
                break;
            }
            
            // Unity's integer Range excludes the upper bound, so the index is always inside the
            // list.
            int index = UnityEngine.Random.Range(0, internalTargets.Count);
            Globals.Grid.GetGameTileAt(internalTargets[index]).Lock();
            targets.Add(internalTargets[index]);
            internalTargets.RemoveAt(index);
        }

        return targets;
    }
}
