/*
 * Owns every tutorial chain, loads the chains from data, restores and saves how often each has
 * run, and tracks the action currently shown for each action type. Initialize creates the tutorial
 * container. Parse loads chains and progress, and Setup activates the chains and hooks the
 * just-in-time listeners; both of these do nothing unless Enabled is true. Just-in-time chains are
 * triggered in two stages: signal listeners queue a priority for each kind during play, and once
 * the board settles the highest unplayed priority is announced through a JustInTimeTutorial
 * signal. Only one chain may be active at a time, and the level's goals and transition sequencer
 * are paused while it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager
{
    public enum TutorialActionType
    {
        Alert,
        Highlight,
        BoostTileHighlight,
        TileTypeHighlight,
        Interactable,
        UIHighlight,
        GameLock,
        ImageAlert,
        AreaHighlight,
        BoosterHighlight,
        Reward,
        SolveHighlight
    }

    public ActionManager Actions;

    private TutorialChain mActiveTutorial;
    /// <summary>
    /// Kinds queued since the last evaluation, each mapped to its fixed priority, where higher
    /// wins; emptied when DetermineJustInTimePriority picks from it or when the level completes.
    /// </summary>
    private Dictionary<JustInTime, int> mJustInTimePriority = new Dictionary<JustInTime, int>();
    private List<TutorialChain> mTutorials = new List<TutorialChain>();
    /// <summary>
    /// At most one action per type; RegisterAction replaces any earlier one.
    /// </summary>
    public Dictionary<TutorialActionType, BaseAction> CurrentActions = new Dictionary<TutorialActionType, BaseAction>();
    private TutorialsContainer mTutorialsContainer;

    private bool mActive;

    public Dictionary<string, string> ToolTips;

    public bool Enabled;

    public TutorialManager(ActionManager actions)
    {
        Actions = actions;
    }

    public bool IsActive
    {
        get { return mActive; }
        set
        {
            mActive = value;
            // Leaving tutorial mode shows the HUD again if an action hid it; the game is told of
            // every change, whether on or off.
            if(GameHUDHidden && !mActive)
            {
                GameHUDHidden = false;
                DialogManager.Instance.Show("GameHUD", (System.Action)null);
            }
            Globals.Game.HandleTutorialTransition(mActive);
        }
    }

    public bool HighlightActive
    {
        get;
        set;
    }

    public bool InteractablesActive
    {
        get;
        set;
    }

    public bool GameLocked
    {
        get;
        set;
    }

    public bool GameHUDHidden
    {
        get;
        set;
    }

    public bool ShowSkip
    {
        get;
        set;
    }

    public Transform CanvasContainer
    {
        get { return mTutorialsContainer.UICanvas.transform; }
    }

    public GameObject CameraContainer
    {
        get { return mTutorialsContainer.Camera; }
    }

    /// <summary>
    /// Read by IsHighlighted and IsInteractable to restrict board indices while the matching flag
    /// is on.
    /// </summary>
    public TutorialHighlightAction CurrentHighlight;
    public TutorialInteractableAction CurrentInteractables;

    public void Initialize()
    {
        CreateTutorialsContainer();
        Enabled = true;
    }

    public void Parse()
    {
        if (Enabled)
        {
            LoadTutorials();
            LoadProgress();
        }
    }

    public void Setup()
    {
        if (Enabled)
        {
            ActivateTutorials();
            SetupJustInTimes();
        }
    }

    public void Terminate()
    {
        RemoveAllJustInTimeListeners();
    }

    /// <summary>
    /// Only just-in-time chains that have never run get a listener, and the BoardSettled evaluator
    /// is added only if at least one listener was hooked.
    /// </summary>
    private void SetupJustInTimes()
    {
        int hookCount = 0;
        for(int i = 0; i < mTutorials.Count; ++i)
        {
            if(mTutorials[i].IsJustInTime)
            {
                if(mTutorials[i].RunCount <= 0)
                {
                    switch(mTutorials[i].JustInTimeType)
                    {
                        case JustInTime.Bomb:
                            Signal.AddListener<MatchGroup>(SigType.MatchGroup, ListenForBomb, true);
                            ++hookCount;
                            break;
                        case JustInTime.Cross:
                            Signal.AddListener<MatchGroup>(SigType.MatchGroup, ListenForCross, true);
                            ++hookCount;
                            break;
                        case JustInTime.Purge:
                             Signal.AddListener<MatchGroup>(SigType.MatchGroup, ListenForPurge, true);
                             ++hookCount;
                            break;
                        case JustInTime.UnlockSolve:
                            Signal.AddListener(SigType.Match3ObjectivesMet, ListenForUnlock, true);
                            ++hookCount;
                            break;
                        case JustInTime.LowMoves:
                            Signal.AddListener<Move>(SigType.Move, ListenForLowMoves, true);
                            ++hookCount;
                            break;
                        case JustInTime.IceDamage:
                            Signal.AddListener(SigType.IceDamage, ListenForIceDamage, true);
                            ++hookCount;
                            break;
                        default:
                            Logger.Log("Error! No setup for the " + mTutorials[i].JustInTimeType.ToString() + " Just-in-time tutorial!", 2, LogTag.Default);
                            break;
                    }
                }
            }
        }
        if(hookCount > 0)
        {
            Signal.AddListener(SigType.BoardSettled, DetermineJustInTimePriority, true);
        }
    }

    /// <summary>
    /// Detaches the listeners of all six just-in-time kinds.
    /// </summary>
    private void RemoveAllJustInTimeListeners()
    {
        Signal.RemoveListener<Move>(SigType.Move, ListenForLowMoves);
        Signal.RemoveListener(SigType.Match3ObjectivesMet, ListenForUnlock);
        Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForPurge);
        Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForCross);
        Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForBomb);
        Signal.RemoveListener(SigType.IceDamage, ListenForIceDamage);
    }

    private void DetermineJustInTimePriority()
    {
        // Evaluation happens only while the level is playing; otherwise the queued kinds are kept
        // for a later settle.
        if (Game.Instance.CurrentLevel.LevelState != "Playing")
        {
            return;
        }
        // Placeholder that is used only once a positive priority has been found.
        JustInTime highestPriority = JustInTime.Bomb;
        int priorityVal = 0;

        // A zero priority aborts the evaluation and leaves the queue as it is.
        if (mJustInTimePriority.ContainsValue(0))
        {
            Logger.Log("Error! Do not set justintime priority value to zero!", 3, LogTag.Default);
            return;
        }

        // Picks the highest priority whose chain has a RunCount of exactly zero: with Bomb 30 and
        // Cross 40 queued and both unplayed, Cross wins.
        foreach(JustInTime j in mJustInTimePriority.Keys)
        {
            if(mJustInTimePriority[j] > priorityVal && GetJustInTime(j).RunCount == 0)
            {
                highestPriority = j;
                priorityVal = mJustInTimePriority[j];
            }
        }
        // The queue is cleared before acting, so the kinds that lost are dropped and must be
        // queued again by a later match or event.
        mJustInTimePriority.Clear();
        if(priorityVal > 0)
        {
            //Cleanup listeners
            //send signal
            switch (highestPriority)
            {
                case JustInTime.IceDamage:
                    Signal.RemoveListener(SigType.IceDamage, ListenForIceDamage);
                    break;
                case JustInTime.Bomb:
                    // A boost kind is announced only if such a boost is still on the grid. If none
                    // is, the method returns with the listener still attached, so a later match
                    // can queue the kind again.
                    if(Globals.Grid.GetIndicesOfBoostType(BoostType.Bomb).Count == 0)
                    {
                        return;
                    }
                    Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForBomb);
                    break;
                case JustInTime.Cross:
                    if (Globals.Grid.GetIndicesOfBoostType(BoostType.Cross).Count == 0)
                    {
                        return;
                    }
                    Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForCross);
                    break;
                case JustInTime.Purge:
                    if (Globals.Grid.GetIndicesOfBoostType(BoostType.ColorPurge).Count == 0)
                    {
                        return;
                    }
                    Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ListenForPurge);
                    break;
                case JustInTime.UnlockSolve:
                    Signal.RemoveListener(SigType.Match3ObjectivesMet, ListenForUnlock);
                    break;
                case JustInTime.LowMoves:
                    Signal.RemoveListener<Move>(SigType.Move, ListenForLowMoves);
                    break;
                default:
                    Logger.Log("Error! No destructor for " + highestPriority.ToString() + " just-in-time tutorial!", 3, LogTag.Default);
                    break;
            }
            // Sent only after the chosen kind's listener has been removed, so that kind is not
            // queued again.
            Signal.Send<JustInTime>(SigType.JustInTimeTutorial, highestPriority);
        }
    }

    public void ClearJustInTimesOnLevelComplete()
    {
        mJustInTimePriority.Clear();
    }

    /// <summary>
    /// Returns the first chain with this just-in-time type; when none matches it returns a newly
    /// constructed chain instead of null.
    /// </summary>
    public TutorialChain GetJustInTime(JustInTime type)
    {
        for(int i = 0; i < mTutorials.Count; ++i)
        {
            if(mTutorials[i].JustInTimeType == type)
            {
                return mTutorials[i];
            }
        }
            return new TutorialChain();
    }

    private void ListenForBomb(MatchGroup m)
    {
        for (int i = 0; i < m.Awards.Count; ++i)
        {
            // Priorities are LowMoves 10, Bomb 30, Cross 40, Purge 50, IceDamage 55 and
            // UnlockSolve 60. Here an L-shaped match award queues Bomb once per evaluation.
            if (m.Awards[i].MatchType == MatchType.ShapeL && !mJustInTimePriority.ContainsKey(JustInTime.Bomb))
            {
                mJustInTimePriority.Add(JustInTime.Bomb, 30);
            }
        }
    }

    private void ListenForCross(MatchGroup m)
    {
        for (int i = 0; i < m.Awards.Count; ++i)
        {
            // Horizontal or vertical T-shaped awards queue Cross.
            if (m.Awards[i].MatchType == MatchType.HorzT || m.Awards[i].MatchType == MatchType.VertT)
            {
                if (!mJustInTimePriority.ContainsKey(JustInTime.Cross))
                {
                    mJustInTimePriority.Add(JustInTime.Cross, 40);
                }
            }
        }
    }

    private void ListenForPurge(MatchGroup m)
    {
        for (int i = 0; i < m.Awards.Count; ++i)
        {
            // Five-in-a-row awards, horizontal or vertical, queue Purge.
            if (m.Awards[i].MatchType == MatchType.HFive || m.Awards[i].MatchType == MatchType.VFive)
            {
                if (!mJustInTimePriority.ContainsKey(JustInTime.Purge))
                {
                    mJustInTimePriority.Add(JustInTime.Purge, 50);
                }
            }
        }
    }

    private void ListenForUnlock()
    {
        if (!mJustInTimePriority.ContainsKey(JustInTime.UnlockSolve))
        {
            mJustInTimePriority.Add(JustInTime.UnlockSolve, 60);
        }
    }

    private void ListenForLowMoves(Move toSatisfy)
    {
        // Queued only when five or fewer moves remain, the level comes after the first in the
        // ultimate level order, the level is not in Speed mode and LowMoves is not already queued.
        if (Game.Instance.CurrentLevel.Goals.MovesRemaining <= 5 
            && Game.Instance.GetUltimateLevelOrder(Game.Instance.CurrentLevel.Data.ID) > 1
            && mJustInTimePriority.ContainsKey(JustInTime.LowMoves) == false
            && Game.Instance.CurrentLevel.Data.Mode != LevelModeType.Speed)
        {
            mJustInTimePriority.Add(JustInTime.LowMoves, 10);
        }
    }

    private void ListenForIceDamage()
    {
        if(!mJustInTimePriority.ContainsKey(JustInTime.IceDamage))
        {
            mJustInTimePriority.Add(JustInTime.IceDamage, 55);
        }
    }

    public void SetActiveTutorial(TutorialChain chain)
    {
        // Calling again with the same chain is allowed; a different chain is refused while one is
        // active.
        if(mActiveTutorial != null && mActiveTutorial != chain)
        {
            Logger.Log("Error! Another TutorialChain is already in progress!!", 3, LogTag.Default);
            return;
        }
        mActiveTutorial = chain;
        // The sequencer and goals stay paused until FinishActiveTutorial resumes them.
        Game.Instance.LevelTransitionActions.PauseSequencer();
        Game.Instance.CurrentLevel.Goals.Pause();
        DialogManager.Instance.Show("TutorialSkipDialog", (System.Action)null);
    }

    public void FinishActiveTutorial()
    {
        // Reverses SetActiveTutorial: resumes the sequencer and goals, clears the active chain,
        // resumes the level and removes the skip dialog.
        Game.Instance.LevelTransitionActions.ResumeSequencer();
        Game.Instance.CurrentLevel.Goals.UnPause();
        mActiveTutorial = null;
        Game.Instance.CurrentLevel.Resume(true, false);
        DialogManager.Instance.Remove("TutorialSkipDialog", null);
    }

    public void Toggle()
    {
        Enabled = !Enabled;
        if(Enabled)
        {
            Logger.Log("Tutorials are now Enabled.", 2, LogTag.Default);
        }
        else
        { 
            Logger.Log("Tutorials are now Disabled.", 2, LogTag.Default);
        }
    }

    public void LoadProgress()
    {
        // Old progress is converted once. When the conversion succeeds it has already set the
        // RunCounts and saved them, so nothing more is read here.
        if(!SaveUtils.GetHasConvertedTutorialSave())
        {
            //load the old dynamic file, do the conversion
            if(ConvertProgressToStatic())
            {
                //done.
                return;
            }
        }
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
        if (file == null)
        {
            return;
        }
        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("TutorialViews", false);
        if (record == null)
        {
            return;
        }

        for (int i = 0; i < mTutorials.Count; ++i)
        {
            // Each chain's RunCount is read from the field named "Tutorial_" plus its GUID, the
            // same key SaveUsedTutorials writes.
            SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Tutorial_" + mTutorials[i].GUID.ToString(), true);
            if (field.Integer > 0)
            {
                Logger.Log(string.Empty, 0, LogTag.Default);
            }
            mTutorials[i].RunCount = field.Integer;
        }
    }

    private bool ConvertProgressToStatic()
    {
        // The converted flag is set before anything is read, so the conversion is tried once even
        // if the old file or its records are missing.
        SaveUtils.SetHasConvertedTutorialSave();
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        if (file == null)
        {
            return false;
        }

        SaveLoadManager.SaveLoadRecord convertRecord = file.GetSaveLoadRecord("UsedTutorials", false);
        if (convertRecord == null)
        {
            return false;
        }
        SaveLoadManager.SaveLoadField convertField = convertRecord.GetSaveLoadField("GUIDs", false);
        if (convertField == null)
        {
            return false;
        }
        // The old GUIDs field holds a count followed by that many pairs of GUID and run count;
        // each pair is matched to the loaded chains by GUID.
        System.IO.BinaryReader reader = convertField.BeginStreamRead();
        int count = StringUtils.ReadIntFromBinary(reader);
        for (int i = 0; i < count; ++i)
        {
            int guid = StringUtils.ReadIntFromBinary(reader);
            int useCount = StringUtils.ReadIntFromBinary(reader);

            for (int k = 0; k < mTutorials.Count; ++k)
            {
                if (mTutorials[k].GUID == guid)
                {
                    mTutorials[k].RunCount = useCount;
                }
            }
        }

        // Just-in-time chains then take their run count from a boolean stored under the enum name
        // of their kind: true gives 1 and false gives 0, replacing any count read above.
        SaveLoadManager.SaveLoadRecord justInTimeRecord = file.GetSaveLoadRecord("TutorialSeen", true);
        for (int i = 0; i < mTutorials.Count; ++i)
        {
            if (mTutorials[i].IsJustInTime)
            {
                JustInTime type = mTutorials[i].JustInTimeType;
                SaveLoadManager.SaveLoadField field = justInTimeRecord.GetSaveLoadField(type.ToString(), true);
                mTutorials[i].RunCount = field.Boolean ? 1 : 0;
            }
        }


        // The converted counts are written to the static file, so later loads read them from
        // there.
        SaveUsedTutorials();

        return true;
    }

    public void SaveUsedTutorials(bool reset = false)
    {
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
        if (file == null)
        {
            return;
        }

        // Writes every chain's run count under the "Tutorial_" plus GUID key that LoadProgress
        // reads, then requests a save.
        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("TutorialViews", true);
        for(int i = 0; i < mTutorials.Count; ++i)
        {
            SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Tutorial_" + mTutorials[i].GUID.ToString(), true);
            field.Integer = mTutorials[i].RunCount;
        }
        SaveLoadManager.Instance.RequestSave();
    }

    public void SkipCurrentTutorial()
    {
        HighlightActive = false;
        InteractablesActive = false;
        GameLocked = false;
        // Clears the gating flags before skipping so the board is not left restricted; a chain
        // must be in progress, because mActiveTutorial is used without a check.
        mActiveTutorial.SkipToEnd();
    }

    private void CreateTutorialsContainer()
    {
        GameObject p = ResourceManager.Create("Tutorials");
        // Detached from any parent, so the container sits at the scene root.
        p.transform.parent = null;
        mTutorialsContainer = p.GetComponent<TutorialsContainer>();
        mTutorialsContainer.Initialize();
    }

    public void CameraSwitch(bool on)
    {
        mTutorialsContainer.CameraSwitch(on);
    }

    public void UISwitch(bool on)
    {
        // Does nothing if the container was never created.
        if (mTutorialsContainer == null)
        {
            return;
        }
        mTutorialsContainer.UISwitch(on);
    }

    public void RefreshTutorials()
    {
        // Existing chains are cancelled and dropped before reloading, so no chain is held twice.
        for (int i = 0; i < mTutorials.Count; i++)
        {
            mTutorials[i].Cancel();
        }
        mTutorials.Clear();

        if (mTutorialsContainer == null)
        {
            CreateTutorialsContainer();
        }
        LoadTutorials();
        LoadProgress();
        ActivateTutorials();
    }

    public void ResetTutorialProgress()
    {
        // Zeroes every run count, saves the counts and reactivates the chains so they can run
        // again.
        for (int i = 0; i < mTutorials.Count; ++i)
        {
            mTutorials[i].RunCount = 0;
        }
        SaveUsedTutorials();
        ActivateTutorials();
    }

    public void RegisterAction(TutorialActionType t, BaseAction a)
    {
        if (CurrentActions.ContainsKey(t))
        {
            CurrentActions[t] = a;
        }
        else
        {
            CurrentActions.Add(t, a);
        }
    }

    public void UnregisterAction(TutorialActionType t)
    {
        if (CurrentActions.ContainsKey(t))
        {
            CurrentActions.Remove(t);
        }
    }

    /// <summary>
    /// Returns null when no action is registered for the type or when the registered action is not
    /// a T.
    /// </summary>
    public T GetCurrentAction<T>(TutorialActionType t) where T : class
    {
        if (CurrentActions.ContainsKey(t))
        {
            return CurrentActions[t] as T;
        }
        return null;
    }

    /// <summary>
    /// Returns null when no chain has this GUID, unlike GetJustInTime.
    /// </summary>
    public TutorialChain GetTutorial(int id)
    {
        for (int i = 0; i < mTutorials.Count; ++i)
        {
            if (mTutorials[i].GUID == id)
            {
                return mTutorials[i];
            }
        }

        return null;
    }

    public bool IsHighlighted(int index)
    {
        // With no highlight active every index counts as highlighted; otherwise only the indices
        // in CurrentHighlight do.
        if (!HighlightActive || CurrentHighlight == null)
        {
            return true;
        }
        if (CurrentHighlight.Contains(index))
        {
            return true;
        }
        return false;
    }

    public bool IsInteractable(int index)
    {
        // Interactables follow the same rule: any index is allowed unless InteractablesActive is
        // on and a current action exists.
        if (!InteractablesActive || CurrentInteractables == null)
        {
            return true;
        }
        if (CurrentInteractables.Contains(index))
        {
            return true;
        }
        return false;
    }

    #region Loading Methods

    private bool LoadTutorials()
    {
        // Returns false and loads nothing if the tutorials data is missing; ToolTips is replaced
        // only when loading succeeds.
        TutorialsData d = DataManager.Instance.GetData<TutorialsData>(DataType.Tutorials, "x");
        if (d == null)
        {
            return false;
        }

        for (int i = 0; i < d.Tutorials.Count; ++i)
        {
            mTutorials.Add(LoadTutorialChain(d.Tutorials[i]));
        }

        ToolTips = d.ToolTips;
        return true;
    }

    /// <summary>
    /// Creates a new Tutorial Chain based on the given data.
    /// </summary>
    private TutorialChain LoadTutorialChain(TutorialChainData chainData)
    {
        // Max is parsed from text with 1 passed as the fallback. Each link is built with this
        // chain, so the link can reach the chain later.
        TutorialChain retVal = new TutorialChain(chainData.ID, chainData.Name, Utils.StringToInt(chainData.Max, 1));
        
        for (int i = 0; i < chainData.Links.Count; ++i)
        {
            retVal.AddLink(LoadTutorialLink(chainData.Links[i], retVal));
        }
        return retVal;
    }

    private TutorialLink LoadTutorialLink(TutorialLinkData linkData, TutorialChain chain)
    {
        TutorialLink retVal = new TutorialLink(chain);
        // A signal named "Time" makes a cue from the condition alone; any other name is parsed as
        // a SigType.
        if (linkData.StartSignal == "Time")
        {
            retVal.AddStartCue(linkData.StartCondition);
        }
        else
        {
            SigType startType = Utils.ParseEnum<SigType>(linkData.StartSignal, true);
            retVal.AddStartCue(startType, linkData.StartCondition);
        }

        if (linkData.EndSignal == "Time")
        {
            retVal.AddEndCue(linkData.EndCondition);
        }
        else
        {
            SigType endType = Utils.ParseEnum<SigType>(linkData.EndSignal, true);
            retVal.AddEndCue(endType, linkData.EndCondition);
        }

        for (int i = 0; i < linkData.Actions.Count; ++i)
        {
            // Each action type maps to one Add call: TileTypeHighlight builds a normal tile
            // highlight, UIHighlight a UI interactable and BoostTileHighlight a bonus tile
            // highlight.
            TutorialActionType t = Utils.ParseEnum<TutorialActionType>(linkData.Actions[i].Type, true);
            switch (t)
            {
                case TutorialActionType.Alert:
                    retVal.AddAlert(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.Highlight:
                    retVal.AddHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.BoostTileHighlight:
                    retVal.AddBonusTileHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.TileTypeHighlight:
                    retVal.AddNormalTileHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.GameLock:
                    retVal.AddGameLock();
                    break;
                case TutorialActionType.Interactable:
                    retVal.AddInteractable(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.ImageAlert:
                    retVal.AddImageAlert(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.UIHighlight:
                    retVal.AddUIInteractable(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.AreaHighlight:
                    retVal.AddAreaHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.BoosterHighlight:
                    retVal.AddBoosterHighlight(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.Reward:
                    retVal.AddReward(linkData.Actions[i].Args);
                    break;
                case TutorialActionType.SolveHighlight:
                    retVal.AddSolveHighlight(linkData.Actions[i].Args);
                    break;
                default:
                    Logger.Log("Error! Tutorial Links not set up to cover this tutorial Action type!", 3, LogTag.Default);
                    break;
            }
        }
        return retVal;
    }

    public void ActivateTutorials()
    {
        for(int i = 0; i < mTutorials.Count; ++i)
        {
            // Activates every loaded chain; Setup, RefreshTutorials and ResetTutorialProgress all
            // call this.
            mTutorials[i].Activate();
        }
    }

    #endregion 
}
