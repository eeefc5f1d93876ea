/*
 * Places a solve button under the board, builds one lock module per objective, and decides when
 * touches on the button count. SetData creates the lock modules from the objectives. Initialize
 * then scales and positions the button, scales each module's particles, and computes the touch
 * box. Press and release only act once InitialSolveReveal has set ObjectivesMet; a release inside
 * the box opens the solve HUD through SolvePhrase. Objective events from the level are routed by
 * type to the matching module, and HideSolve/UnHideSolve fade every child sprite collected in
 * Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SolveButtonController : MonoBehaviour
{
	
	private bool ObjectivesMet;
    public GameObject LockContainer;
    public SpriteRenderer ButtonSprite;
    public GameObject PersistentEffects;
    public Animator RevealRays;
    public Animator RevealParticles;
    public Animator SheenAnimator;
    public ParticleSystem RevealParts;
    public UVScroller Scroller;
    private bool mRevealStandby;
    private Dictionary<ObjectiveType, SolveButtonLockController> mModules = new Dictionary<ObjectiveType, SolveButtonLockController>();
    private List<ObjectiveType> mLockTypes = new List<ObjectiveType>();
    private Vector3 mBoxMin;
    private Vector3 mBoxMax;
    private Vector3 mOrigScale;
    private SpriteRenderer mButtonImage;
    private float mScale;
    private bool mStartWithButton;
    private bool mPressing;
    private bool mHidden;
    private bool mOverride;
    private SpriteRenderer[] mSpr;
    private SpriteRenderer mDarken;
    private TweenSequence mButtonTransition;

    /// <summary>
    /// Call after SetData: the loop over mModules only scales particles of modules that already
    /// exist. mScale is the orthographic size divided by 8, so a view size of 8 gives mScale 1 and
    /// a root scale of 0.67. The button's y is the "Game" camera's y plus the footer, both board
    /// gaps and the board height, minus the view size, plus the UI-scaled extra gap.
    /// </summary>
    public void Initialize()
    {
        //Scale
        mScale = (CameraManager.Instance.OrthographicViewSize / 8f);

        //Position
        float extraGap = 18.4f * DialogManager.Instance.UIScale;
        float buttonDistance = (Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale) + GameUtils.BoardGapPercent(3) * Globals.Level.BoardGaps + Globals.Board.GetBoardHeight() + GameUtils.BoardGapPercent(2) * Globals.Level.BoardGaps - CameraManager.Instance.OrthographicViewSize + extraGap;
        Vector3 offset = CameraManager.Instance.GetCameraObject("Game").transform.position;
        gameObject.transform.position = new Vector3(offset.x, offset.y + buttonDistance);
        gameObject.transform.localScale = Vector3.one * (mScale*0.67f);

        foreach (var mod in mModules.Values)
        {
            mod.SetParticles(mScale);
        }

        mOrigScale = LockContainer.transform.localScale;
        mButtonImage = LockContainer.GetComponent<SpriteRenderer>();

        // Must follow the position and scale writes above, because SetButtonBounds reads the
        // transform once and stores a fixed box.
        SetButtonBounds();

        // Fades in HideSolve/UnHideSolve iterate this array, so they depend on Initialize having
        // run.
        mSpr = GetComponentsInChildren<SpriteRenderer>();

        ObjectivesMet = false;
        // Particle size and speed follow the root scale; each further Initialize call multiplies
        // them again.
        RevealParts.startSize = RevealParts.startSize * gameObject.transform.localScale.x;
        RevealParts.startSpeed = RevealParts.startSpeed * gameObject.transform.localScale.x;

        Signal.AddListener(SigType.Match3ObjectivesMet, new Callback(HandleMatch3CompleteSignal), true);

    }

    /// <summary>
    /// The gap centres the locks: x = 1.92 * (index + gap - 1). One objective gives 0, two give
    /// -0.96 and 0.96, three give -1.92, 0 and 1.92. Zero objectives or more than three leave gap
    /// at 0 and set mStartWithButton, so StartHUD reveals the button at once.
    /// </summary>
    public void SetData(Dictionary<ObjectiveType, Objective> objectives)
    {
        //Resolve gap overrides
        float gap = 0f;
        switch (objectives.Count)
        {
            case 0:
            default:
                mStartWithButton = true;
                break;
            case 1:
                gap = 1f;
                break;
            case 2:
                gap = 0.5f;
                break;
            case 3:
                gap = 0f;
                break;
        }

        int index = 0;

        mModules.Clear();

        float distance = (1.92f);

        foreach (ObjectiveType target in objectives.Keys)
        {
            mLockTypes.Add(target);
            GameObject mod = ResourceManager.Create("SolveButtonLock");
            mod.transform.parent = LockContainer.transform;
            mod.transform.localPosition = new Vector3((distance * (index + (gap - 1f))), 0f);
            mModules.Add(target, mod.GetComponent<SolveButtonLockController>());
            mModules[target].SetData(objectives[target], index * 0.150f);
            index++;
        }

    }

    /// <summary>
    /// While set, InsideButtonBounds ignores the hidden, locked-level and tutorial checks until
    /// EndLockOverrides.
    /// </summary>
    public void OverrideLocks()
    {
        mOverride = true;
    }

    public void EndLockOverrides()
    {
        mOverride = false;
    }

    /// <summary>
    /// Without objectives, the button is revealed immediately. Otherwise each lock starts 0.2 s
    /// after the previous one, and onComplete fires 0.3 s after the last start; with three locks
    /// they start at 0, 0.2 and 0.4, and onComplete fires at 0.9 s.
    /// </summary>
    public void StartHUD(System.Action onComplete = null)
    {
		if (mStartWithButton)
		{
			InitialSolveReveal(onComplete);
		}
		else
		{
			float delay = 0f;
			foreach (ObjectiveType target in mModules.Keys)
			{
				mModules[target].LockAnimStart(delay);

				delay += 0.2f;
			}
			
			Wait.For(delay + 0.3f, onComplete);
		}
    }


    /// <summary>
    /// Builds a world-space box from LockContainer's sprite bounds times the root scale. The box is
    /// shifted up by the sprite's top extent, so a sprite centred on its pivot gets a box whose
    /// lower edge sits at the button's y.
    /// </summary>
    private void SetButtonBounds()
    {
        Vector3 buttonOffset = gameObject.transform.position;
        float scale = gameObject.transform.localScale.x;
        Vector3 spriteOffset = new Vector3(buttonOffset.x, buttonOffset.y + Math.Abs(mButtonImage.sprite.bounds.max.y * scale), buttonOffset.z);
        mBoxMin = (mButtonImage.sprite.bounds.min * scale + spriteOffset);
        mBoxMax = (mButtonImage.sprite.bounds.max * scale + spriteOffset);
    }

    /// <summary>
    /// Each axis is tested with min and max in either order, so the box still works if scaling
    /// swaps them; z is ignored.
    /// </summary>
    public bool InsideButtonBounds(Vector3 pos)
    {
        if (mHidden || Globals.Level.LevelState == "Locked" || Game.Instance.Tutorials.IsActive)
        {
            if (!mOverride)
            {
                return false;
            }
        }

        if ((mBoxMin.x <= pos.x && pos.x <= mBoxMax.x
		|| mBoxMax.x <= pos.x && pos.x <= mBoxMin.x)
		&&
			(mBoxMin.y <= pos.y && pos.y <= mBoxMax.y
		|| mBoxMax.y <= pos.y && pos.y <= mBoxMin.y))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any running scale tween is killed first, so press and release tweens never stack. The button
    /// then shrinks to 85% in 0.1 s.
    /// </summary>
    public void HandlePress()
    {
        if (!ObjectivesMet)
        {
            return;
        }

        mPressing = true;

        if (mButtonTransition != null)
        {
            mButtonTransition.ForceKill();
        }

        mButtonTransition = Tween.CreateComp("ButtonScale").AddSequence(LockContainer, null, 0);
        mButtonTransition.AddClip(Tween.ScaleTo(mOrigScale * 0.85f, 0.1f));
        mButtonTransition.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/ButtonSmall");
    }

    /// <summary>
    /// mPressing is cleared and the scale restored before the bounds test, so a release dragged off
    /// the button still springs back without triggering anything.
    /// </summary>
    public void HandleRelease(Vector3 pos)
    {
        if (!mPressing)
        {
            return;
        }

        if (mButtonTransition != null)
        {
            mButtonTransition.ForceKill();
        }

        mButtonTransition = Tween.CreateComp("ButtonScale").AddSequence(LockContainer, null, 0);
        mButtonTransition.AddClip(Tween.ScaleTo(mOrigScale, 1f, EaseType.EaseOutElastic));
        mButtonTransition.Play();
        mPressing = false;

        //Released outside the button was just a drag, should not trigger
        if (!InsideButtonBounds(pos))
        {
            return;
        }

        //Show HUD / Lock if unmet
        if (ObjectivesMet)
        {
            SolvePhrase();
        }
        else
        {
            HandleTip(pos);
        }
    }

    /// <summary>
    /// The overlay is created once and reused. It fades to alpha 0.8 over 0.5 s while Highlight
    /// lifts the button's sorting order.
    /// </summary>
    public void HighlightWithBackground()
    {
        if (mDarken == null)
        {
            GameObject darken = GameUtils.CreateWhiteFadeAt750();
            mDarken = darken.GetComponent<SpriteRenderer>();
        }

        TweenSequence fadeIn = Tween.CreateComp("Darken").AddSequence(mDarken.gameObject, null, 0);
        fadeIn.AddClip(Tween.OnUpdate(FadeInDarken, 0.5f));
        fadeIn.Play();

        Highlight(true);

    }

    public void UnHighlightWithBackgound()
    {
        if (mDarken != null)
        {
            TweenSequence fadeOut = Tween.CreateComp("Darken").AddSequence(mDarken.gameObject, null, 0);
            fadeOut.AddClip(Tween.OnUpdate(FadeOutDarken, 0.5f));
            fadeOut.Play();
        }

        Highlight(false);
    }

    /// <summary>
    /// Does nothing until the board has settled. If the continue dialog is open, the HUD is shown
    /// and committed only after that dialog is removed. HideSolve runs right away in both cases,
    /// without waiting for that callback.
    /// </summary>
    public void SolvePhrase()
    {

        if (!Game.Instance.BoardSettled)
        {
            return;
        }

        Game.Instance.CurrentLevel.Board.UnhighlightAllTiles();
        Signal.Send(SigType.SolvePhraseSelected);

        Game.Instance.CurrentLevel.Solving = true;

        if (DialogManager.Instance.IsActiveUI("LevelContinueDialog"))
        {
			DialogManager.Instance.Remove("LevelContinueDialog", () =>
			{
                SolveHudController hud = (SolveHudController)DialogManager.Instance.Show("SolveHUD");
                hud.CommitToSolveInstant();

			});
        }
        else
        {
           DialogManager.Instance.Show("SolveHUD");
        }

        HideSolve();
    }

    private void Update()
    {
    }

    #region Solve Objective handling


    /// <summary>
    /// mHidden is set before the null check, so input is refused even when PersistentEffects is
    /// missing. Every child sprite then fades out over 0.4 s.
    /// </summary>
    public void HideSolve()
    {
        if (mHidden)
        {
            return;
        }

        mHidden = true;

        if (PersistentEffects == null)
        {
            Logger.Log("Error! SolveButton is missing!!", 3);
            return;
        }

        PersistentEffects.SetActive(false);
        TweenSequence fadeOut = Tween.CreateSequence("FadeObjectiveButton", gameObject).AddClip(Tween.OnUpdate(FadeOutAll, 0.4f));
		fadeOut.Play();
    }

	/// <summary>
	/// Fades the sprites back in. ResumeShowSolve restores the effects and the sheen only if the
	/// objectives are met.
	/// </summary>
	public void UnHideSolve()
	{
		if (!mHidden)
		{
			return;
		}

		mHidden = false;

        TweenSequence fadeIn = Tween.CreateSequence("FadeInObjectiveButton", gameObject).AddClip(Tween.OnUpdate(FadeInAll, 0.4f));
		fadeIn.Play();

        ResumeShowSolve();
	}

    /// <summary>
    /// f is tween progress from 0 to 1; for example, f 0.25 gives alpha 0.75 while RGB is kept. The
    /// alpha of every child is overwritten, whatever it was before.
    /// </summary>
    private void FadeOutAll(float f)
    {
        for (int i = 0; i < mSpr.Length; i++)
        {
            mSpr[i].color = new Color(mSpr[i].color.r, mSpr[i].color.g, mSpr[i].color.b, 1 - f);
        }
    }

    private void FadeInAll(float f)
    {
        for (int i = 0; i < mSpr.Length; i++)
        {
            mSpr[i].color = new Color(mSpr[i].color.r, mSpr[i].color.g, mSpr[i].color.b, f);
        }
    }

    /// <summary>
    /// Caps the overlay at alpha 0.8; for example, val 0.5 gives 0.4.
    /// </summary>
    public void FadeInDarken(float val)
    {
        mDarken.color = new Color(1f, 1f, 1f, val * 0.8f);
    }

    public void FadeOutDarken(float val)
    {
        mDarken.color = new Color(1f, 1f, 1f, 0.8f * (1 - val));
    }

    /// <summary>
    /// Indexes mModules directly, so an objective type with no module throws, unlike
    /// ObjectiveParticleArrived, which ignores it.
    /// </summary>
    public void RegisterSpark(ObjectiveType type, ObjectiveCollectionHandler spark)
    {
        mModules[type].RegisterParticles(spark);
    }

    /// <summary>
    /// The module swells its icon, and the score is credited at the module's world position.
    /// </summary>
    public void ObjectiveParticleArrived(ObjectiveType type)
    {
        if (!mModules.ContainsKey(type))
        {
            return;
        }
        mModules[type].AbsorbParticles(type);

        Globals.Level.LevelScore.ScoreObjectiveCollected(type, mModules[type].gameObject.transform.position);
    }

    public void ObjectiveComplete(ObjectiveType type)
    {
        if (!mModules.ContainsKey(type))
        {
            return;
        }
        mModules[type].Complete();
    }

    public void LockComplete(ObjectiveType type)
    {
        mLockTypes.Remove(type);
    }

    /// <summary>
    /// A no-op until the objectives are met. It also clears mHidden, re-enabling input.
    /// </summary>
    public void ResumeShowSolve()
    {
        if (!ObjectivesMet)
        {
            return;
        }

        PersistentEffects.SetActive(true);
        LoopSheen();
        mHidden = false;
        
		//Delay scroller to fix a off screen button reset
		Wait.For(0.1f, Scroller.Reset);
    }

    public void HandleTip(Vector3 pos)
    {
    }

    /// <summary>
    /// Like RegisterSpark, this throws for an objective type that has no module.
    /// </summary>
    public void SetObjectiveQuantity(ObjectiveType type, int count)
    {
        mModules[type].SetCount(count);
    }

    /// <summary>
    /// Completes every module in turn through ObjectiveComplete.
    /// </summary>
    public void JustBeatTheFingLevel()
    {
        foreach (ObjectiveType type in mModules.Keys)
        {
            ObjectiveComplete(type);
        }
    }

    /// <summary>
    /// Returns Vector3.zero when the type has no module or the module has no "Objective" child, so
    /// callers cannot tell that apart from a real origin.
    /// </summary>
    public Vector3 GetObjectiveIndicatorPosition(ObjectiveType objectiveType)
    {
        SolveButtonLockController objective = null;

        if(mModules.TryGetValue(objectiveType, out objective))
        {
            Transform distance = objective.gameObject.transform.FindDeepChild("Objective");

            if(distance != null)
            {
                return distance.position;
            }
        }

        return Vector3.zero;
    }

    #endregion


    public void HandleMatch3CompleteSignal()
    {
        mRevealStandby = true;
    }

    #region Intro
    /// <summary>
    /// Setting ObjectivesMet is what enables HandlePress and HandleRelease. Rays and particles
    /// animate only when the button did not start revealed, and onComplete runs synchronously.
    /// </summary>
    public void InitialSolveReveal(System.Action onComplete = null)
    {
        ObjectivesMet = true;

        if (!mStartWithButton)
        {
            RevealRays.SetBool("Activate", true);
            RevealParticles.SetBool("Activate", true);
        }

        PersistentEffects.SetActive(true);
        Scroller.Reset();

        LoopSheen();

        if (onComplete != null)
        {
            onComplete();
        }
    }
    #endregion
    #region control
    public void LoopSheen()
    {
        SheenAnimator.SetBool("Loop", true);
    }

    public void StopSheen()
    {
        SheenAnimator.SetBool("Loop", false);
    }


    /// <summary>
    /// The button sits at sorting order 610, or 760 when highlighted. Modules receive the same
    /// offset (651–653 or 801–803), so they always stay above it.
    /// </summary>
    public void Highlight(bool on)
    {
		Logger.Log("Solve ButtonHighlight");

		int offset = on ? 150 : 0;
		ButtonSprite.sortingOrder = 610 + offset;

        foreach(SolveButtonLockController lockController in mModules.Values)
        {
            lockController.SetSortingOrderOffset(offset);
        }

    }
    #endregion
}
