/*
 * Has the quote card dialog collect its journal. When that callback fires, the action ends and
 * then either removes the map HUD (auto advance) or shows the map HUD's top bar again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectQuoteCardAction : BaseAction
{
    private QuoteCardController QuoteControl;
    private bool mAutoAdvance;

    public CollectQuoteCardAction(bool autoAdvance)
    {
        mAutoAdvance = autoAdvance;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Logger.Log("Collect Quote Card Action", 2, LogTag.Default);

        // The dialog must already be open under this name, because its controller is cast straight
        // to QuoteCardController.
        QuoteControl = (QuoteCardController)DialogManager.Instance.GetDialog("LevelQuoteCardDialog");

        QuoteControl.CollectQuoteJournal(FinishCollectQuote);
        return true;
    }

    public void FinishCollectQuote()
    {
        End();

        if(mAutoAdvance)
        {
            DialogManager.Instance.Remove("MapHUD");
        }
        else
        {
            MapHudController ctrl = (MapHudController)DialogManager.Instance.GetDialog("MapHUD");
            ctrl.ShowTopHud();
        }
    }

}
