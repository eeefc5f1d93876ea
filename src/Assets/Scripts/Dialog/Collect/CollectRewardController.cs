/*
 * Plays the collection animation for one reward. SetData must be called first: it stores the
 * RewardData that every other method reads, creates up to 25 flying icon modules, and launches
 * them. The icons fly from the screen position of the map's present reward object toward the
 * inventory slot for the reward ID, while the drawer holding that slot slides into view. Each icon
 * calls RecieveReward when it lands. The first landing starts the gem counter tween for gem
 * rewards. When the last icon lands, the drawer hides and the end callback runs after 0.25 s.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CollectRewardController : DialogController
{
	public GameObject Container;

	public GameObject ButterflyStarter;
	public GameObject LillyStarter;
	public GameObject SunflowerStarter;
	public GameObject StarFallStarter;
	public GameObject LightningBooster;
	public GameObject WhirlwindBooster;
	public GameObject StarFallBooster;
	public GameObject RiverBooster;
	public GameObject HintBooster;
	public GameObject Lives;
	public GameObject Gems;

	public GameObject Boosters;
	public GameObject Starters;
	public GameObject Currency;
	public GameObject Hints;

	public Text GemAmount;

	/// <summary>
	/// Assigned in SetData. ActivateDrawer, GetTargetForType, UpdateCounter and RecieveReward all
	/// dereference it, so they must not run before SetData.
	/// </summary>
	private RewardData Data;
	/// <summary>
	/// Modules still in flight. RecieveReward removes each one as it lands, and the list becoming
	/// empty is what ends the dialog.
	/// </summary>
	private List<CollectRewardModuleController> Rewards = new List<CollectRewardModuleController>();
	private System.Action End;

	private int mRewardsToRecieve;
	/// <summary>
	/// Counts landings only to detect the first one. It is never reset, so a second SetData on the
	/// same instance would not start another gem tween.
	/// </summary>
	private int mRewardsRecieved;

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
        base.Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        base.Exited();
    }

	/// <summary>
	/// End and Data are assigned before the modules are built and burst, because BurstRewards and
	/// ActivateDrawer read Data right away.
	/// </summary>
	public void SetData(RewardData reward, Vector3 origin, System.Action endAction)
	{
		End = endAction;

		Data = reward;

		CreateRewardModules(reward, origin);

		BurstRewards();
	}

	public void RecieveReward(CollectRewardModuleController reward)
	{
		// Removing before the count check means the last icon's own call sees Count == 0. The
		// removal then schedules the hide and End after 0.25 s.
		Rewards.Remove(reward);

		if(Rewards.Count == 0)
		{
			Wait.For(0.25f, ()=>{
				ActivateDrawer(false);
				if(End != null)
				{
					End();
				}
			});
		}

		mRewardsRecieved++;
		
		// Only the first landing starts the counter. It is a 0.75 s linear tween that feeds
		// UpdateCounter values from 0 to 1, so the gem text starts rising as soon as the first gem
		// arrives.
		if(mRewardsRecieved == 1)
		{
			if(Data.Reward.ID == RCRID.Gem)
			{
				Tween.CreateSequence("money", gameObject, null, 0f)
				.AddClip(Tween.OnUpdate(UpdateCounter, 0.75f, EaseType.Linear, 0f))
				.Play();
			}
		}
	}

	/// <summary>
	/// Interpolates from the inventory's current gem count up to that count plus the reward
	/// quantity. For example, with 100 gems held, a quantity of 50 and val 0.5, it shows round(125)
	/// = 125. The start count is re-read on every call, so a change to the inventory during the
	/// tween shifts the displayed range.
	/// </summary>
	public void UpdateCounter(float val)
	{
		float startAmount = Inventory.Instance.CountOf(RCRID.Gem);
        float endAmount = Data.Reward.Quantity + startAmount;
		float curAmount = Mathf.Lerp(startAmount, endAmount, val);

        int currencyVal = Mathf.RoundToInt(curAmount);
        GemAmount.text = currencyVal.ToString();
	}

	private void CreateRewardModules(RewardData reward, Vector3 origin)
	{
		// Caps the icon count at 25. A quantity of 100 gives 25 icons and a quantity of 3 gives 3.
		// A quantity of zero or less creates none, so no module ever calls RecieveReward.
		mRewardsToRecieve = Mathf.Min(reward.Reward.Quantity, 25);
		for(int i = 0; i < mRewardsToRecieve; i++)
		{
			CollectRewardModuleController ctrl = (CollectRewardModuleController)DialogManager.Instance.AddModule("CollectRewardModule", this, Container);
			Rewards.Add(ctrl);
		}
	}

	private void BurstRewards()
	{
		ActivateDrawer(true);
		Vector3 target = GetTargetForType(Data.Reward.ID);
		{
			// Maps the present's world position to the UI camera: Game camera world to viewport,
			// then UI camera viewport to world. The result is the burst origin for every icon.
			Vector3 pos = Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.transform.position;
			Vector3 screenPos = CameraManager.Instance.GetCamera("Game").WorldToViewportPoint(pos);
        	Vector3 worldPos = CameraManager.Instance.GetCamera("UI").ViewportToWorldPoint(screenPos);
			
			worldPos = new Vector3(worldPos.x, -worldPos.y, 0);
			
			for(int i = 0; i < Rewards.Count; i++)
			{
				// Passing i lets each module pick its outward direction from its index, which
				// spreads consecutive icons across four quadrants.
				Rewards[i].Collect(Data.Reward.ID, worldPos, target, this, i);
			}
		}

		// The present is removed and cleared immediately after launch, not when the icons land.
		RewardControl ctrl = Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.GetComponent<RewardControl>();
		ctrl.Remove();
		Game.Instance.CurrentMapManager.ProgressSequence.Present = null;
	}

	/// <summary>
	/// Chooses the drawer by reward ID. The four PG IDs use Starters, the four PowerUp IDs use
	/// Boosters, and SolvePowerUpHint uses Hints. Every other ID, such as gems or lives, uses the
	/// Currency panel. Show and hide pick the same branch because Data does not change in between.
	/// </summary>
	private void ActivateDrawer(bool show)
	{
		if(Data.Reward.ID == RCRID.PGBomb || Data.Reward.ID == RCRID.PGLineClear || Data.Reward.ID == RCRID.PGPurge || Data.Reward.ID == RCRID.PGStar)
		{
			if(show)
			{
				ShowPreGameBoosters();
			}
			else
			{
				HidePreGameBoosters();
			}
		}
		else if (Data.Reward.ID == RCRID.PowerUpBreak || Data.Reward.ID == RCRID.PowerUpDrag || Data.Reward.ID == RCRID.PowerUpStar || Data.Reward.ID == RCRID.PowerUpSwap)
		{
			if(show)
			{
				ShowBoosters();
			}
			else
			{
				HideBoosters();
			}		
		}
		else if (Data.Reward.ID == RCRID.SolvePowerUpHint)
		{
			if(show)
			{
				ShowHintDrawer();
			}
			else
			{
				HideHintDrawer();
			}
		}
		else
		{
			if(show)
			{
				ShowOtherRewards();
			}
			else
			{
				HideOtherRewards();
			}
		}
	}

	private void ShowPreGameBoosters()
	{
		// Drawers slide 120 units in 0.5 s to show. Hiding takes 0.35 s after a 0.5 s delay.
		SlideUp(Starters, 120, 0.5f, null, 0.0f, EaseType.EaseOutQuart);
	}

	private void ShowHintDrawer()
	{
		SlideUp(Hints, 120, 0.5f, null, 0.0f, EaseType.EaseOutQuart);
	}

	private void ShowBoosters()
	{
		SlideUp(Boosters, 120, 0.5f, null, 0.0f, EaseType.EaseOutQuart);
	}

	private void ShowOtherRewards()
	{
		// The gem text is set to the current count before the panel appears, so the counter tween
		// starts from the value already shown. Currency moves the opposite way to the other
		// drawers: it slides down 100 to show and up to hide.
		GemAmount.text = Inventory.Instance.CountOf(RCRID.Gem).ToString();
		SlideDown(Currency, 100, 0.5f, null, 0.0f, EaseType.EaseOutQuad);
	}

	private void HidePreGameBoosters()
	{
		SlideDown(Starters, 120, 0.35f, null, 0.5f, EaseType.EaseOutQuad);
	}

	private void HideHintDrawer()
	{
		SlideDown(Hints, 120, 0.35f, null, 0.5f, EaseType.EaseOutQuad);
	}

	private void HideBoosters()
	{
		SlideDown(Boosters, 120, 0.35f, null, 0.5f, EaseType.EaseOutQuad);
	}

	private void HideOtherRewards()
	{
		SlideUp(Currency, 100, 0.35f, null, 0.5f, EaseType.EaseOutQuart);
	}

	/// <summary>
	/// Gem and life targets sit 1.5 units below their icon, and starter, booster and hint targets
	/// sit 3 units above theirs. Any other ID falls back to the HintBooster position with no
	/// offset.
	/// </summary>
	private Vector3 GetTargetForType(RCRID type)
	{
		switch(type)
		{
			case RCRID.Gem:
			{
				return Gems.transform.position + new Vector3(0, -1.5f, 0);
			}
			case RCRID.Life:
			{
				return Lives.transform.position + new Vector3(0, -1.5f, 0);
			}
			case RCRID.InfiniteLifeHours:
			{
				return Lives.transform.position + new Vector3(0, -1.5f, 0);
			}
			case RCRID.PGBomb:
			{
				return SunflowerStarter.transform.position + new Vector3(0, 3f, 0);
			}
			case RCRID.PGLineClear:
			{
				return LillyStarter.transform.position + new Vector3(0, 3f, 0);
			}
			case RCRID.PGPurge:
			{
				return ButterflyStarter.transform.position + new Vector3(0, 3f, 0);
			}
			case RCRID.PGStar:
			{
				return StarFallStarter.transform.position + new Vector3(0, 3f, 0);
			}
			case RCRID.PowerUpBreak:
			{
				return LightningBooster.transform.position + new Vector3(0, 3f, 0);
			}
			case RCRID.PowerUpDrag:
			{
				return RiverBooster.transform.position + new Vector3(0, 3f, 0);
			}
			case RCRID.PowerUpStar:
			{
				return StarFallBooster.transform.position + new Vector3(0, 3f, 0);
			}
			case RCRID.PowerUpSwap:
			{
				return WhirlwindBooster.transform.position + new Vector3(0, 3f, 0);
			}
			case RCRID.SolvePowerUpHint:
			{
				return HintBooster.transform.position + new Vector3(0, 3f, 0);
			}
		}
		return HintBooster.transform.position;
	}
}
