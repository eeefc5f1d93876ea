/// <summary>
/// Object that will allow the Tutorial Manager to enable a series of actions that encompass an entire tutorial or cue.
/// Used by the the TutorialManager to start and end tutorials.
/// </summary>

using System.Collections.Generic;
using UnityEngine;


public class TutorialLink
{
    //Objects within the link.
    public ActionGroup Group;
    /// <summary>
    /// The single action set inside Group that each Add method in the Actions region appends to.
    /// </summary>
    public ActionSet Set;
	public TutorialCue StartCue;
	public TutorialCue EndCue;
	/// <summary>
	/// Chain that owns this link; it is told through LinkStarted and LinkComplete, and flagged by
	/// just-in-time cues.
	/// </summary>
	public TutorialChain MyChain;

    //Used for equalizing 'Skip' events
    private bool InProgress = false;
    /// <summary>
    /// True when the level was in the Locked state as Start resumed it, so End or ForceEnd can lock
    /// it again.
    /// </summary>
    private bool IsGameLocked = false;

    //Rewards
    public List<TutorialReward> Rewards = new List<TutorialReward>();

    /// <summary>
    /// Reward entry recorded by AddReward from the first two fields of a six-field argument string.
    /// </summary>
    public class TutorialReward
    {
        public RCRID Type;
        public int Amount;

        public TutorialReward(RCRID type, int amount)
        {
            Type = type;
            Amount = amount;
        }
    }

    //Constructer
    public TutorialLink(TutorialChain group)
    {
        // Each link creates its own action group in the tutorial manager's actions, with one set
        // in it; Cancel removes that group again.
        Group = Game.Instance.Tutorials.Actions.CreateGroup("Tutorial Action ");
        Set = Group.AddActionSet();

        MyChain = group;

        InProgress = false;
    }

    //Sets off the ActionGroup, typically hit as the end cue is initalized.
    private void Start()
    {
        // Example: a level whose LevelState is "Locked" sets IsGameLocked to true and is then
        // resumed for the tutorial; any other state stores false.
        if(Globals.Level != null)
        {
            if(Globals.Level.LevelState == "Locked")
            {
                IsGameLocked = true;
            } else
            {
                IsGameLocked = false;
            }

            Globals.Level.Resume(false, false);
        }

        Logger.Log("START TUTORIAL" , Logger.Level.NONE);
        // Start is bound as the start cue's CueAction, so it runs when that cue fires; EndCue must
        // already be set by then, and the end cue is only initialized once the link has started.
        EndCue.Initialize();
        MyChain.LinkStarted();
        InProgress = true;
        Group.Play();
    }

    //Ends the actions in the group.
    public void End()
    {
        Logger.Log("END TUTORIAL " , Logger.Level.NONE);

        // Restores the lock recorded at Start and clears the flag, so a later end does not lock
        // again.
        if(IsGameLocked)
        {
            Globals.Level.Lock();
            IsGameLocked = false;
        }

        // End is bound as the end cue's CueAction and is also called by Cancel; it ends the
        // group's actions, then reports completion to the chain.
        Group.EndActionsInGroup();
        MyChain.LinkComplete();
        InProgress = false;
    }

    //Used for breaking out of a chain if an outside action forces the tutorials to end.
    //This happens in TutorialChain when 'Skip' is used.
    public void ForceEnd()
    {
        Logger.Log("FORCE END TUTORIAL ", Logger.Level.NONE);

        //Ensure that End events are not repeated when stopping this.
        if(InProgress)
        {
            // Inside the InProgress guard, the lock restore and the group shutdown run at most
            // once per start; unlike End, the chain is not told that the link completed.
            if(IsGameLocked)
            {
                Globals.Level.Lock();
                IsGameLocked = false;
            }

            Group.EndActionsInGroup();
            StartCue.Terminate();
            EndCue.Terminate();
            InProgress = false;
        }

        //Edge Cases
        StartCue.Terminate();
        // Both cues are terminated again outside the guard, so a link that never started still has
        // its cues stopped.
        EndCue.Terminate();
    }

    //Cancels the tutorial for good.
    public void Cancel()
    {
        //If we have already started, we should close out nicely.
        if(InProgress)
        {
            // A started link finishes through End, which restores the lock and calls LinkComplete
            // on the chain before the cues are terminated.
            End();
        }

        StartCue.Terminate();
        EndCue.Terminate();

        // The group is removed only if the actions collection still holds it.
        if(Game.Instance.Tutorials.Actions.ContainsGroup(Group))
        {
            Game.Instance.Tutorials.Actions.RemoveGroup(Group);
        }
    }
    #region Cue Factories
    public void AddStartCue(SigType signal, string dataString)
	{
		AddCue(true, signal, dataString);
	}

	public void AddEndCue(SigType signal, string dataString)
	{
		AddCue(false, signal, dataString);
	}

	/// <summary>
	/// Builds the cue for the signal from the data string and binds it to Start or End; calling it
	/// again for the same side replaces the earlier cue.
	/// </summary>
	public void AddCue(bool start, SigType signal, string dataString)
	{
		TutorialCue cue = null;

		switch(signal)
		{
			case SigType.StartLevel:
				cue = new TutorialCueLevelStart(dataString);
				break;
			case SigType.LevelReady:
				cue = new TutorialCueLevelReady(dataString);
				break;
			case SigType.TouchDown:
				cue = new TutorialCueTouchDown(dataString);
				break;
            case SigType.BoardSettled:
                cue = new TutorialCueBoardSettled(dataString);
                break;
            case SigType.MapLoaded:
				cue = new TutorialCueMapLoaded(dataString);
				break;
			case SigType.LetterGuess:
				cue = new TutorialCueLetterGuess(dataString);
				break;
			case SigType.UseBooster:
				cue = new TutorialCueUseBooster(dataString);
				break;
            case SigType.EndBooster:
                cue = new TutorialCueEndBooster(dataString);
				break;
            case SigType.TileSelect:
                cue = new TutorialCueTileSelect(dataString);
                break;
            case SigType.Swap:
                cue = new TutorialCueSwap(dataString);
                break;
			case SigType.Match3ObjectivesMet:
                cue = new TutorialMatch3ObjectivesMet(dataString);
				break;
			case SigType.SolvePhraseSelected:
				cue = new TutorialCueSolveSelect(dataString);
				break;
			case SigType.MapShowcaseHardLevel:
				cue = new TutorialCueMapDifficultLevel(dataString);
				break;
			case SigType.MapShowcaseSpeedLevel:
				cue = new TutorialCueMapSpeedLevel(dataString);
				break;
            case SigType.GuessHudEntered:
                cue = new TutorialCueGuessHudEnter(dataString);
                break;
            case SigType.JustInTimeTutorial:
                cue = new TutorialCueJustInTime(dataString);
                // A just-in-time cue also marks the owning chain as just-in-time and copies the
                // cue's TestType onto it.
                MyChain.JustInTimeType = ((TutorialCueJustInTime)cue).TestType;
                MyChain.IsJustInTime = true;
                break;
        }

		if(start)
		{
			cue.CueAction = Start;
			StartCue = cue;
        }
		else
		{
			cue.CueAction = End;
			EndCue = cue;
		}
	}

	public void AddStartCue(string time)
	{
		AddCue(true, time);
	}

	public void AddEndCue(string time)
	{
		AddCue(false, time);
	}

	public void AddCue(bool start, string time)
	{
        // Timer cues are built from the time string alone and are bound the same way as signal
        // cues.
        TutorialCue cue = new TutorialCueTimer(time);

		if(start)
		{
			cue.CueAction = Start;
			StartCue = cue;
		}
		else
		{
			cue.CueAction = End;
			EndCue = cue;
		}
	}
    #endregion
    #region Actions

    public void AddAlert(string text)
    {
        TutorialAlertAction action = new TutorialAlertAction(text);
        // Each action helper builds its action from the raw or parsed args and appends it to the
        // one Set.
        Set.AddAction(action);
    }

    public void AddHighlight(string args)
    {
        // Comma-separated ints; for example "12,13" becomes [12, 13].
        List<int> indices = GetIntList(args);

        TutorialHighlightAction action = new TutorialHighlightAction(indices);
        Set.AddAction(action);
    }

    public void AddBonusTileHighlight(string args)
    {
        List<BoostType> boosts = GetBoostTypeList(args);
        TutorialTileHighlightAction action = new TutorialTileHighlightAction(boosts);
        Set.AddAction(action);
    }

    public void AddNormalTileHighlight(string args)
    {
        List<GameTileType> tiles = GetTileTypeList(args);
        TutorialNormalTileHighlightAction action = new TutorialNormalTileHighlightAction(tiles);
        Set.AddAction(action);
    }

    public void AddInteractable(string args)
    {
        List<int> indices = GetIntList(args);
        // The index list is passed unchanged, and TutorialInteractableAction only accepts exactly
        // two entries.
        TutorialInteractableAction action = new TutorialInteractableAction(indices);
        Set.AddAction(action);
    }

    public void AddGameLock()
    {
        TutorialLockGameAction action = new TutorialLockGameAction();
        Set.AddAction(action);
    }

    public void AddImageAlert(string args)
    {
        TutorialImageAlertAction action = new TutorialImageAlertAction(args);
        Set.AddAction(action);
    }

    public void AddUIInteractable(string args)
    {
        TutorialUIInteractableAction action = new TutorialUIInteractableAction(args);
        Set.AddAction(action);
    }

    public void AddAreaHighlight(string args)
    {
        TutorialAreaHighlightAction action = new TutorialAreaHighlightAction(args);
        Set.AddAction(action);
    }

    public void AddBoosterHighlight(string args)
    {
        List<int> indices = GetIntList(args);
        TutorialBoosterAction action = new TutorialBoosterAction(indices);
        Set.AddAction(action);
    }

    public void AddReward(string args)
    {
        // The reward action gets this link and the full args. Separately, args with exactly six
        // semicolon fields add a TutorialReward with field 0 as the RCRID and field 1 as the
        // amount, so a second field of "50" records 50. Any other field count adds the action with
        // no reward entry.
        TutorialRewardAction action = new TutorialRewardAction(this, args);

        string[] argSplit = args.Split(';');
        if (argSplit.Length == 6)
        {
            RCRID rcrid = Utils.ParseEnum<RCRID>(argSplit[0]);
            int amount = Utils.StringToInt(argSplit[1]);
            Rewards.Add(new TutorialReward(rcrid, amount));
        }
        Set.AddAction(action);
    }

    public void AddSolveHighlight(string args)
    {
        TutorialSolveHighlightAction action = new TutorialSolveHighlightAction(args);
        Set.AddAction(action);
    }

    #endregion

    #region SupportFunctions

    private List<int> GetIntList(string args)
    {
        // Splits on commas and converts each piece with Utils.StringToInt, giving one entry per
        // piece.
        string[] indexStrings = args.Split(',');
        List<int> indices = new List<int>();

        for (int i = 0; i < indexStrings.Length; ++i)
        {
            indices.Add(Utils.StringToInt(indexStrings[i]));
        }

        return indices;
    }

    private List<BoostType> GetBoostTypeList(string args)
    {
        // Boost and tile type lists split on semicolons, unlike GetIntList, and parse each piece
        // with Utils.ParseEnum.
        string[] boostStrings = args.Split(';');
        List<BoostType> boosts = new List<BoostType>();

        for(int i = 0; i < boostStrings.Length; ++i)
        {
            boosts.Add(Utils.ParseEnum<BoostType>(boostStrings[i]));
        }

        return boosts;
    }

    private List<GameTileType> GetTileTypeList(string args)
    {
        string[] tileStrings = args.Split(';');
        List<GameTileType> tiles = new List<GameTileType>();

        for(int i = 0; i < tileStrings.Length; ++i)
        {
            tiles.Add(Utils.ParseEnum<GameTileType>(tileStrings[i]));
        }

        return tiles;
    }
    #endregion
}
