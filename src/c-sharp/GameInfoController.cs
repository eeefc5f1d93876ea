/*
 * Runs the top info panel during a level: an animated score bar with star markers, the displayed
 * score, a guess meter, and the moves or seconds display. Initialize positions the star markers
 * from the level's star goals, hides the stars and filled markers, and subscribes to game signals
 * that Terminate unsubscribes. Each frame, Update eases the bar toward the score as a fraction of
 * the three-star goal and counts the score text toward the real score. Crossing a star threshold
 * plays that star's animation once, until ClearStars runs on level start. Enter and Exit slide the
 * panel, and Entered hands the guess tile's final position to the level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameInfoController : DialogController
{
	
	private const float kGuessColorTweenSpeed = 0.5f;
	private const float kFillDelay = 0.0f;
	
	public List<RectTransform> Stars;

	public GameObject TopPanel;	
	public GameObject BotPanel;
	
    public Image GuessFill;
    public Image GuessBkgFill;
    
	public Image GuessTile;
	
	public GameObject GuessComplete;
	
	private UnityEngine.UI.Image EmptyImage;
	
	private bool mActive = false;
	private float mGuessActiveTime = 0.0f;
	private float mGuessColorTweenValue = 0.0f;
	
	public GameObject EditorButton;
	private bool mEditorActive = false;
	
	private float mAttractGap = 2.0f;
	
    private bool mStar1Reached = false;
    private bool mStar2Reached = false;
    private bool mStar3Reached = false;
    private bool mCanGuess = false;
	
	private float mFillCurrent = 0.0f;
	private float mScorePercent = 0.0f;
	private float mFillTicker = 0.0f;
	private float mScoreFillTicker = 0.0f;
	private float mScoreTextTicker = 0.0f;
	private int mCurrentDisplayedScore = 0;
	
	private bool mFillInProgress = false;
	private bool mScoreFillInProgress = false;
	private bool mScoreTextUpdateInProgress = false;
	
	private Vector3 mFillBackgroundLeftSide;
	private Vector3 mFillBackgroundRightSide;

    private Dictionary<PowerUpType, GameObject> PowerButtons = new Dictionary<PowerUpType, GameObject>();
	
	private float mLastAttract;
	
	private bool mTileHit = false;
	private bool mStartLevelOnEntered = false;
	/// <summary>
	/// Captured in Initialize; HitTileUI grows the tile toward mMaxTileScale, 1.5 times this, and
	/// returns it here.
	/// </summary>
	private Vector3 mInitialTileScale;
	private Vector3 mMaxTileScale;
	private TweenSequence mTileSwell;
	private bool mPartiallyHidden = false;
	
    public List<RectTransform> UnfilledMarkers;
    public List<RectTransform> FilledMarkers;
    public Image ScoreFill;
    public Text ScoreDisplay;
    public Vector3 AttractorTarget
    {
        get
        {
            return GuessTile.transform.position;
        }
    }

    /// <summary>
    /// Writes the same 0 to 1 fraction to the guess fill and its background fill so the two stay in
    /// step.
    /// </summary>
    public float FillCurrent
    {
        get
        {
            return mFillCurrent;
        }

        set
        {
            mFillCurrent = value;
            GuessFill.fillAmount = mFillCurrent;
            GuessBkgFill.fillAmount = mFillCurrent;
        }
    }

    public float CurrentScorePercent
    {
        get
        {
            return mScorePercent;
        }
        // Besides filling the bar, this plays each star's animation the first time the fraction
        // passes its threshold, and the flags block repeats until ClearStars. With goals 1000,
        // 2000 and 4000 the thresholds are 0.25 and 0.5, so a jump from 0.2 to 0.6 plays stars 1
        // and 2 in one call. Star 3 needs a full bar.
        set
        {
            mScorePercent = value;
			
			ScoreFill.fillAmount = mScorePercent;
			
			float maxScore = Game.Instance.CurrentLevel.Goals.GetStarGoal(3);
			if(!mStar1Reached && mScorePercent > (Globals.Level.Goals.GetStarGoal(1) / maxScore) )
			{
				mStar1Reached = true;
				AnimateStarReached(1);
			}
			
			if(!mStar2Reached && mScorePercent > (Globals.Level.Goals.GetStarGoal(2) / maxScore) )
			{
				mStar2Reached = true;
				AnimateStarReached(2);
			}
			
			if(!mStar3Reached && mScorePercent >= 1.0f )
			{
				mStar3Reached = true;
				AnimateStarReached(3);
			}
        }
    }

    /// <summary>
    /// Score as a fraction of the three-star goal, capped at 1: a score of 5000 against 4000 gives
    /// 1, not 1.25. Returns zero when no level is loaded.
    /// </summary>
    public float PercentScoreTarget
    {
        get
        {
            if (Game.Instance.CurrentLevel == null)
            {
                return 0.0f;
            }

            float percent = (float)Game.Instance.CurrentLevel.CurrentScore / (float)Game.Instance.CurrentLevel.Goals.GetStarGoal(3);

            if (percent > 1)
            {
                return 1;
            }

            return percent;
        }
    }

    public int CurrentDisplayedScore
    {
        get { return mCurrentDisplayedScore; }
        // Setting the value also rewrites ScoreDisplay with group separators ({0:n0}), so 12345
        // shows as 12,345 under an English culture.
        set
        {
            mCurrentDisplayedScore = value;
            ScoreDisplay.text = string.Format("{0:n0}", mCurrentDisplayedScore);
            
        }
    }

    public bool GameOn
    {
        get
        {
            return Game.Instance.CurrentLevel != null;
        }
    }

    public Color FontColor
    {
        get
        {
            return Utils.PSDColor(255, 255, 255, 255);
        }
    }

    public Color EmptyColor
    {
        get
        {
            return Utils.PSDColor(105, 100, 80, 255);
        }
    }

    public string MovesRemaining
    {
        get
        {
            if (!GameOn)
            {
                return "0";
            }

            return Game.Instance.CurrentLevel.Goals.MovesRemaining.ToString();
        }
    }

    public string GameScore
    {
        get
        {
            if (!GameOn)
            {
                return "0";
            }

            return string.Format("{0:n0}",CurrentDisplayedScore.ToString());
        }
    }

    public bool OneStar
    {
        get
        {
            if (GameOn)
            {
                return Game.Instance.CurrentLevel.Goals.Star1Reached;
            }

            return false;
        }
    }

    public bool TwoStar
    {
        get
        {
            if (GameOn)
            {
                return Game.Instance.CurrentLevel.Goals.Star2Reached;
            }

            return false;
        }
    }

    public bool ThreeStar
    {
        get
        {
            if (GameOn)
            {
                return Game.Instance.CurrentLevel.Goals.Star3Reached;
            }

            return false;
        }
    }

    public bool CanGuess
    {
        get
        {
            if (GameOn)
            {
                return mCanGuess;
            }

            return false;
        }
    }

    public string LevelName
    {
        get
        {
            if (!GameOn)
            {
                return "Unknown";
            }
            return Game.Instance.CurrentLevel.Data.Name;
        }
    }

    /// <summary>
    /// Because ShowEditor returns false, this property and the next two return string.Empty; they
    /// read the level only when ShowEditor is true.
    /// </summary>
    public string LevelID
    {
        get
        {
            if (!ShowEditor)
            {
                return string.Empty;
            }
            return "ID:" + Game.Instance.CurrentLevel.Data.ID.ToString();
        }
    }

    public string LevelVersion
    {
        get
        {
            if (!ShowEditor)
            {
                return string.Empty;
            }
            return "v" + Game.Instance.CurrentLevel.Data.Version.ToString();
        }
    }

    public string LevelState
    {
        get
        {
            if (!ShowEditor)
            {
                return string.Empty;
            }
            return Game.Instance.CurrentLevel.States.CurrentState.ToString();
        }
    }

    
    /// <summary>
    /// Set in Initialize to true for speed levels; Update polls the timer only while it is set.
    /// </summary>
    public bool ShowTime
    {
        get;
        set;
    }

    /// <summary>
    /// Moves are shown in every mode except speed; this reads CurrentLevel, so a level must be
    /// loaded.
    /// </summary>
    public bool ShowMoves
    {
        get
        {
            return Game.Instance.CurrentLevel.Data.Mode != LevelModeType.Speed;
            
        }
    }

    public GameObject MovesContainer;  
    private int mSecondsLeft ;
    private float mTimerThreshold;
    public string SecondsLeft
    {
        get
        {
            return mSecondsLeft.ToString(); 
        }
    }

    public bool ShowEditor
    {
        get
        {
            return false;
        }
    }

	/// <summary>
	/// Does no work while the panel is exiting. The seconds display is pulled from the level's
	/// goals and refreshed through its UI binding once mTimerThreshold has accumulated more than
	/// 0.1 s.
	/// </summary>
	private void Update()
	{
		if( IsExiting ) {
			return;
		}
		
        if (ShowTime)
        {
            mTimerThreshold += Time.deltaTime;
            
            if (mTimerThreshold > 0.1f)
            {
                mSecondsLeft = Game.Instance.CurrentLevel.Goals.SecondsLeft;
                
                UIBindings.Instance.Refresh("SecondsLeft");
            }
           
        }
        // The bar moves only after a mismatch has lasted 0.05 s. The ticker restarts only when a
        // new run begins, so after that delay FillScore runs every frame until the bar matches.
        if (PercentScoreTarget != CurrentScorePercent)
		{
            if (!mScoreFillInProgress)
            {
                mScoreFillTicker = -0.0f;
                mScoreFillInProgress = true;
            }
            mScoreFillTicker += Time.deltaTime;
            if (mScoreFillTicker > 0.05f)
            {
                FillScore();
            }
		}
		else
		{
            mScoreFillInProgress = false;
		}

        // The score text counts toward the level's score in steps, each taken once
        // mScoreTextTicker passes 0.02 s.
        if (CurrentDisplayedScore != Globals.Level.CurrentScore)
        {
            if (!mScoreTextUpdateInProgress)
            {
                mScoreFillTicker = -0.0f;                    
                mScoreTextUpdateInProgress = true;
            }
            mScoreTextTicker += Time.deltaTime;
            if (mScoreTextTicker > 0.02f)
            {
                UpdateScoreText();
            }
        }
        else
        {
            mScoreTextUpdateInProgress = false;
        }			
    }
    /// <summary>
    /// Handler for StartLevel; it resets the star flags so CurrentScorePercent can animate the
    /// stars again.
    /// </summary>
    public void ClearStars(long toSatisfy)
    {
        mStar1Reached = false;
        mStar2Reached = false;
        mStar3Reached = false;
    }

    /// <summary>
    /// Swells the guess tile toward its maximum scale and back. Progress is measured from scale
    /// magnitudes, 0 at the initial scale and 1 at the maximum, and the grow phase is shortened to
    /// match: a hit halfway through a swell grows for 0.04 s instead of 0.08 s, then shrinks over
    /// 0.1 s. Any running swell is killed first so two sequences never compete for the scale.
    /// </summary>
    public void HitTileUI()
    {
        if (GuessTile.gameObject == null)
        {
            return;
        }

        GameObject tile = GuessTile.gameObject;
        float swellProgress = (tile.transform.localScale.magnitude - mInitialTileScale.magnitude) / (mMaxTileScale.magnitude - mInitialTileScale.magnitude);
        mTileHit = true;
        if (mTileSwell != null)
        {
            mTileSwell.ForceKill();
        }
        mTileSwell = Tween.CreateComp("test").AddSequence(tile, null, 0.0f);
        mTileSwell.AddClip(Tween.ScaleTo(mMaxTileScale, 0.08f * (1.0f - swellProgress), EaseType.Linear, 0.0f));
        mTileSwell.AddClip(Tween.ScaleTo(mInitialTileScale, 0.1f, EaseType.Linear, 0.0f));
        mTileSwell.Play();
    }
    
    /// <summary>
    /// Closes 20% of the gap per call while the gap exceeds 0.015, then snaps to the target; moving
    /// from 0.3 toward 0.5, the first step reaches 0.34. A target below the current value gives a
    /// negative gap, so the bar snaps down at once.
    /// </summary>
    private void FillScore()
    {
        float diff = PercentScoreTarget - CurrentScorePercent;
        if (diff > 0.015)
        {
            CurrentScorePercent += (diff * 0.2f);
        }
        else
        {
            CurrentScorePercent = PercentScoreTarget;
        }
    }

    /// <summary>
    /// Adds a fifth of the gap, by integer division, while the gap exceeds 20, then snaps. At 1000
    /// points behind it adds 200, then 160, and so on. A negative gap snaps directly.
    /// </summary>
    private void UpdateScoreText()
    {
        int diff = Globals.Level.CurrentScore - CurrentDisplayedScore;
        if (diff > 20)
        {
            CurrentDisplayedScore +=(diff / 5);
        }
        else
        {
            CurrentDisplayedScore = Globals.Level.CurrentScore;
        }
    }

	/// <summary>
	/// Shows the completion marker and fills the guess meter.
	/// </summary>
	public void NoMoreGuesses()
	{
        GuessComplete.SetActive(true);
        FillCurrent = 1.0f;
    }
	
	public void ResetGuessMeter()
	{
		FillCurrent = 0.0f;
	}

    /// <summary>
    /// Listener for LetterGuess; it empties the meter only when it is full, so a partly filled
    /// meter keeps its progress.
    /// </summary>
    public void ResetGuessMeterIfFull(LetterType varForListener)
    {
        if (FillCurrent >= 1.0f)
        {
            ResetGuessMeter();
        }
    }

    /// <summary>
    /// Records the game time on every call, but resets the colour tween value only when going from
    /// inactive to active.
    /// </summary>
    public void PlayActivate()
	{
		mGuessActiveTime = Game.Instance.GameTime;
		
		if(!mActive)
		{
			mActive = true;
			mGuessColorTweenValue = 0.0f;
		}

    }
	
	/// <summary>
	/// Deactivation empties the guess meter, but only if the meter was active.
	/// </summary>
	public void PlayDeActivate()
	{
		mStartLevelOnEntered = true;
		if(mActive)
		{
			mActive = false;
			FillCurrent = 0.0f;
		}       
	}
	
    /// <summary>
    /// Needs a loaded CurrentLevel, since it reads the level mode and star goals. ShowTime is set
    /// from the mode before base.Initialize runs. The top panel is pushed 150 scaled units up so
    /// that Enter can slide it into view.
    /// </summary>
    public override bool Initialize(string name)
    {
        ShowTime = Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed;

        base.Initialize(name);
        Signal.AddListener<int>(SigType.StarReached, HandleStarReached, true);
        Signal.AddListener<LetterType>(SigType.LetterGuess, ResetGuessMeterIfFull, true);

        if (ShowMoves)
        {
            MovesContainer.SetActive(true);
        }
        EditorButton.SetActive(false);
        GuessComplete.SetActive(false);
        
		TopPanel.transform.Translate(new Vector3(0,150.0f,0) * DialogManager.Instance.UIScale);
		mCanGuess = false;
		mFillTicker = 0.0f;
		mStartLevelOnEntered = false;
		mInitialTileScale = GuessTile.transform.localScale;
		mMaxTileScale = mInitialTileScale * 1.5f;
		
		// Anchors the first two star markers along the bar at their goal fraction; a 2000 goal out
		// of 4000 puts the marker at x = 0.5. Star 3's goal is the end of the bar, so it is not
		// placed here.
		for(int i = 0; i < 2; ++i)
		{
			Vector2 markerPos = new Vector2((float)Game.Instance.CurrentLevel.Goals.GetStarGoal(i+1) / (float)Game.Instance.CurrentLevel.Goals.GetStarGoal(3),0.5f);
			FilledMarkers[i].anchorMin = markerPos;
			FilledMarkers[i].anchorMax = markerPos;
			
			UnfilledMarkers[i].anchorMin = markerPos;
			UnfilledMarkers[i].anchorMax = markerPos;
		}
		ResetScoreBar();
        Signal.AddListener<long>(SigType.StartLevel, ClearStars, true);
        Signal.AddListener<int>(SigType.LowMoves, HandleLowMoves, true);
        Signal.AddListener<int>(SigType.LowTime, HandleLowTime, true);

        return true;
    }

	/// <summary>
	/// Hides every star and its filled marker at zero scale, which the star animation later scales
	/// back up. FilledMarkers needs at least as many entries as Stars.
	/// </summary>
	public void ResetScoreBar()
	{
		for( int i = 0; i < Stars.Count; ++i)
    	{
			Stars[i].localScale = Vector3.zero;
			FilledMarkers[i].localScale = Vector3.zero;
		}		
	}

    /// <summary>
    /// Removes the five listeners added in Initialize.
    /// </summary>
    public override void Terminate()
    {
        base.Terminate();
        Signal.RemoveListener<int>(SigType.StarReached, HandleStarReached);
        Signal.RemoveListener<LetterType>(SigType.LetterGuess, ResetGuessMeterIfFull);
        Signal.RemoveListener<long>(SigType.StartLevel, ClearStars);
        Signal.RemoveListener<int>(SigType.LowMoves, HandleLowMoves);
        Signal.RemoveListener<int>(SigType.LowTime, HandleLowTime);
    }

    /// <summary>
    /// A full slide is 150 units. If an exit is still running, the top panel's current y is the
    /// distance left to return, such as 60 instead of 150. Entered runs when the slide finishes.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
		
		float movePanelDistance = 150.0f;
		if(IsExiting)
		{
			movePanelDistance = TopPanel.GetComponent<RectTransform>().anchoredPosition.y;
			IsExiting = false;
		}
		
		SlideDown(TopPanel, movePanelDistance, 0.5f, Entered, 0.5f, EaseType.EaseOutQuint);
    }
	
	/// <summary>
	/// The guess tile's world position is stored on the level only now, after the slide ends, so
	/// the target is its final on-screen spot and not a point mid-slide.
	/// </summary>
	public override void Entered()
	{
		if(mStartLevelOnEntered)
		{
			mStartLevelOnEntered = false;
		}
		
		Game.Instance.CurrentLevel.GuessTarget = GuessTile.gameObject.transform.position;
		base.Entered();
	}

    /// <summary>
    /// If entry is still running, the panel has travelled only 150 minus its y and slides that far
    /// back up; at y = 40 that is 110.
    /// </summary>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        
		float movePanelDistance = 150.0f;
		if(IsEntering)
		{
			movePanelDistance = 150.0f - TopPanel.GetComponent<RectTransform>().anchoredPosition.y;
			IsEntering = false;
		}
		
		SlideUp(TopPanel, movePanelDistance, 0.35f, Exited, 0.0f, EaseType.EaseInQuart);       
    }

    public override void Exited()
    {
        base.Exited();
    }

    public void HandleStarReached(int star)
    {

    }

    /// <summary>
    /// Reveals the editor button that Initialize hides.
    /// </summary>
    public void HandleFiveFingerTouch()
    {
        EditorButton.SetActive(true);
    }
    /// <summary>
    /// Scales the filled marker up over 0.5 s and, 0.2 s later, the star over 0.4 s, both with an
    /// overshooting ease. A value other than 1, 2 or 3 adds no sequence.
    /// </summary>
    public void AnimateStarReached(int star)
    {
		TweenComp starAnim = Tween.CreateComp("StarComp");
        switch (star)
        {
            case 1:
				starAnim.AddSequence(gameObject, null, 0.0f).AddClip(Tween.OnUpdate(Marker1Scale, 0.5f, EaseType.EaseOutBack, 0.0f));
				starAnim.AddSequence(gameObject, null, 0.2f).AddClip(Tween.OnUpdate(Star1Scale, 0.4f, EaseType.EaseOutBack, 0.0f));
				break;
            case 2:
				starAnim.AddSequence(gameObject, null, 0.0f).AddClip(Tween.OnUpdate(Marker2Scale, 0.5f, EaseType.EaseOutBack, 0.0f));
				starAnim.AddSequence(gameObject, null, 0.2f).AddClip(Tween.OnUpdate(Star2Scale, 0.4f, EaseType.EaseOutBack, 0.0f));
				break;
            case 3:
				starAnim.AddSequence(gameObject, null, 0.0f).AddClip(Tween.OnUpdate(Marker3Scale, 0.5f, EaseType.EaseOutBack, 0.0f));
				starAnim.AddSequence(gameObject, null, 0.2f).AddClip(Tween.OnUpdate(Star3Scale, 0.4f, EaseType.EaseOutBack, 0.0f));
				break;
        }
		starAnim.Play();
    }
	/// <summary>
	/// These tween callbacks apply the eased value as a uniform scale; star 3's callbacks need
	/// three entries in both Stars and FilledMarkers.
	/// </summary>
	public void Star1Scale(float f)
	{
		Stars[0].localScale = Vector3.one * f;	
	}
	
	public void Star2Scale(float f)
	{
		Stars[1].localScale = Vector3.one * f;	
	}
	
	public void Star3Scale(float f)
	{
		Stars[2].localScale = Vector3.one * f;	
	}
	
	public void Marker1Scale(float f)
	{
		FilledMarkers[0].localScale = Vector3.one * f;	
	}
	
	public void Marker2Scale(float f)
	{
		FilledMarkers[1].localScale = Vector3.one * f;	
	}
	
	public void Marker3Scale(float f)
	{
		FilledMarkers[2].localScale = Vector3.one * f;	
	}
	
    public void HandleGuessButton()
	{
    }

    /// <summary>
    /// Toggles the tile editor dialog, with mEditorActive recording whether this method last showed
    /// it.
    /// </summary>
    public void InGameTileEditor()
    {
        Logger.Log("In Game Tile Editor");
        if (mEditorActive)
        {
            DialogManager.Instance.Remove("InGameTileEditorDialog");
        }
        else
        {
            DialogManager.Instance.Show("InGameTileEditorDialog");
        }

        mEditorActive = !mEditorActive;
    }

    /// <summary>
    /// Shows PauseDialog without the guards and HUD hiding that the HUD's pause button applies.
    /// </summary>
    public void HandleExit()
    {
        DialogManager.Instance.Show("PauseDialog");
      
    }

    /// <summary>
    /// Shows the indicator for 2 s. The second null check covers an indicator destroyed before the
    /// wait ends, since Unity compares destroyed objects equal to null.
    /// </summary>
    public void HandleLowMoves(int movesRemaining)
    {
        if (LowMovesIndicator != null)
        {
            LowMovesIndicator.SetActive(true);
            float time = 2;
            Wait.For(time, delegate()
            {
                if (LowMovesIndicator != null)
                {
                    LowMovesIndicator.SetActive(false);
                }
            });
        }
    }

    /// <summary>
    /// Low time reuses the low-moves indicator, but hides it after 0.9 s.
    /// </summary>
    public void HandleLowTime(int timeRemaining)
    {
        if (LowMovesIndicator != null)
        {
            LowMovesIndicator.SetActive(true);
            float time = 0.9f;
            Wait.For(time, delegate()
            {
                if (LowMovesIndicator != null)
                {
                    LowMovesIndicator.SetActive(false);
                }
            });
        }
    }
    /// <summary>
    /// Optional; both low-warning handlers do nothing when it is not assigned.
    /// </summary>
    public GameObject LowMovesIndicator; 
}
