/*
 * Shows a reward dialog for a tutorial step and grants the reward it describes. The
 * semicolon-separated args must split into exactly six fields. The whole array goes to the dialog,
 * the first field is parsed as the reward id and the second as the amount. End removes the dialog,
 * and only in the removal callback unregisters the action and turns the tutorial UI off.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialRewardAction : BaseAction
{
    public string[] indexStrings;
    private TutorialLink tutorialLink;

    public TutorialRewardAction(TutorialLink link, string args)
    {
        tutorialLink = link;
        indexStrings = args.Split(new char[] { ';' });
        Initialize();
    }
       

    public override void Initialize()
    { }

    public override void ActiveUpdate()
    { }


    public override bool Start()
    {
        if (indexStrings.Length != 6)
        {
            Logger.Log("Warning: Your tutorial Reward Action does not have sufficient arguments!", 3, LogTag.Default);
            return false;
        }
        base.Start();
        Game.Instance.Tutorials.RegisterAction(TutorialManager.TutorialActionType.Alert, this);
        Game.Instance.Tutorials.UISwitch(true);
        RewardAlertController c = (RewardAlertController)DialogManager.Instance.Show(
            "RewardAlertDialog", (System.Action)null);
        c.SetUp(indexStrings, true);
        RCRID type = Utils.ParseEnum<RCRID>(indexStrings[0], true);
        int amount = Utils.StringToInt(indexStrings[1], 0);
        // The source tag joins the chain's name and GUID, so the grant can be traced to this
        // tutorial.
        Inventory.GiveBonusReward(type, amount, ItemSource.Tutorial, tutorialLink.MyChain.Name + "_ " + tutorialLink.MyChain.GUID);
        return true;
    }

    public override void End()
    {
        base.End();
        DialogManager.Instance.Remove("RewardAlertDialog", () =>
        {
            Game.Instance.Tutorials.UnregisterAction(TutorialManager.TutorialActionType.Reward);
            Game.Instance.Tutorials.UISwitch(false);
        });
    }

    public override bool CanStart()
    {
        return true;
    }
}
