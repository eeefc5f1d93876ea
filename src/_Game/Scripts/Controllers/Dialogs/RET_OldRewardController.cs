using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A past day of the retention calendar (in MP_RetentionModule): the day's number and the rewards its gift gave.
/// </summary>
public class RET_OldRewardController : DialogController
{
	public Text DayText;
	public List<Image> RewardIcons;
	public List<Text> RewardCounts;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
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
	/// Shows a past day (its number, from 1) and the reward it gave.
	/// </summary>
	public void SetData(int day, RetentionReward reward)
	{
		DayText.text = "DAY " + day;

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
	}
}
