/*
 * Supplies the lives HUD with a life count and a countdown string, and opens the store flow for
 * buying lives. The Timer getter is polled for display and also acts as the mode switch. It
 * reloads the infinite-lives end time when a global flag asks for it, and swaps between the
 * infinite and normal icons only when the mode changes. It also rebuilds the next-life deadline
 * from saved data once that deadline has passed. Initialize must run before Timer so that both
 * cached deadlines hold saved values.
 */
using UnityEngine;
using System;

public class LivesModuleController : DialogController
{
    public GameObject InfiniteIcon;
    public GameObject NormalIcon;
    /// <summary>
    /// Only set in Initialize; the countdown itself works from mNextLifeTime.
    /// </summary>
    private DateTime mLastLife;
    private DateTime mNextLifeTime;
    private DateTime mInfiniteLivesEnd;
    /// <summary>
    /// Records which icon is showing, so SetActive is called only when the mode changes and not on
    /// every poll.
    /// </summary>
    private bool mInfinite = false;

    public string LivesCount
    {
        get
        {
            return Inventory.Instance.CountOf(RCRID.Life).ToString();
        }
    }
    public string Timer
    {
        get
        {
            DateTime now = System.DateTime.UtcNow;
            if (Globals.UpdateInfLivesTime)
            {
                mInfiniteLivesEnd = SaveUtils.InfiniteLifeEndTime();
                Globals.UpdateInfLivesTime = false;
            }
            // Infinite mode takes precedence over the normal countdown. Whole days are folded into
            // the hours, so 1 day 2 h 5 m left shows "26:05". Under an hour the string switches to
            // minutes and seconds, so 4 m 7 s shows "4:07".
            if (mInfiniteLivesEnd > now)
            {
                if (!mInfinite)
                {
                    InfiniteIcon.SetActive(true);
                    NormalIcon.SetActive(false);
                    mInfinite = true;
                }
                TimeSpan infiniteSpan = mInfiniteLivesEnd.Subtract(now);
                int hours = (infiniteSpan.Days * 24) + infiniteSpan.Hours;
                if (hours > 0)
                {
                    return hours.ToString("0") + ":" + infiniteSpan.Minutes.ToString("00");
                }
                else
                {
                    return infiniteSpan.Minutes.ToString("0") + ":" + infiniteSpan.Seconds.ToString("00");
                }
            }
            // At five lives no regeneration countdown is shown, only the fixed text.
            if (Inventory.Instance.CountOf(RCRID.Life) == 5)
            {
                if (mInfinite)
                {
                    InfiniteIcon.SetActive(false);
                    NormalIcon.SetActive(true);
                    mInfinite = false;
                }
                return "FULL";
            }
            // Once the deadline passes, it is rebuilt from the saved last-earned time plus
            // MinutesToGainLife, so the display follows whatever the save data now holds.
            if (now > mNextLifeTime)
            {
                mNextLifeTime = (SaveUtils.GetLastTimeLifeEarned().Add(new TimeSpan(0, Globals.MinutesToGainLife, 0)));
            }
            if (mInfinite)
            {
                InfiniteIcon.SetActive(false);
                NormalIcon.SetActive(true);
                mInfinite = false;
            }
            TimeSpan span = mNextLifeTime.Subtract(now);
            // Only the Minutes and Seconds parts are used, so any whole hours in the span are not
            // shown.
            string t = span.Minutes.ToString("0") + ":" + span.Seconds.ToString("00");
            return t;
        }
    }
    public LivesModuleController()
    {

    }
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        mInfiniteLivesEnd = SaveUtils.InfiniteLifeEndTime();

        mLastLife = SaveUtils.GetLastTimeLifeEarned();
        TimeSpan minute = new System.TimeSpan(0, Globals.MinutesToGainLife, 0);
        mNextLifeTime = mLastLife.Add(minute);
        return true;
    }
    public override void Terminate()
    {
        base.Terminate();
    }
    public override void Enter()
    {
        base.Enter();
        return;
    }
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        return;
    }

    /// <summary>
    /// Without a connection, a message dialog is shown and nothing else happens. Otherwise both
    /// store callbacks start as no-ops and are replaced according to the parent. Under the map HUD,
    /// both HUD dialogs are removed and either callback shows them again. Under the level-continue
    /// dialog, that dialog loses focus and either callback gives it back.
    /// </summary>
    public void BuyLives()
    {
        if (!NetworkTest.ConnectionTest())
        {
            GenericDialogController prompt = DialogManager.Instance.Show<GenericDialogController>("GenericDialog");
            prompt.SetData("Cannot connect to server, please check your connection and try again", null);
            return;
        }
        StoreButtonDelegate non_back = delegate
        {

        };
        StoreButtonDelegate back = delegate
        {

        };
        MapHudController map = ModuleParent as MapHudController;
        if (map != null)
        {
            DialogManager.Instance.Remove("MapHUD");
            DialogManager.Instance.Remove("MenuPanelDialog");
            non_back = delegate
            {
                DialogManager.Instance.Show("MapHUD");
                DialogManager.Instance.Show("MenuPanelDialog");
            };
            back = delegate
            {
                DialogManager.Instance.Show("MapHUD");
                DialogManager.Instance.Show("MenuPanelDialog");
            };
        }


        LevelContinueController cont = ModuleParent as LevelContinueController;
        if (cont != null)
        {
            cont.LoseFocus();
            non_back = delegate
            {
                cont.GainFocus();
            };
            back = delegate
            {
                cont.GainFocus();
            };
        }
        MoreLivesController moreLives = DialogManager.Instance.Show("MoreLivesDialog") as MoreLivesController;
        moreLives.SetData(non_back, back, "BUY MORE LIVES");
    }
}
