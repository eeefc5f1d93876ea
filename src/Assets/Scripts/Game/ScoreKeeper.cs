/*
 * Tracks a level's score. Each scoring call turns an event (a match, a boost, a collected letter,
 * a star-fall bonus or an objective) into a value, adds it to a running total and a history list,
 * and asks the level's goals to process star achievements. Match and boost values scale with a
 * multiplier taken from the board's current match run count. Initialize must run first, since it
 * loads the per-event values from tuning and subscribes ScoreBoost to Boost signals; Terminate
 * removes that subscription.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections.Generic;

public class ScoreKeeper
{
    int mTotalScore;
    int mStarScore;
    //We need a mapping between how many tiles are matched and the respective score
    Dictionary<MatchType, int> mMatchScores = new Dictionary<MatchType, int>();
    /// <summary>
    /// Maps a match run count to its multiplier; LoadScoreData fills it with 2, 3, 4 and 5, each
    /// mapping to itself.
    /// </summary>
    Dictionary<int, int> mMatchMultiplier = new Dictionary<int, int>();
    /// <summary>
    /// Every applied Score in order; Reset clears only the total, not this list.
    /// </summary>
    List<Score> mScores = new List<Score>();

    Dictionary<BoardTileType, int> mObstacleScores = new Dictionary<BoardTileType, int>();
    /// <summary>
    /// Holds only objectives that have a tuning entry; any other objective falls back to 100 in
    /// ScoreObjectiveCollected.
    /// </summary>
    Dictionary<ObjectiveType, int> mObjectiveScores = new Dictionary<ObjectiveType, int>();
    int mMaxMultiplier;

    /// <summary>
    /// Created in Initialize only when deep play data is on; LogMove and LogFinalResults check the
    /// same flag before using it.
    /// </summary>
    PlayData PlaySessionData;
    public int StarScore
    {
        get
        {
            return mStarScore;
        }
    }
    public int TotalScore
    {
        get
        {
            return mTotalScore;
        }
    }
    public List<Score> ScoreDetails
    {
        get
        {
            return mScores;
        }
    }
    public PlayData Data
    {
        get
        {
            return PlaySessionData;
        }
    }

    /// <summary>
    /// Incremented on every LogMove, whether or not deep play data is recorded.
    /// </summary>
    int mMoveCount;
    int mScorePerTile;
    int mScorePerBoostedTile;
    int mScorePerLetter;
    int mScorePerStarFallTile;
    int mScorePerSolveLetter;

    public void Initialize()
    {
        Logger.Log("Initializing Score Keeper");
        LoadScoreData();

        mMoveCount = 0;
        //Start deep play data
        if (Game.Instance.DeepPlayData)
        {
            PlaySessionData = new PlayData();
            PlaySessionData.levelID = Game.Instance.CurrentLevel.Data.ID;
            PlaySessionData.Version = Game.Instance.CurrentLevel.Data.Version;
            PlaySessionData.Moves = new List<MoveData>();
        }
        
        //Setup special score listeners
        Signal.AddListener<Boost>(SigType.Boost, ScoreBoost, true);
    }

    public void Terminate()
    {
        Signal.RemoveListener<Boost>(SigType.Boost, ScoreBoost);
    }

    public void Reset()
    {
        mTotalScore = 0;
    }

    /// <summary>
    /// The score is the tile count times the per-tile value times the run multiplier. With a
    /// per-tile value of 10, a 4-tile match at run count 3 gives 4 × 10 × 3 = 120. The popup
    /// appears at the match's first award, or at the average tile position if there are no awards.
    /// </summary>
    public void ScoreMatch( MatchGroup m )
    {
        //Score a match
        int starDustCount = m.Indices.Count;
		int matchScore = starDustCount * mScorePerTile;

        //Calculate current multiplier
        int multiplier = GetMultiplier();
        
        //Factor multipliers into score
        int finalMatchScore = matchScore * multiplier;

        //Add it to the total score
        ApplyScore(new Score(matchScore * multiplier, m.Indices.Count));
        ScoreFeedback(finalMatchScore, GetMatchCenter(m), m.Type);
    }

    /// <summary>
    /// Called through the Boost signal, and Bonus boosts double the value. With a per-boosted-tile
    /// value of 10, 6 star dust at run count 2 gives 6 × 10 × 2 × 2 = 240.
    /// </summary>
    public void ScoreBoost(Boost b)
    {
        int starDustCount = b.StarDustCount;
        int boostScore = starDustCount * mScorePerBoostedTile;

        //Calculate multiplier
        int multiplier = GetMultiplier();

        //Handle Bonus Score
        int bonus = (b.Type == BoostType.Bonus) ? 2 : 1;

        //Factor multipliers
        int finalBoostScore = boostScore * multiplier * bonus;

        //Add it to the total score
        ApplyScore(new Score(finalBoostScore, starDustCount));
        ScoreFeedback(finalBoostScore, Globals.Grid.GetPositionOf(b.SourceIndex), GameTileType.ColorPurge);
    }

    /// <summary>
    /// Letters collected while the level is solving use the solve-letter value, and all others use
    /// the ordinary letter value; neither is multiplied.
    /// </summary>
    public void ScoreLetterCollect(LetterTile letter)
    {
        //Add it to the total score
        int collectScore = 0;
        if (Game.Instance.CurrentLevel.Solving)
        {
            collectScore = mScorePerSolveLetter;
        }
        else
        {
            collectScore = mScorePerLetter;
        }
        ApplyScore(new Score(collectScore, 1));
        ScoreFeedback(collectScore, letter.CardObj.transform.position, GameTileType.Yellow);
    }

    /// <summary>
    /// The count times the per-star-fall-tile value, with no multiplier.
    /// </summary>
    public void ScoreStarFallBonus(int count, Vector3 pos)
    {
        int starFallScore = count * mScorePerStarFallTile;

        ApplyScore(new Score(starFallScore, 1));
        ScoreFeedback(starFallScore, pos, GameTileType.Yellow);
    }

    /// <summary>
    /// Adds to the total without spawning a popup.
    /// </summary>
    public void ScoreObjectiveCollected(ObjectiveType obj, Vector3 pos)
    {
        //Override "default" score
        int objectiveScore = 100;
        if (mObjectiveScores.ContainsKey(obj))
        {
            objectiveScore = mObjectiveScores[obj];
        }


        ApplyScore(new Score(objectiveScore, 1));
    }

    /// <summary>
    /// Spawns a StarDustIndicator object and initializes its effect with the score, world position
    /// and tile color.
    /// </summary>
    private void ScoreFeedback( int score, Vector3 pos, GameTileType color )
    {
        GameObject starEffect = ResourceManager.Create("StarDustIndicator");
        StarDustCountEffect starComponent = starEffect.GetComponent<StarDustCountEffect>();
        starComponent.Initialize( score, pos, color );
    }

    public void LogMove(Move m)
    {
        mMoveCount++;

        if (!Game.Instance.DeepPlayData)
        {
            return;
        }
        PlaySessionData.Moves.Add(new MoveData(m));
    }

    /// <summary>
    /// Copies the move count, game time, total score, moves remaining, unfilled letters and win
    /// state into the play data; does nothing unless deep play data is on.
    /// </summary>
    public void LogFinalResults()
    {
        if (!Game.Instance.DeepPlayData)
        {
            return;
        }
        PlaySessionData.Results = new PlayResultsData();
        PlaySessionData.Results.MoveCount = mMoveCount;
        PlaySessionData.Results.Time = Game.Instance.GameTime;
        PlaySessionData.Results.Score = mTotalScore;
        PlaySessionData.Results.MovesRemaining = Game.Instance.CurrentLevel.Goals.MovesRemaining;
        PlaySessionData.Results.UnfilledLetters = Game.Instance.CurrentLevel.Quote.MissingLetterCount;
        PlaySessionData.Results.Win = Game.Instance.CurrentLevel.Goals.AllWinConditionsMet();
    }

    /// <summary>
    /// Every scoring path ends here, so the total, the history and the star check stay in step.
    /// </summary>
    void ApplyScore(Score s)
    {
        mTotalScore += s.Value;
        mScores.Add(s);

        //Update stars
        Game.Instance.CurrentLevel.Goals.ProcessStarAchievments();
    }

    public void PrintScoreHistory()
    {
        StringBuilder sb = new StringBuilder("----------SCORE HISTORY--------------\n");
        for (int i = 0; i < mScores.Count; i++ )
        {
            sb.Append(mScores[i]);
            sb.Append("\n");
        }
        sb.Append("\n---------------------------------\n");
        sb.Append("    TOTAL SCORE: " + mTotalScore);
        Logger.Log(sb.ToString(), 1);
    }

    /// <summary>
    /// Run counts of 0 and 1 give 1, counts 2 to 5 map to themselves, and anything larger is capped
    /// at mMaxMultiplier, so a run count of 7 gives 5.
    /// </summary>
    int GetMultiplier()
    {
        //Calculate multiplier
        int count = Game.Instance.CurrentLevel.Board.MatchRunCount;

        //First match doesn't get a multiplier
        if (count <= 1)
            return 1;

        if (mMatchMultiplier.ContainsKey(count))
            return mMatchMultiplier[count];

        return mMaxMultiplier;
    }

    /// <summary>
    /// Uses the first award's cell when the match has awards; otherwise it averages the positions
    /// of all the match's cells.
    /// </summary>
    Vector3 GetMatchCenter(MatchGroup m)
    {
        if (m.Awards.Count > 0)
        {
            Vector3 center = Globals.Grid.GetPositionOf(m.Awards[0].Index);
            return center;
        }

        //No awards, average tile positions
        Vector3 output = Vector3.zero;
        for (int i = 0; i < m.Indices.Count; i++)
        {
            output += Globals.Grid.GetPositionOf(m.Indices[i]);
        }
        output /= m.Indices.Count;
        return output;
    }

    //Load score data from tuning file
    public void LoadScoreData()
    {
        mScorePerTile = Game.Instance.Tuning.Scoring.ScorePerTile;
        mScorePerBoostedTile = Game.Instance.Tuning.Scoring.ScorePerBoostedTile;
        mScorePerLetter = Game.Instance.Tuning.Scoring.ScorePerLetter;
        mScorePerStarFallTile = Game.Instance.Tuning.Scoring.ScorePerStarFallTile;
        mScorePerSolveLetter = Game.Instance.Tuning.Scoring.ScorePerSolveLetter;
        //Objective CollectedScores
        ObjectiveType[] objs = Utils.GetEnumArray<ObjectiveType>();
        for (int i = 0; i < objs.Length; i++)
        {
            int objScore = 0;
            // Tuning keys are "ScorePer" plus the enum name, and only objectives that have such a
            // key get an entry.
            if (Game.Instance.Tuning.Scoring.GetIntValue("ScorePer" + objs[i].ToString(), out objScore))
            {
                mObjectiveScores.Add(objs[i], objScore);
            }
        }

        //Obstacle CollectedScores
        BoardTileType[] tiles = Utils.GetEnumArray<BoardTileType>();
        for (int i = 0; i < tiles.Length; i++)
        {
            int tileScore = 0;
            if (Game.Instance.Tuning.Scoring.GetIntValue("ScorePer" + tiles[i].ToString() + "Obstacle", out tileScore))
            {
                mObstacleScores.Add(tiles[i], tileScore);
            }
        }

        mMatchMultiplier.Add(2, 2);
        mMatchMultiplier.Add(3, 3);
        mMatchMultiplier.Add(4, 4);
        mMatchMultiplier.Add(5, 5);
        mMaxMultiplier = 5;
    }

}

/// <summary>
/// One history entry: the points awarded, the tile count passed by the caller and the game time at
/// creation.
/// </summary>
public class Score
{
    int mValue;
    int mCount;
    float mTime;

    public Score(int val, int tileCount)
    {
        mValue = val;
        mCount = tileCount;
        mTime = Game.Instance.GameTime;
    }

    public int Value
    {
        get
        {
            return mValue;
        }
    }
}
