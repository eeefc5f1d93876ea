/*
 * A debug menu opened and closed by swipes. While TouchKey reports the key held, a leftward swipe
 * slides the panel in and a rightward swipe slides it out, and Locked blocks further swipes until
 * each slide finishes. _buttons holds a fixed list of DebugButtonData. Each time the menu opens,
 * LoadButtons picks the entries whose DebugType matches the current level state, or is Any, and
 * binds them in order to the pooled mActiveButtons. CloseComplete unbinds and hides them all
 * before removing the dialog. The remaining handlers change game, save, inventory and social state
 * and report results through the Output text.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class DebugMainController : DialogController
{
    /// <summary>
    /// List of every menu entry, rebuilt by LoadButtonsData; the order here is the order in which
    /// shown entries fill mActiveButtons.
    /// </summary>
    private readonly List<DebugButtonData> _buttons = new List<DebugButtonData>();
    /// <summary>
    /// Set by TouchKey; HandleSwipe ignores every swipe unless this is true.
    /// </summary>
    private bool HoldingKey;
    /// <summary>
    /// True from OpenComplete until CloseComplete, and decides whether a swipe should open or close
    /// the menu.
    /// </summary>
    private bool IsOpen;
    /// <summary>
    /// Set by Open and Close and cleared by their completion callbacks, so swipes made during the
    /// 0.25 s slide are dropped.
    /// </summary>
    private bool Locked;
    /// <summary>
    /// Pooled UI buttons that LoadButton fills by index; an entry whose index falls beyond this
    /// count is not shown.
    /// </summary>
    public List<Button> mActiveButtons;
    public Text Output;

    /// <summary>
    /// Starts false, so the first EmptyPowerUps call fills rather than empties.
    /// </summary>
    private bool mPowerUpsFilled;
    /// <summary>
    /// Starts false, so the first EmptyLives call fills rather than empties.
    /// </summary>
    private bool mLivesFilled;
    public GameObject MainPanel;
    public GameObject ExitButton;
    public Text DeviceID;

    public bool ShowLevelSelect
    {
        // True when no level is loaded or the current level reports the state string "Stopped".
        get { return Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.LevelState == "Stopped"; }
    }

    private string mMusicString
    {
        // Shows the zero-based theme as one-based, e.g. theme 0 gives "Music Theme #1".
        get { return "Music Theme #" + (Game.Instance.MusicTheme + 1); }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        Signal.AddListener<Vector2, Vector2>(SigType.Swipe, HandleSwipe, true);

        // Shifts the panel and exit button by the same distances that Open later slides them back,
        // so an opened menu returns to the original positions.
        MoveBy(MainPanel, new Vector3(360f, 0f, 0f));
        MoveBy(ExitButton, new Vector3(-150f, 0f, 0f));

        LoadButtonsData();

        // Hides and unbinds every pooled button, so nothing shows until Open calls LoadButtons.
        UnLoadButtons();

        return true;
    }

    private void LoadButtonsData()
    {
        _buttons.Clear();
        _buttons.Add(new DebugButtonData("Debug Tiles", ToggleDebugTiles, DebugType.Any));
        _buttons.Add(new DebugButtonData("Tile Editor", ShowTileEditor, DebugType.Game));
        _buttons.Add(new DebugButtonData("Clear Save Data", ClearSaveData, DebugType.Any));
        _buttons.Add(new DebugButtonData("Toggle Retention", ToggleRetentionFrequency, DebugType.Any));
        _buttons.Add(new DebugButtonData("Break Ret Streak", BreakRetentionStreak, DebugType.Any));
        _buttons.Add(new DebugButtonData("Infinite Lives", AddInfLives, DebugType.Any));
        _buttons.Add(new DebugButtonData("Reset Tutorials", ResetTutorials, DebugType.Any));
        _buttons.Add(new DebugButtonData("Fill Moves", FillMoves, DebugType.Game));
        _buttons.Add(new DebugButtonData("Unlock All Levels", UnlockAllLevels, DebugType.Any));
        _buttons.Add(new DebugButtonData("Invite Friends", InviteFriends, DebugType.Any));
        _buttons.Add(new DebugButtonData("Empty/Fill Boosters", EmptyPowerUps, DebugType.Any));
        _buttons.Add(new DebugButtonData("Re Shuffle Board", ReShuffleBoard, DebugType.Game));
        _buttons.Add(new DebugButtonData("Toggle Tutorials", ToggleTutorials, DebugType.Any));
        _buttons.Add(new DebugButtonData("Show Achievements", ShowAchievements, DebugType.Any));
        _buttons.Add(new DebugButtonData("Reset Achievements", ResetAchievements, DebugType.Any));
        // Also refreshes the device ID label, so each call, such as the one in SetGameMusic,
        // rebuilds both the list and the label.
        DeviceID.text = ServerManager.Instance.DeviceID;
    }

    public override void Terminate()
    {
        // Unsubscribes the swipe handler added in Initialize so that a terminated dialog stops
        // receiving swipes.
        Signal.RemoveListener<Vector2, Vector2>(SigType.Swipe, HandleSwipe);
        base.Terminate();
    }

    // Called when dialog manager pushes dialog onto top.
    public override void Enter()
    {
        base.Enter();

        // Entering slides the menu in at once; Entered is reported later, from OpenComplete, when
        // the slide ends.
        Open();
    }

    // Called when a dialog exit has started.
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // No slide-out runs here; the animated path is Close, which removes the dialog when its
        // slide finishes.
        this.Exited();
    }

    public void TouchKey(bool b)
    {
        Logger.Log(b ? "Touched" : "Released", 0, LogTag.Default);
        HoldingKey = b;
    }

    public void SetGameMusic()
    {
        // Cycles through themes 0, 1 and 2: from 2 the increment gives 3, which wraps back to 0.
        Game.Instance.MusicTheme = Game.Instance.MusicTheme + 1;
        if (Game.Instance.MusicTheme > 2)
        {
            Game.Instance.MusicTheme = 0;
        }
        // The new message is placed above the earlier Output text rather than replacing it.
        LoadButtonsData();
        Output.text = mMusicString + "\n" + Output.text;
    }

    // close or open menu
    public void HandleSwipe(Vector2 pos, Vector2 dir)
    {
        if (Locked)
        {
            return;
        }

        Logger.Log("Swiped!", 0, LogTag.Default);

        if (HoldingKey)
        {
            if (IsOpen)
            {
                // A rightward swipe, with a normalized x of 1, closes an open menu; other
                // directions are ignored.
                if (Utils.GetNormalizedDirectionFromVector(dir).x == 1)
                {
                    // close
                    Close();
                }
            }
            else
            {
                // A leftward swipe, with a normalized x of -1, opens a closed menu.
                if (Utils.GetNormalizedDirectionFromVector(dir).x == -1)
                {
                    // open
                    Open();
                }
            }
        }
    }

    private void ResetAchievements()
    {
        LocalNotification.SendDefaultToast("Achievements Reset");
        GameCenterManager.Instance.ResetAchievements();
        // Besides resetting achievements, queues a Default-type test notification through
        // NotificationManager.
        NotificationManager.SetNotification(NotificationType.Default, 1, "BoldMoves",
            "Reset Achievement Test", false);
    }

    private void ShowAchievements()
    {
        LocalNotification.SendCustomToast("Showing Achievements");
        GameCenterManager.Instance.ShowAchievementsUIDefault();
        NotificationManager.SetNotification(NotificationType.ComeBack, 1, "BoldMoves",
            "Show Achievement Test", true);
    }

    private void Open()
    {
        // Buttons are bound before the slide so the panel arrives populated; Locked stays set
        // until OpenComplete clears it.
        LoadButtons();
        Locked = true;
        // The panel and the exit button move in opposite directions over 0.25 s, and only the
        // panel's slide carries a completion callback.
        SlideLeft(MainPanel, 360f, .25f, OpenComplete, 0f, EaseType.EaseOutQuart);
        SlideRight(ExitButton, 150f, .25f, null, 0f, EaseType.EaseOutQuart);
    }

    private void Close()
    {
        Locked = true;
        SlideRight(MainPanel, 360f, .25f, CloseComplete, 0f, EaseType.EaseOutQuart);
        SlideLeft(ExitButton, 150f, .25f, null, 0f, EaseType.EaseOutQuart);
    }

    private void OpenComplete()
    {
        Locked = false;
        IsOpen = true;

        // Reports entry only after the slide ends, because Enter does not call Entered itself.
        this.Entered();
    }

    private void CloseComplete()
    {
        // Clears the listeners LoadButton added, so the next Open does not stack duplicate click
        // handlers on the same slots.
        UnLoadButtons();
        Locked = false;
        IsOpen = false;
        // Removes the dialog by its registered name, so a finished Close is how this menu goes
        // away.
        DialogManager.Instance.Remove("DebugMainMenu");

    }

    private void LoadButtons()
    {
        // The level state picks the filter: no level gives Map, "Playing" gives Game, and any
        // other state gives Any, which shows only Any-tagged entries.
        DebugType currentType;
        if (Game.Instance.CurrentLevel == null)
        {
            currentType = DebugType.Map;
        }
        else if (Game.Instance.CurrentLevel.LevelState == "Playing")
        {
            currentType = DebugType.Game;
        }
        else
        {
            currentType = DebugType.Any;
        }
        // Load all the buttons we wish for current state
        int index = 0;
        // index counts only accepted entries, so the shown buttons pack into consecutive slots.
        // With a level playing, the 3 Game entries and 12 Any entries fill slots 0 to 14; on the
        // map, where the list has no Map entries, only the 12 Any entries appear.
        for (int i = 0; i < _buttons.Count; i++)
        {
            if (_buttons[i].Type == currentType || _buttons[i].Type == DebugType.Any)
            {
                LoadButton(_buttons[i], index);
                index++;
            }
        }
    }

    private void LoadButton(DebugButtonData data, int index)
    {
        // An entry past the pool size is skipped; the pool does not grow.
        if (mActiveButtons.Count <= index)
        {
            //no room?
            return;
        }
        
        mActiveButtons[index].gameObject.SetActive(true);
        // The lambda captures this entry's data, so each slot invokes its own Function; listeners
        // accumulate until UnLoadButtons removes them.
        mActiveButtons[index].onClick.AddListener(() => { data.Function(); });
        // Expects a Text somewhere in the button's children to take the label.
        mActiveButtons[index].gameObject.GetComponentInChildren<Text>().text = data.Label;
    }

    private void UnLoadButtons()
    {
        for (int i = 0; i < mActiveButtons.Count; i++)
        {
            mActiveButtons[i].onClick.RemoveAllListeners();
            mActiveButtons[i].gameObject.SetActive(false);
        }
    }

    public void InviteFriends()
    {
        FacebookManager.Instance.InviteFriend();
    }

    public void ToggleDebugTiles()
    {
        // Tell Game to set each tile to be in Debug mode
        Globals.DebugTiles = !Globals.DebugTiles;
        // Reports the flag's new state after it is flipped.
        Output.text = "Debug Tiles are now " + (Globals.DebugTiles ? "ON" : "OFF");
    }

    public void ToggleRetentionFrequency()
    {
        // Flips the saved multiple-retention-per-day setting and writes it back, and the message
        // reflects the new value.
        var newFrequency = !SaveUtils.MultipleRetentionPerDay();
        SaveUtils.SetMultipleRetentionPerDay(newFrequency);
        Output.text = "Retention is now " + (newFrequency ? "EVERY login." : "ONCE per day.");
    }

    public void BreakRetentionStreak()
    {
        SaveUtils.BreakRetentionStreak();
        Output.text = "Retention streak is broken.";
    }

    private void FBPrompt()
    {
        var imageUrl = "https://cdn.example/public/quote-cards/QuoteCard.png";
        var shareUri = new System.Uri(imageUrl);

        FacebookDelegate<IShareResult> callback = ShareCallback;

        // Posts a feed share with the fixed text and image URI through the Facebook SDK;
        // ShareCallback logs the outcome.
        FB.FeedShare
            (string.Empty, null, string.Empty, "I feel so inspired!", string.Empty,
                shareUri, string.Empty, callback);
    }

    void ShareCallback(IShareResult result)
    {
        Logger.Log("ShareCallback", 1, LogTag.Default);
        // Logs the error when one is present, otherwise the raw result returned by the SDK.
        if (result.Error != null)
        {
            Logger.Log(result.Error, 1, LogTag.Default);
        }
        else
        {
            Logger.Log(result.RawResult, 1, LogTag.Default);
        }
    }

    private void ShowChapterEditor()
    {
        Close();
        DialogManager.Instance.Show("ChapterEditorDialog");
    }

    public void CloseMenu()
    {
        Close();
    }

    public void ShowLevels()
    {
        Close();
        DialogManager.Instance.Show("DebugLevelsUI");
    }

    private void ShowTileEditor()
    {
        Logger.Log("Show Tile Editor", 1, LogTag.Default);
        GameHudController ctrl = DialogManager.Instance.GetDialog<GameHudController>("GameHUD");
        // Without a GameHUD dialog the menu stays open and nothing else happens.
        if (ctrl == null)
        {
            return;
        }

        ctrl.InGameTileEditor();
        Close();
    }

    public void CreateNewLsevel()
    {
        Close();
        // When the game is not stopped, exits to main first and starts the editor 0.5 s later;
        // otherwise starts the editor at once.
        if (Game.Instance.LevelState != "Stopped")
        {
            Game.Instance.ExitToMain();
            Wait.For(0.5f, () => { LevelEditor.Instance.StartUp(true, -1); } );
        }
        else
        {
            LevelEditor.Instance.StartUp(true, -1);
        }
    }

    private void ModifyMap()
    {
        Logger.Log("Modify Map: Currently not Functional", 1, LogTag.Default);
        Close();
    }

    private void ClearSaveData()
    {
        Logger.Log("Clear Save Data", 1, LogTag.Default);
        // Close runs first, so the slide-out has begun before the save is cleared.
        Close();
        SaveLoadManager.Instance.ClearSave();
    }

    public void AutoPlay()
    {
        Close();
        DialogManager.Instance.Show("AutoPlayerSettingsDialog");
    }

    private void FillMoves()
    {
        Logger.Log("Fill Moves", 1, LogTag.Default);
        // Reaches Goals through CurrentLevel without a null check, so this entry is tagged for the
        // Game state.
        Game.Instance.CurrentLevel.Goals.FillMoves();
        Close();
    }

    private void FillPowerUps()
    {
        // set the power ups
        Inventory.Add(RCRID.PowerUpBreak, 5);
        Inventory.Add(RCRID.PowerUpGuess, 5);
        Inventory.Add(RCRID.PowerUpSwap, 5);
        Inventory.Add(RCRID.PowerUpDrag, 5);
        Inventory.Add(RCRID.PowerUpStar, 5);

        Logger.Log("Fill Power Ups", 1, LogTag.Default);
        Close();
    }

    private void FillLives()
    {
        Logger.Log("Fill Lives", 1, LogTag.Default);
        Inventory.Add(RCRID.Life, 5);
        Close();
    }

    private void EmptyPowerUps()
    {
        // Toggles between adding 5 of each of the five power-ups and removing them all: the first
        // call turns the flag from false to true and adds, the second removes.
        mPowerUpsFilled = !mPowerUpsFilled;
        if (!mPowerUpsFilled)
        {
            Inventory.RemoveAll(RCRID.PowerUpBreak);
            Inventory.RemoveAll(RCRID.PowerUpGuess);
            Inventory.RemoveAll(RCRID.PowerUpSwap);
            Inventory.RemoveAll(RCRID.PowerUpDrag);
            Inventory.RemoveAll(RCRID.PowerUpStar);
        }
        else
        {
            Inventory.Add(RCRID.PowerUpBreak, 5);
            Inventory.Add(RCRID.PowerUpGuess, 5);
            Inventory.Add(RCRID.PowerUpSwap, 5);
            Inventory.Add(RCRID.PowerUpDrag, 5);
            Inventory.Add(RCRID.PowerUpStar, 5);
        }

        Output.text = "Boosters are now " + (mPowerUpsFilled ? "FILLED" : "EMPTIED");
    }

    private void EmptyLives()
    {
        // Empties by spending one life at a time until the count is 0, or fills one at a time up
        // to MaxLives rounded to an int, e.g. 4.6 gives 5; a count already at or above that bound
        // is left as it is.
        mLivesFilled = !mLivesFilled;
        if (!mLivesFilled)
        {
            while (Inventory.Instance.CountOf(RCRID.Life) > 0)
            {
                Inventory.Spend(RCRID.Life, 1);
            }
        }
        else
        {
            while (Inventory.Instance.CountOf(RCRID.Life) < Mathf.RoundToInt(Game.Instance.Tuning.Lives.MaxLives))
            {
                Inventory.Add(RCRID.Life, 1);
            }
        }

        Output.text = "Lives are now " + (mLivesFilled ? "FILLED" : "EMPTIED");
    }

    private void ReShuffleBoard()
    {
        Logger.Log("Re Shuffle Board", 1, LogTag.Default);
        Logger.Log("Shuffle", 0, LogTag.Default);
        // The shuffle is requested by broadcasting SigType.NoMoves rather than by calling the
        // board directly.
        Signal.Send(SigType.NoMoves);
        Close();
    }

    private void AccessAllLevels()
    {
        Game.Instance.UnlockAllLevels();
        Close();
    }

    public void ResetTutorials()
    {
        // Clears the retention and retention-break seen flags as well as the tutorial progress.
        Game.Instance.Tutorials.SaveUsedTutorials(true);
        Game.Instance.Tutorials.RefreshTutorials();
        SaveUtils.SetRetentionSeen(false);
        SaveUtils.SetRetBreakSeen(false);
        Close();
    }

    public void TelemetryTest()
    {
        DialogManager.Instance.Show("TelemetryTestUI");
        Close();
    }

    public void EmptyPremiumCurrency()
    {
        // Spends the whole current gem count in one call, leaving zero.
        Inventory.Spend(RCRID.Gem, Inventory.Instance.CountOf(RCRID.Gem));
        Close();
    }

    public void AddInfLives()
    {
        // Adds one unit of InfiniteLifeHours and, unlike FillLives, leaves the menu open.
        Inventory.Add(RCRID.InfiniteLifeHours, 1);
    }

    public void Add10Gems()
    {
        // Without a connection, shows GenericDialog with a message and makes no purchase request.
        if (!NetworkTest.ConnectionTest())
        {
            var generic = DialogManager.Instance.Show<GenericDialogController>("GenericDialog");
            generic.SetData("Cannot connect to server, please check your connection and try again");
            return;
        }
        // Looks up the store item with unique ID 26 and requests it on the Debug spend path; the
        // callback only logs success or the failing result.
        StoreItem store = StoreManager.Instance.GetStoreItemByUniqueID(26);
        PurchaseManager.Instance.RequestPurchase(store, SpendPath.Debug, (requestItem, result) =>
        {
            if (result == PurchaseRequestResult.Success)
            {
                Debug.Log("Able to purchase item: " + requestItem.UniqueName);
            }
            else
            {
                Debug.LogWarning("Unable to buy item: " + requestItem.UniqueName + " Error: " + result);
            }
        });
    }

    public void ToggleTutorials()
    {
        Game.Instance.Tutorials.Toggle();
    }

    public void CompleteCurrentLevel()
    {
        // Unlocks the current level through Game and leaves the menu open.
        Game.Instance.UnlockCurrentLevel();
    }

    public void UnlockAllLevels()
    {
        // Goes through GameUtils, a different path from AccessAllLevels, which calls
        // Game.Instance.UnlockAllLevels and then closes the menu.
        GameUtils.UnlockAllLevels();
    }
}
