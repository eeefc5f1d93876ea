using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A coming day of the retention calendar (in MP_RetentionModule): the day's number and the wrapped gift it will
/// bring; the next day's gift is marked as tomorrow's.
/// </summary>
public class RET_FutureRewardController : DialogController
{
	public Text DayText;
	public Image Present;
	public GameObject Tomorrow;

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
	/// Shows a coming day (its day streak count, like RetentionManager.DayStreak for today) and whether it is the next
	/// one.
	/// </summary>
	public void SetData(int day, bool next)
	{
		DayText.text = "DAY " + (day + 1);
		Present.sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_" + Game.Instance.Retention.GetPresentNameForDay(day) + ".png");
		Tomorrow.SetActive(next);
	}
}
