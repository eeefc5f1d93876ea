using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Today's gift in the retention calendar (in MP_RetentionModule). The gift appears, then opens to show the rewards
/// RetentionManager gave today; each step can be skipped to its end.
/// </summary>
public class RET_TodayRewardController : DialogController
{
	public Text DayText;
	public Image Present;
	public GameObject Rewards;
	public List<Image> RewardIcons;
	public List<Text> RewardCounts;
	public GameObject Burst;

	private string mPresentName;
	private TweenComp mAnimation;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		RetentionReward reward = Game.Instance.Retention.GetPresentForToday();
		mPresentName = Game.Instance.Retention.GetPresentNameForToday();

		DayText.text = "DAY " + (Game.Instance.Retention.DayStreak + 1);
		Present.sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_" + mPresentName + ".png");

		for (int i = 0; i < RewardIcons.Count; i++)
		{
			bool shown = i < reward.Goodies.Count;
			RewardIcons[i].gameObject.SetActive(shown);
			if (shown)
			{
				RewardIcons[i].sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(reward.Goodies[i].ID));
				RewardCounts[i].text = reward.Goodies[i].Quantity.ToString();
			}
		}

		Present.transform.localScale = Vector3.zero;
		Rewards.SetActive(false);
		Burst.SetActive(false);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	/// <summary>
	/// The wrapped gift pops in.
	/// </summary>
	public void GiftAppear()
	{
		StopAnimation();

		AudioManager.Instance.PlayCue("Audio/Cues/" + GameUtils.FirstRetSFXName(mPresentName));

		mAnimation = Tween.CreateComp("GiftAppear");
		mAnimation.AddSequence(Present.gameObject).AddClip(Tween.ScaleTo(Vector3.one, 0.5f, EaseType.EaseOutBack));
		mAnimation.Play();
	}

	/// <summary>
	/// The wrapped gift is there at once.
	/// </summary>
	public void GiftAppearQuick()
	{
		StopAnimation();

		Present.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The gift swells and opens, the rewards come out with a burst; onComplete is called at the end.
	/// </summary>
	public void PlayDisplayReward(Action onComplete)
	{
		StopAnimation();

		mAnimation = Tween.CreateComp("DisplayReward");
		TweenSequence open = mAnimation.AddSequence(Present.gameObject, OpenGift);
		open.AddClip(Tween.ScaleTo(Vector3.one * 1.2f, 0.3f, EaseType.EaseOutQuad));
		open.AddClip(Tween.ScaleTo(Vector3.zero, 0.2f, EaseType.EaseInBack));

		Rewards.transform.localScale = Vector3.zero;
		TweenSequence show = mAnimation.AddSequence(Rewards, null, 0.5f);
		show.AddClip(Tween.ScaleTo(Vector3.one, 0.4f, EaseType.EaseOutBack).SetOnStart(delegate() { Rewards.SetActive(true); }));

		mAnimation.OnComplete = onComplete;
		mAnimation.Play();
	}

	/// <summary>
	/// Straight to the opened gift.
	/// </summary>
	public void SkipToDisplayReward()
	{
		StopAnimation();

		Present.transform.localScale = Vector3.zero;
		Rewards.transform.localScale = Vector3.one;
		Rewards.SetActive(true);
	}

	/// <summary>
	/// Straight to the opened gift, with its burst.
	/// </summary>
	public void SkipToDisplayRewardWithBurst()
	{
		SkipToDisplayReward();
		OpenGift();
	}

	private void OpenGift()
	{
		Burst.SetActive(true);
		AudioManager.Instance.PlayCue("Audio/Cues/" + GameUtils.SecondRetSFXName(mPresentName));
	}

	private void StopAnimation()
	{
		if (mAnimation != null)
		{
			mAnimation.Stop();
			mAnimation = null;
		}
	}
}
