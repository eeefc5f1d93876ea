/*
 * Builds and runs the daily-reward calendar. Initialize lays out past days at the bottom, today's
 * reward, and five future rewards above, using fixed heights on a y axis that grows downward.
 * StartAnim scrolls the content into view. Each HandleScreenButton press moves one stage on:
 * settle the scroll, play the reward reveal, then skip the reveal. mScrollingSettled,
 * mOpenSeqPlaying and mFinishedAllAnims record which stage is done, and SetupNoAnim jumps straight
 * to the end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MP_RetentionController : DialogController
{
	public GameObject ScrollContent;
	public ScrollRect Scroller;
	public Image MainBackground;
	public GameObject MainButton;
	public GameObject Elipses;

	[HideInInspector]public bool PlayRetention = false;

	TweenComp mOpenComp;
	TweenSequence mOpenSeq;
	bool mOpenSeqPlaying = false;
	bool mReadyToCollect = false;
	/// <summary>
	/// Holds all five future rewards, so FadePresents can reach their Present images.
	/// </summary>
	List<RET_FutureRewardController> mFutureControllers = new List<RET_FutureRewardController>();

	float mOldRewardHeight = 260;
	float mFutureHeight = 300; //in units of the calendar
	float mTodayHeight = 350;
	float mScrollHeight;
	RET_TodayRewardController mTodayController;

	float mTodayAndOldGap = 20;
	float mElipsesGap = 150;

	bool mScrollingSettled = false;
	bool mFinishedAllAnims = false;

	int mSlideSFX;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		RectTransform scrollContentRt = ScrollContent.GetComponent<RectTransform>();

		int oldRewardDaysToShow = 7; 
		int elipsesThreshold = 3;

		if (Game.Instance.Retention.DayStreak < 14) {
			// The literals repeat the height fields. A streak of 2 gives 520 + 1200 + 350 + 100 =
			// 2170.
			mScrollHeight = 260 * Game.Instance.Retention.DayStreak + (4 * 300) + 350 + 100;
		
			for (int i=0; i<Game.Instance.Retention.DayStreak; ++i) {
				RET_OldRewardController oldStar = (RET_OldRewardController)DialogManager.Instance.AddModule("RET_OldRewardModule", this, ScrollContent);
				oldStar.SetData(i+1, Game.Instance.Retention.GetPastPresent(i));
				// Today ends at -1550, and each day sits (streak - i) slots of 260 below the 20
				// gap. With a streak of 2, day 1 is at -2090 and day 2 is at -1830.
				oldStar.SetPosition(new Vector2(0, -(4 * mFutureHeight) - mTodayHeight - mTodayAndOldGap - ((Game.Instance.Retention.DayStreak - (i))*mOldRewardHeight)));
			}
		}
		else {
			// Seven early days, three recent days, plus a 150 ellipsis gap give 2600 + 1200 + 350
			// + 150 + 100 = 4400.
			mScrollHeight = 260 * (elipsesThreshold + oldRewardDaysToShow) + (4 * 300) + 350 + 150 + 100;

			for (int i=0; i<oldRewardDaysToShow; ++i) {
				RET_OldRewardController oldStar = (RET_OldRewardController)DialogManager.Instance.AddModule("RET_OldRewardModule", this, ScrollContent);
				oldStar.SetData(i+1, Game.Instance.Retention.GetPastPresent(i));
				// Days 1 to 7 take slots 10 down to 4 below today, shifted a further 150. Day 1
				// lands at -4320 and day 7 at -2760.
				oldStar.SetPosition(new Vector2(0, -(4 * mFutureHeight) - mTodayHeight - mTodayAndOldGap - mElipsesGap - ((elipsesThreshold+oldRewardDaysToShow - (i))*mOldRewardHeight)));
			}

			Elipses.SetActive(true);
			// The ellipsis lands at -2450, between the recent block, which ends at -2350, and day
			// 7 at -2760.
			Elipses.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(4 * mFutureHeight) - mTodayHeight - mTodayAndOldGap - (elipsesThreshold * mOldRewardHeight) - (mElipsesGap / 2f) - 25 );

			// The three most recent days fill slots 1 to 3. With a streak of 20, days 20, 19 and
			// 18 sit at -1830, -2090 and -2350.
			for (int i=Game.Instance.Retention.DayStreak-1; i>=(Game.Instance.Retention.DayStreak - elipsesThreshold); --i) {
					RET_OldRewardController oldStar = (RET_OldRewardController)DialogManager.Instance.AddModule("RET_OldRewardModule", this, ScrollContent);
					oldStar.SetData(i+1, Game.Instance.Retention.GetPastPresent(i));
					oldStar.SetPosition(new Vector2(0, -(4 * mFutureHeight) - mTodayHeight - mTodayAndOldGap - ((Game.Instance.Retention.DayStreak - (i))*mOldRewardHeight)));
			}
		}

		// A zero streak creates no past days, yet it still gets one extra row of height.
		if (Game.Instance.Retention.DayStreak == 0) {
			mScrollHeight += mOldRewardHeight;
		}

		scrollContentRt.sizeDelta = new Vector2(0, mScrollHeight);

		mTodayController = (RET_TodayRewardController)DialogManager.Instance.AddModule("RET_TodayRewardModule", this, ScrollContent);
		mTodayController.SetPosition( new Vector2(0, -(4 * mFutureHeight) - mTodayHeight) );

		RET_FutureRewardController futureController = (RET_FutureRewardController)DialogManager.Instance.AddModule("RET_FutureRewardModule", this, ScrollContent);
		futureController.SetPosition(new Vector2(0, -(4 * mFutureHeight)));
		futureController.SetData(Game.Instance.Retention.DayStreak + 1, true);
		mFutureControllers.Add(futureController);

		for (int i=0; i<4; ++i) {
			int realOffset = Game.Instance.Retention.DayStreak + 2 + i;

			RET_FutureRewardController futureController2 = (RET_FutureRewardController)DialogManager.Instance.AddModule("RET_FutureRewardModule", this, ScrollContent);
			// For i = 0 to 3 this gives y -900, -600, -300 and 0, stacked above the next-day entry
			// at -1200.
			futureController2.SetPosition(new Vector2(0, -(3 - i)*mFutureHeight));
			futureController2.SetData(realOffset, false);
			mFutureControllers.Add(futureController2);
		}

		// This starts the content at the pre-scroll offset, which the open tween moves away from.
		SetContentPos(0);

		return true;
	}



	// Call this to close.
	// You should use the OnExited() event to techtonically close,
	// though. Cleanup should be done there.
	public override void Exit(bool terminate=false)
	{
		base.Exit(terminate);
		Exited();


	}

	public void SetupNoAnim()
	{
		// After the final state is reached, repeat calls change nothing.
		if (mFinishedAllAnims)
			return;

		mTodayController.SkipToDisplayReward();
		SetContentPos(1f);
		Scroller.enabled = true;
		MainButton.SetActive(false);
		mOpenSeqPlaying = false;
		mFinishedAllAnims = true;
	}

	public void EnteredComplete()
	{
		if (!PlayRetention)
			return;

		StartAnim();
		// Clearing the flag means the open animation starts at most once per setting.
		PlayRetention = false;
	}
	
	public void StartAnim()
	{
		mOpenComp = Tween.CreateComp("RetentionOpen");
		
		//Note: Wait a little before starting, because it otherwise
		//it starts too quickly
		mSlideSFX = AudioManager.Instance.PlayCue("Audio/Cues/retcal_slidedown", 300, false);
		TweenSequence seq = mOpenComp.AddSequence(gameObject, delegate() { OnScrollSettled(); }, 0);
		// The tween drives SetContentPos from 0 to 1 and then calls OnScrollSettled.
		seq.AddClip(Tween.OnUpdate(SetContentPos, 1.0f, EaseType.EaseInOutCubic, 0.5f));
		seq.Play();
		mOpenComp.Play();
	}

	public void FadePresents(float f)
	{
		// Alpha is one minus f, so f 0.25 leaves the presents at 0.75 opacity.
		float sc = (1.0f - f);
		
		for (int i=0; i<mFutureControllers.Count; ++i) {
			Color c = mFutureControllers[i].Present.color;
			mFutureControllers[i].Present.color = new Color(c.r, c.g, c.b, sc);
		}
	}
	
	public void SetContentPos(float f)
	{
		float startingY = 300; //In terms of the future containers
		float presentY = 3*mFutureHeight + 50;
		float percent = 1.0f - f;
		// f 0 gives y 300 + 950 = 1250, and f 1 gives 950, so the scroll moves the content by one
		// future slot.
		float finalY = percent * startingY + presentY;
		
		ScrollContent.transform.localPosition = new Vector3(0, finalY, 0);
	}

	public void HandleScreenButton()
	{
		// The first press cuts the scroll short and stops its sound. The second starts the reveal,
		// and a press during the reveal skips to its end.
		if (!mScrollingSettled) {
			if (mOpenComp != null) {
				mOpenComp.Kill();
				SetContentPos(1);
				AudioManager.Instance.StopCue(mSlideSFX);
			}

			OnScrollSettled(true);
		}
		else if (!mOpenSeqPlaying) {
			mOpenSeqPlaying = true;
			mTodayController.PlayDisplayReward(OnPresentSettled);
		}
		else if (!mFinishedAllAnims) {
			mTodayController.SkipToDisplayRewardWithBurst();
			OnPresentSettled();
		}
	}

	public void OnPresentSettled()
	{
		mFinishedAllAnims = true;
		Scroller.enabled = true;
		MainButton.SetActive(false);
	}

	public void ShowRewardNoFlare()
	{
		mTodayController.SkipToDisplayReward();
		PlayRetention = false;
	}

	public void OnScrollSettled(bool quick = false)
	{
		// Both the tween callback and a screen press can arrive here, and this guard makes the
		// gift appear only once.
		if (mScrollingSettled) {
			return;
		}
		mScrollingSettled = true;

		if (quick) {
			mTodayController.GiftAppearQuick();
		}
		else {
			mTodayController.GiftAppear();
		}
	}
}
