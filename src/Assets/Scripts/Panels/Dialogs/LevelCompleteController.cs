/*
 * Drives the end-of-level dialog. Initialize parks the banner, buttons, lines and stars off screen
 * or at zero. Enter then runs a chain of tweens that slides in the banner, pops in each earned
 * star, and slides in the buttons with either the Facebook panel or a leaderboard module. A
 * string-keyed state machine records how far that chain has got, so completion callbacks and
 * SkipEnterAnimation can tell whether to continue, jump ahead or stop. The button handlers set
 * exit flags and remove the dialog, and Exit and Exited then slide the content away, fade the
 * overlay and, for a replay, open the pre-game dialog. Initialize must run before Enter, because
 * the chain uses the rect transforms it caches and the state machine it creates.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


/// <summary>
/// Dialog controller for the level results. The Play* methods take a tween value val, running from
/// 0 to 1 after easing, and map it onto a position, scale, size or alpha.
/// </summary>
public class LevelCompleteController : DialogController
{

    // Inspector references

    // Darkened overlay during advance animation. Pre-enabled to prevent menu flash after advancing.
    public GameObject AdvanceOverlay;
    // Full-screen overlay for use throughout the dialog process.
    public Image Darken;
    // Main body of dialog. 
    public GameObject Content;
    // The result banner.
    public GameObject StarBanner;
    // Populated with QuoteCardDialog when available.
    public GameObject QuoteContainer;
    // UI image for the first star.
    public RectTransform Star1;
    // UI image for the second star.
    public RectTransform Star2;
    // UI image for the third star.
    public RectTransform Star3;
    // Title object.  
    public GameObject Title;
    // Level number.
    public Text Level;
    // Complete title.
    public Text Complete;
    // Final level score.
    public Text Score;
    // Top line of bracketing used for buttons.
    public Image TopLine;
    // Bottom line of bracketing used for buttons.
    public Image BottomLine;
    // Populated by LevelCompleteButtons.
    public RectTransform ButtonsContainer;
    /// <summary>
    /// Holds the Facebook login panel. It is shown only when the player is logged in to the server
    /// but not to Facebook, and slides in from y -600 to -400.
    /// </summary>
    public RectTransform FaceBookContainer;
    // LeaderboardsController container
    public GameObject LeaderboardContainer;


    // Runtime vars
    // Rect transform for animating StarBanner
    private RectTransform StarsRect;
    // Rect transform for animating Title
    private RectTransform TitleRect;
    // Rect transform for animating TopLine
    private RectTransform TopLineRect;
    // Rect transform for animating BottomLine
    private RectTransform BotLineRect;
    // LevelID of the level we're playing
    private long mLevelID;
    // Level score
    private int mScore;
    // Star1 achieved
    private bool S1 = false;
    // Star2 achieved
    private bool S2 = false;
    // Star3 achieved
    private bool S3 = false;
    // Main quote card controller rendered into container
    private QuoteCardController mQuoteCard;
    // Rect transform for scaling QuoteCard 
    private RectTransform mQuoteRect;
    // Saved quote card to animate back in
    private QuotePictureController mQuotePic;
    // Rect transform for scaling saved quote card
    private RectTransform mQuotePicRect;
    // Track whether code should follow exit request with a replay
    private bool mRestartOnExit = false;
    // Track whether code should follow exit request with an advance 
    private bool mAdvanceOnExit = false;
    // Banner animated in, used to trigger star sequence start.
    private bool mBannerLoaded = false;
	// State machine for master controller logic.
    private StateMachine mState;
    // Cur animation to properly handle skip/cleanup
    private TweenComp CurrentAnimation;
    
    /// <summary>
    /// Optional callback; when set, Exit invokes it 0.2 seconds after the exit begins.
    /// </summary>
    public System.Action SequencerAdvance { get; set; }

    /// <summary>
    /// Fold images that SetColors tints with the theme's rear banner colour each time the banner
    /// starts.
    /// </summary>
    public List<Image> BannerFolds;
    public Image ScoreBox;
    public Image CenterBanner;
    public Image RightTassle;
    public Image LeftTassle;

    /// <summary>
    /// Theme of the current level, read in StartBanner and passed to the ColorUtils calls in
    /// SetColors.
    /// </summary>
    private LifeFocusType mTheme;

    /// <summary>
    /// True when the leaderboard replaces the Facebook panel: either the player is not logged in to
    /// the server, or is already logged in to Facebook.
    /// </summary>
    private bool mShowLeaderboard;

    // Initial setup, running a single time.
    public override bool Initialize(string name)
    {
        // super call
        base.Initialize(name);
        
        // cache rect transforms for animation
        StarsRect = StarBanner.GetComponent<RectTransform>();
        TitleRect = Title.GetComponent<RectTransform>();
        TopLineRect = TopLine.gameObject.GetComponent<RectTransform>();
        BotLineRect = BottomLine.gameObject.GetComponent<RectTransform>();
        // Zero width keeps the top line invisible until PlayTopLineGrow widens it to 600 by 2.
        TopLineRect.sizeDelta = new Vector2(0f, 0f);
        
        // position offscreen for drop-in animation
        StarsRect.anchoredPosition = new Vector2(0f, -600f);
        // -600 is the start value of every slide-in lerp below, so these positions match each
        // tween at val 0 and nothing jumps on the first frame.
        ButtonsContainer.anchoredPosition = new Vector2(0f, -600f);
        FaceBookContainer.anchoredPosition = new Vector2(0f, -600f);
        BotLineRect.anchoredPosition = new Vector2(0f, -600f);
        TitleRect.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Level.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Complete.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // Fully transparent overlay; PlayDarken later raises its alpha to 0.5.
        Darken.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        // Stars stay at zero scale unless AnimateStar grows them, so unearned stars never appear.
        Star1.localScale = Vector3.zero;
        Star3.localScale = Vector3.zero;
        Star2.localScale = Vector3.zero;
        
        // flip autoplay flag off for dialog
        mRestartOnExit = false;
        mAdvanceOnExit = false;
        // Cleared here so that only the banner sequence's completion callback can set it during
        // this showing.
        mBannerLoaded = false;

        // register states for dialog
        LoadStates();
        
        // display darkened overlay until enter animation has progress far enough
        AdvanceOverlay.SetActive(true);

        // Shows the leaderboard unless the player is logged in to the server without Facebook;
        // that single case shows the Facebook panel instead.
        if (!ServerManager.Instance.IsLoggedIn || FacebookManager.Instance.IsLoggedIn)
        {
            mShowLeaderboard = true;
            FaceBookContainer.gameObject.SetActive(false);
        }
        else
        {
            mShowLeaderboard = false;
            FaceBookContainer.gameObject.SetActive(true);
        }
        // done
        return true;
    }

    // Register states for dialog.
    private void LoadStates()
    {
        // create state machine
        mState = new StateMachine("LevelCompleteStates");
        // register states
        mState.CreateState("Start");
        // StartStarsSequence, SkipEnterAnimation and tween callbacks compare these names as
        // strings, so renaming a state means updating every comparison.
        mState.CreateState("Banner");
        mState.CreateState("Stars");
        mState.CreateState("Quote");
        mState.CreateState("Buttons");
        State complete = mState.CreateState("Complete");
        // On entering Complete, the level-complete music ends and the map music starts 2.5 seconds
        // later with a 0.5 second fade.
        complete.OnEnter = () => {
            MusicManager.Instance.LevelCompleteEnd();
            float musicDelay = 2.5f;
            float fadeTime = 0.5f;
            Wait.For(musicDelay, () => {
                MusicManager.Instance.StartMapMusic(fadeTime);
            });
        };
        // Advancing is entered only through SkipEnterAnimation; it keeps the stars' completion
        // callback from starting the normal buttons entry.
        mState.CreateState("Advancing");

        // begin state evaluation
        mState.Begin("Start");
    }

    // Called from transition controller on enter to trigger enter animations.
    public override void Enter()
    {
        base.Enter();
        // The listener registered here is removed in Exit; the back button acts as
        // AdvanceToNextLevel.
        Signal.AddListener(SigType.BackButton, HandleBackButton, true);
        StartBanner();
    }
    // Enter animation. Slides in banner, darkens background, and loads level score.
    public void StartBanner()
    {
        // Banner must be current before the banner tween ends, because StartStarsSequence returns
        // early from any other state.
        mState.ForceSetState("Banner");

        mLevelID = Globals.Level.Data.ID;
        mTheme = Game.Instance.Progress.GetThemeOfLevel(mLevelID);
        SetColors();

        mScore = Globals.Level.CurrentScore;
        S1 = Globals.Level.Goals.Star1Reached;
        S2 = Globals.Level.Goals.Star2Reached;
        S3 = Globals.Level.Goals.Star3Reached;
        // The n0 format adds group separators and no decimals, e.g. 12345 shows as 12,345 under a
        // culture that groups with commas.
        Score.text = string.Format("{0:n0}", mScore);
        Level.text = "LEVEL " + Game.Instance.GetUltimateLevelOrder(mLevelID);

        // Three sequences play together on one comp. The 1 s banner slide starts the stars when it
        // ends, the top-line growth calls Entered when it ends, and the darken has no callback;
        // the last two pass 0.6 as the fourth OnUpdate argument.
        CurrentAnimation = Tween.CreateComp("LevelCompleteEnter1");
        TweenSequence bannerSequence = CurrentAnimation.AddSequence(StarBanner, () => {
            mBannerLoaded = true;
            StartStarsSequence();
        });
        bannerSequence.AddClip(Tween.OnUpdate(PlayBannerSlideIn, 1f, EaseType.EaseOutCubic));
        
        TweenSequence lineSeq = CurrentAnimation.AddSequence(StarBanner, Entered);
        lineSeq.AddClip(Tween.OnUpdate(PlayTopLineGrow, 1.25f, EaseType.EaseOutQuad, 0.6f));

        TweenSequence darkenSeq = CurrentAnimation.AddSequence(StarBanner, null);
        darkenSeq.AddClip(Tween.OnUpdate(PlayDarken, 1.25f, EaseType.EaseOutQuad, 0.6f));
        
        CurrentAnimation.Play();
        // Covers the case where the banner sequence has already finished when Play returns; if
        // both paths fire, the state check in StartStarsSequence lets only the first through.
        PreStartStars();
    }

    // Starts the star sequence right away if the banner has already finished.
    public void PreStartStars()
    {
        // if banner loaded, start stars
        if (mBannerLoaded)
        {
            // start Star sequence
            StartStarsSequence();
        }
    }

    // Stars are earned during the level complete animation.
    public void StartStarsSequence()
    {
        // Any state other than Banner means the stars already started or the dialog was skipped
        // ahead, so a repeated call does nothing.
        if (mState.CurrentState != "Banner")
        {
            return;
        }
        // With no stars earned, the dialog goes straight to the buttons and never enters the Stars
        // state.
        if (!S1 && !S2 && !S3)
        {
            StartButtonsEnter();
            return;
        }
        mState.ForceSetState("Stars");
        CurrentAnimation = Tween.CreateComp("PlayStars");
        // Only earned stars animate, with delays of 0, 0.5 and 1 s. With all three earned, the
        // last one ends about 1.7 s in: a 1 s delay plus 0.7 s of clips.
        if (S1)
        {
            AnimateStar(Star1.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar1", 0f);
        }
        if (S2)        
        {
            AnimateStar(Star2.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar2", 0.5f);
        }
        if (S3)
        {
            AnimateStar(Star3.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar3", 1f);
        }
        
        // If SkipEnterAnimation has moved the state to Advancing meanwhile, the normal buttons
        // entry is not started, because the quick one already was.
        CurrentAnimation.OnComplete = () => {
            if (mState.CurrentState == "Stars")
            {
                StartButtonsEnter();
            }
        };
        CurrentAnimation.Play();
    }

    /// <summary>
    /// Skip version with shorter delays of 0, 0.2 and 0.4 s. It changes no state and its completion
    /// does nothing, so the buttons must be started separately, as SkipEnterAnimation does.
    /// </summary>
    public void StartStarsSequenceQuick()
    {
        CurrentAnimation = Tween.CreateComp("PlayStarsQuick");
        if (S1)
        {
            AnimateStar(Star1.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar1", 0f);
        }
        if (S2)        
        {
            AnimateStar(Star2.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar2", 0.2f);
        }
        if (S3)
        {
            AnimateStar(Star3.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar3", 0.4f);
        }
        
        CurrentAnimation.OnComplete = () => {
        };
        CurrentAnimation.Play();
    }

    // Transition from stars to QuoteCard.
    public void ShowQuoteCard()
    {
        // Cleared so that Exit finds no comp to stop while the quote card is showing.
        CurrentAnimation = null;
        mState.ForceSetState("Quote");

        // move card to camera render level UI, tell card to animate down & back
        Vector3 posWorld = QuoteContainer.transform.position;
        Vector3 posViewport = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(posWorld);
        Vector3 alertPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(posViewport);
        Vector3 gamePos = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(posViewport);
        Game.Instance.CurrentLevel.Quote.AnimateToQuoteCard(gamePos, 0.5f);

        // The quote moves to the container over 0.5 s; the burst is spawned at 0.45 s, just before
        // it arrives.
        Wait.For(0.45f, () => {
            ResourceManager.Create("QuoteBurstParticles", alertPos);
        });

        // Module created inside QuoteContainer at zero scale; PlayQuoteCardEnter grows it to full
        // size over 0.75 s.
        mQuoteCard = (QuoteCardController)DialogManager.Instance.AddModule("QuoteCardModule", this, QuoteContainer);
        mQuoteCard.SetUp(Game.Instance.CurrentLevel.Data.ID);
        mQuoteRect = mQuoteCard.gameObject.GetComponent<RectTransform>();
        mQuoteRect.localScale = new Vector3(0f, 0f, 0f);

        TweenSequence quoteSeq = Tween.CreateSequence("PlayQuote", mQuoteCard.gameObject, null, 0f);
        quoteSeq.AddClip(Tween.OnUpdate(PlayQuoteCardEnter, 0.75f, EaseType.EaseOutCubic, 0f));
        quoteSeq.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/CompleteCardCollect", 0, false);

    }

    /// <summary>
    /// Faster variant using the quote picture module: a 0.25 s move, the burst at 0.2 s, and a 0.5
    /// s scale-in with 0.25 passed as the fourth argument.
    /// </summary>
    public void StartQuoteCardEnterQuick()
    {
        Vector3 posWorld = QuoteContainer.transform.position;
        Vector3 posViewport = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(posWorld);
        Vector3 alertPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(posViewport);
        Vector3 gamePos = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(posViewport);
        Game.Instance.CurrentLevel.Quote.AnimateToQuoteCard(gamePos, 0.25f);

        Wait.For(0.2f, () => {
            ResourceManager.Create("QuoteBurstParticles", alertPos);
        });

        mQuotePic = (QuotePictureController)DialogManager.Instance.AddModule("QuotePictureModule", this, QuoteContainer);
        mQuotePic.SetData(mLevelID);
        mQuotePicRect = mQuotePic.gameObject.GetComponent<RectTransform>();
        mQuotePicRect.localScale = new Vector3(0f, 0f, 0f);

        TweenSequence quoteSeq = Tween.CreateSequence("PlayQuote Quick", mQuotePic.gameObject, null, 0f);
        quoteSeq.AddClip(Tween.OnUpdate((float val) => { mQuotePicRect.localScale = new Vector3(val, val, val); }, 0.5f, EaseType.EaseOutCubic, 0.25f));
        quoteSeq.Play();
    }
    // Trigger Buttons and FB login slide in. Remove overlay.
    public void StartButtonsEnter()
    {
        // Buttons marks that the final slide-ins have begun, which SkipEnterAnimation treats as
        // nothing left to hurry.
        mState.ForceSetState("Buttons");
        
        TweenComp comp = Tween.CreateComp("Other Buttons Enter");
        // Buttons slide up from -600 to -240 and the bottom line to -370; the bottom line passes
        // 0.2 as the fourth argument.
        TweenSequence buttonSeq = comp.AddSequence(gameObject);
        buttonSeq.AddClip(Tween.OnUpdate(PlayInButtons, 0.5f, EaseType.EaseOutCubic));

        TweenSequence lineSeq = comp.AddSequence(gameObject);
        lineSeq.AddClip(Tween.OnUpdate(PlayInBottomLine, 0.5f, EaseType.EaseOutCubic, 0.2f));

        // Either the Facebook panel slides in, or a zero-length clip carries the sequence whose
        // end calls ShowLeaderboard.
        if (!mShowLeaderboard)
        {
            TweenSequence fbSeq = comp.AddSequence(gameObject);
            fbSeq.AddClip(Tween.OnUpdate(PlayInFacebook, 0.5f, EaseType.EaseOutCubic, 0.4f));
        }
        else
        {
            TweenSequence fbSeq = comp.AddSequence(gameObject, ShowLeaderboard);
            fbSeq.AddClip(Tween.OnUpdate(PlayInFacebook, 0f, EaseType.Linear, 0.4f));
        }        

        // Complete is reached when the whole comp finishes, which also triggers the music change
        // in its OnEnter.
        comp.OnComplete = () => {
            mState.ForceSetState("Complete");
        };
        comp.Play();
        // The overlay is removed as soon as the buttons start, not when they finish.
        AdvanceOverlay.SetActive(false);
    }

    /// <summary>
    /// Used by SkipEnterAnimation: 0.3 s slides with offsets of 0.1 and 0.2. It does not set
    /// Buttons itself, but its completion still moves the state to Complete.
    /// </summary>
    public void StartButtonsEnterQuick()
    {
        TweenComp comp = Tween.CreateComp("Other Buttons Enter");

        TweenSequence buttonSeq = comp.AddSequence(gameObject);
        buttonSeq.AddClip(Tween.OnUpdate(PlayInButtons, 0.3f, EaseType.EaseOutCubic, 0f));
        
        TweenSequence lineSeq = comp.AddSequence(gameObject);
        lineSeq.AddClip(Tween.OnUpdate(PlayInBottomLine, 0.3f, EaseType.EaseOutCubic, 0.1f));
        
        if (!mShowLeaderboard)
        {
            TweenSequence fbSeq = comp.AddSequence(gameObject);
            fbSeq.AddClip(Tween.OnUpdate(PlayInFacebook, 0.3f, EaseType.EaseOutCubic, 0.2f));
        }
        else
        {
            // Here the leaderboard path is a sequence with no clips: only the ShowLeaderboard
            // callback and 0.2 as the third argument.
            TweenSequence fbSeq = comp.AddSequence(gameObject, ShowLeaderboard, 0.2f);
        }
        
        comp.OnComplete = () => {
            mState.ForceSetState("Complete");
        };
        comp.Play();
        AdvanceOverlay.SetActive(false);
    }

    public void ShowLeaderboard()
    {
        // Added into LeaderboardContainer and given the level's ordinal from GetUltimateLevelOrder
        // rather than its ID.
        LeaderboardController leaderboardController = (LeaderboardController)DialogManager.Instance.AddModule("LeaderboardDialog", this, LeaderboardContainer);
        leaderboardController.SetData(Game.Instance.GetUltimateLevelOrder(Globals.Level.Data.ID));
    }

    public void PlayDarken(float val)
    {
        // Dark green tint whose alpha goes from 0 to 0.5, e.g. val 0.6 gives alpha 0.3.
        Darken.color = new Color(0f, 0.2f, 0.1f, val * 0.5f);
    }

    public void PlayUnDarken(float val)
    {
        // Inverse of PlayDarken: val 0 gives alpha 0.5 and val 1 gives 0.
        Darken.color = new Color(0f, 0.2f, 0.1f, (1f - val) * 0.5f);
    }

    public void PlayQuoteCardEnter(float val)
    {
        mQuoteRect.localScale = new Vector3(val, val, val);
    }

    public void PlayInButtons(float val)
    {
        // Lerps y from -600 to -240, e.g. val 0.5 gives -420.
        ButtonsContainer.anchoredPosition = new Vector2(0f, Mathf.Lerp(-600f, -240f, val));
    }

    public void PlayInBottomLine(float val)
    {
        BotLineRect.anchoredPosition = new Vector2(0f, Mathf.Lerp(-600f, -370f, val));
    }

    public void PlayInFacebook(float val)
    {
        FaceBookContainer.anchoredPosition = new Vector2(0f, Mathf.Lerp(-600f, -400f, val));        
    }

    /// <summary>
    /// Drives the banner, title and text together: banner y from -600 to -100, title scale from 0.1
    /// to 1, text alpha from 0 to 1. At val 0.5 that gives y -350 and scale 0.55.
    /// </summary>
    public void PlayBannerSlideIn(float val)
    {
        StarsRect.anchoredPosition = new Vector2(0f, Mathf.Lerp(-600f, -100f, val));
        float scale = Mathf.Lerp(0.1f, 1f, val);
        TitleRect.localScale = new Vector3(scale, scale, scale);
        Level.color = new Color(1f, 1f, 1f, val);
        Complete.color = new Color(1f, 1f, 1f, val);
    }

    /// <summary>
    /// Maps a UI-camera world position into the Alert camera's world through viewport space and
    /// spawns the star burst there.
    /// </summary>
    public void PlayStarParticles(Vector3 UIpos)
    {
        Vector3 posViewport = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(UIpos);
        Vector3 alertPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(posViewport);
        ResourceManager.Create("StarBurstParticles", alertPos);
    }

    public void PlayTopLineGrow(float val)
    {
        // Width grows from 0 to 600 at a fixed height of 2.
        TopLineRect.sizeDelta = new Vector2(val * 600f, 2f);
    }

    /// <summary>
    /// Appends a delayed sequence to comp that pops the star. It scales to 1.5 in 0.25 s, starting
    /// the particles and sound, then to 0.85, 1.1 and 1.0 as a settling bounce: 0.7 s of clips in
    /// all.
    /// </summary>
    private void AnimateStar(GameObject go, TweenComp comp, string starSound, float delay)
    {
        TweenSequence starSeq = comp.AddSequence(go, null, delay);
        starSeq.AddClip(Tween.ScaleTo(Vector3.one * 1.5f, 0.25f, EaseType.EaseOutCubic, 0f).SetOnStart(() => {
            PlayStarParticles(go.transform.position);
            AudioManager.Instance.PlayCue(starSound, 0, null, false);
        }));
        starSeq.AddClip(Tween.ScaleTo(Vector3.one * 0.85f, 0.2f, EaseType.EaseInOutQuad, 0f));
        starSeq.AddClip(Tween.ScaleTo(Vector3.one * 1.1f, 0.15f, EaseType.EaseInOutQuad, 0f));
        starSeq.AddClip(Tween.ScaleTo(Vector3.one * 1.0f, 0.1f, EaseType.EaseInOutSine, 0f));
    }

    /// <summary>
    /// Direct scale setter for star 1; AnimateStar does not use it and scales the star object
    /// through ScaleTo clips.
    /// </summary>
    public void PlayStar1(float val)
    {
        Star1.localScale = new Vector2(val, val);
    }

    public void PlayStar2(float val)
    {
        Star2.localScale = new Vector2(val, val);
    }

    public void PlayStar3(float val)
    {
        Star3.localScale = new Vector2(val, val);
    }

    // Button to restart level.
    public void ReplayLevel()
    {
        // Only sets the flag; Exited reads it after the exit animation and opens the pre-game
        // dialog.
        mRestartOnExit = true;
        DialogManager.Instance.Remove("LevelCompleteDialog");
    }
    // Button to exit dialog.
    public void GoToMap()
    {
        mRestartOnExit = false;
        // The dialog is removed only once the map has loaded in the background, so it stays on
        // screen meanwhile.
        Game.Instance.ContinueLevelComplete(false);
        Game.Instance.LoadMapInBackground(() => {
            DialogManager.Instance.Remove("LevelCompleteDialog");
        });
    }
    // Button to exit dialog and advance to the next level.
    public void AdvanceToNextLevel()
    {
        mRestartOnExit = false;
        // Same as GoToMap except that it passes true to ContinueLevelComplete; the back button
        // also lands here.
        Game.Instance.ContinueLevelComplete(true);
        Game.Instance.LoadMapInBackground(() => {
            DialogManager.Instance.Remove("LevelCompleteDialog");
        });
    }

    public void FBLogin()
    {
        // On success the Facebook panel is hidden; a failed login leaves it as it is.
        FacebookManager.Instance.Login(LoginSuccess, LoginFail);
    }

    // Called on dialog remove to trigger exit animations.
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Fires 0.2 s after the exit begins, independently of the exit animation.
        if (SequencerAdvance != null)
        {
            Wait.For(0.2f, SequencerAdvance);
        }
        // Stops whichever comp is current, e.g. the stars, so that its completion callback cannot
        // start the buttons during exit.
        if (CurrentAnimation != null)
        {
            CurrentAnimation.Stop();
        }

        // Content slides down 600 over 0.6 s while the overlay fades over 0.5 s; Exited is tied to
        // the fade, not to the slide.
        SlideDown(Content, 600f, 0.6f, null, 0f, EaseType.EaseInBack);

        TweenSequence darkenSeq = Tween.CreateSequence("Undarken", base.gameObject, Exited);
        darkenSeq.AddClip(Tween.OnUpdate(PlayUnDarken, 0.5f, EaseType.EaseOutQuad));
        darkenSeq.Play();

        // Pairs with the listener added in Enter.
        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
    }

    // Called when exit animations are done playing and factor up restart logic.
    public override void Exited()
    {
        // super call
        base.Exited();

        // restart level logic
        if (mRestartOnExit)
        {
            // hide away quote card
            QuoteCardController card = (QuoteCardController)DialogManager.Instance.GetDialog("LevelQuoteCardDialog");
            // The card is looked up by dialog name and may be absent, hence the null check.
            if (card != null)
            {
                card.HideQuoteCard();
            }

            // show pre-game dialog for the same level
            PreGameController preGameController = DialogManager.Instance.Show<PreGameController>("PreGameDialog", null);
            // Reopens the pre-game dialog for the same level ID, passing true.
            preGameController.SetData(Game.Instance.CurrentLevel.Data.ID, true);
        }
    }

    // Fade out level and level UI, map as well to reveal new map.
    public void FadeToMap()
    {
        // Hides the level background over 1 s and starts the map's quote reveal; runs after the
        // content slides out in AdvanceToNextLevelInternal.
        Game.Instance.CurrentLevel.HideBackground(1f);
        
        Game.Instance.CurrentMapManager.AnimateQuoteReveal(0f, 2f, 3f, true);
    }

    private void AdvanceToNextLevelInternal()
    {
        mAdvanceOnExit = true;
        // Unlike Exit, this slides the content away and undarkens without removing the dialog.
        // FadeToMap runs after the 0.5 s slide, and Entered runs after the fade.
        SlideDown(Content, 600f, 0.5f, FadeToMap, 0f, EaseType.EaseInBack);

        TweenSequence darkenSeq = Tween.CreateSequence("Undarken", base.gameObject, Entered);
        darkenSeq.AddClip(Tween.OnUpdate(PlayUnDarken, 0.5f, EaseType.EaseOutQuad));
        darkenSeq.Play();

    }

    public void GoToMapInternal()
    {
        mAdvanceOnExit = false;
        // Removing the dialog leads to Exit and, after its fade, Exited.
        DialogManager.Instance.Remove("LevelCompleteDialog");
    }

    public void SkipEnterAnimation()
    {
        // In Complete or Buttons the buttons are already entering, so only the state changes. In
        // Quote or Stars the quick buttons start, and Advancing stops the stars' callback.
        // Otherwise (Start, Banner or Advancing) both the quick buttons and the quick stars play.
        AdvanceOverlay.SetActive(false);
        if (mState.CurrentState == "Complete")
        {
            mState.ForceSetState("Advancing");
        }
        else if (mState.CurrentState == "Buttons")
        {
            mState.ForceSetState("Advancing");
        }
        else
        {
            StartButtonsEnterQuick();

            if (mState.CurrentState == "Quote")
            {
                mState.ForceSetState("Advancing");
            }
            else if (mState.CurrentState == "Stars")
            {
                mState.ForceSetState("Advancing");
            }
            else
            {
                StartStarsSequenceQuick();
            }
        }
    }

    private void SetColors()
    {
        for (int i = 0; i < BannerFolds.Count; i++)
        {
            // Every fold gets the same theme colour; the centre and tassels take gradient
            // materials instead.
            BannerFolds[i].color = ColorUtils.PreGameRearBannerColor(mTheme);
        }
        CenterBanner.material = ColorUtils.ScoreBannerCenterGradient(mTheme);
        LeftTassle.material = ColorUtils.ScoreBannerLeftGradient(mTheme);
        RightTassle.material = ColorUtils.ScoreBannerRightGradient(mTheme);
        ScoreBox.color = ColorUtils.PreGameScoreCardColor(mTheme);
    }

    private void LoginSuccess()
    {
        // Only hides the panel; mShowLeaderboard is unchanged, so no leaderboard is added at this
        // point.
        FaceBookContainer.gameObject.SetActive(false);
    }

    private void LoginFail()
    {
    }

    private void HandleBackButton()
    {
        // The back button behaves the same as the advance button.
        AdvanceToNextLevel();
    }
}
