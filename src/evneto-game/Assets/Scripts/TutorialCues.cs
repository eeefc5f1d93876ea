/*
 * Tutorial cues are small triggers that each wait for one game event (a Signal, a settled board or
 * a timer) and then run the CueAction delegate assigned by their owner. The usual order is:
 * construct with the data string, assign CueAction, then call Initialize, which parses the data
 * where needed and subscribes a handler. Several Initialize methods return false while CueAction
 * is still null, so CueAction must be set first. When the event is accepted, DoAction unsubscribes
 * through Terminate and then invokes CueAction. If EarlyTerminate was set beforehand, DoAction
 * only unsubscribes.
 */
using UnityEngine;
using System;

public abstract class TutorialCue
{
    /// <summary>
    /// Holds the text given to the constructor. For cues that test the event, an empty value means
    /// no test.
    /// </summary>
    protected string DataString;
    /// <summary>
    /// When true, the handler fires only if the event's argument equals the parsed value. When
    /// false, any occurrence fires.
    /// </summary>
    protected bool RequireTest;
    /// <summary>
    /// Set by the owner (or by the timer cue's Terminate) to cancel a cue that is still waiting.
    /// DoAction then removes the listener without running CueAction.
    /// </summary>
    public bool EarlyTerminate;

    //events
    public System.Action CueAction;

    protected TutorialCue()
    {
    }

    //public methods
    public abstract bool Initialize();
    public abstract void Terminate();
    public abstract bool ParseDataString(string s);
    public abstract void DoAction();
    
}

//level start event cue

public class TutorialCueLevelStart : TutorialCue
{
    /// <summary>
    /// Level id to match. It is read only when RequireTest is true.
    /// </summary>
    public long Test;

    public TutorialCueLevelStart(string s)
    {
        DataString = s;
    }

    /// <summary>
    /// Both the parse and the CueAction check must pass before the listener is added. On failure
    /// the cue never subscribes.
    /// </summary>
    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log( "Unable to Parse Tutorial Test Data: " + DataString + " to float.", Logger.Level.ERROR);
            return false;
        }

        Signal.AddListener<long>(SigType.StartLevel, HandleLevelStarted);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<long>(SigType.StartLevel, HandleLevelStarted);
    }

    public void HandleLevelStarted(long levelId)
    {
        
        // Events are ignored while tutorials are disabled, and the cue stays subscribed for a
        // later level start.
        if(!Game.Instance.Tutorials.Enabled)
        {
            return;
        }

        if(!RequireTest)
        {
            DoAction();
            return;
        }

        // Example: data "12" makes only a StartLevel signal for level 12 fire. Level 13 is ignored
        // and the cue keeps listening.
        if(Test == levelId)
        {
            DoAction();
            return;
        }
    }

    public override bool ParseDataString(string s)
    {
        // Null or empty data turns the test off, so the next level start of any id fires the cue.
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }

        try
        {
            // Text that is not a whole number, such as "1.5", raises FormatException. Text beyond
            // the Int64 range raises OverflowException. Either case returns false and leaves
            // RequireTest unchanged.
            Test = Convert.ToInt64(DataString);
        }
        catch(OverflowException)
        {
            Logger.Log(DataString + " is outside the range of the Int64 type.", Logger.Level.ERROR);
            return false;
        }
        catch(FormatException)
        {
            Logger.Log(DataString + " is not formatted correctly for a long.", Logger.Level.ERROR);
            return false;
        }

        RequireTest = true;

        return true;
    }

    public override void DoAction()
    {
        // Both branches unsubscribe. EarlyTerminate only decides whether CueAction runs.
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//level ready event cue

public class TutorialCueLevelReady : TutorialCue
{
    public long Test;

    public TutorialCueLevelReady(string s)
    {
        DataString = s;
    }

    /// <summary>
    /// Matches the level-start cue in parsing and testing, but listens to the LevelReady signal
    /// instead.
    /// </summary>
    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log( "Unable to Parse Tutorial Test Data: " + DataString + " to float.", Logger.Level.ERROR);
            return false;
        }

        Signal.AddListener<long>(SigType.LevelReady, HandleLevelReady);

        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<long>(SigType.LevelReady, HandleLevelReady);
    }

    public void HandleLevelReady(long levelId)
    {
        if(!Game.Instance.Tutorials.Enabled)
        {
            return;
        }

        // Logged for every event accepted while tutorials are enabled, before the level id is
        // compared.
        Logger.Log("Level is Ready.", Logger.Level.INFO);

        if(!RequireTest)
        {
            DoAction();
            return;
        }

        // With data "7", only the ready signal for level 7 fires the cue. Any other id is ignored.
        if(Test == levelId)
        {
            DoAction();
            return;
        }
    }

    public override bool ParseDataString(string s)
    {
        
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }

        try
        {
            Test = Convert.ToInt64(DataString);
        }
        catch(OverflowException)
        {
            Logger.Log(DataString + " is outside the range of the Int64 type.", Logger.Level.ERROR);
            return false;
        }
        catch(FormatException)
        {
            Logger.Log(DataString + " is not formatted correctly for a long.", Logger.Level.ERROR);
            return false;
        }

        RequireTest = true;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//Just In Time
public class TutorialCueJustInTime : TutorialCue
{
    /// <summary>
    /// Holds the enum value to match. A failed parse leaves it at its default.
    /// </summary>
    public JustInTime TestType { get; private set; }

    public TutorialCueJustInTime(string s)
    {
        DataString = s;

        // Parsing runs here, not in Initialize, so a bad data string is only logged. Initialize
        // still subscribes, and with RequireTest left false every JustInTime signal then fires the
        // cue.
        if(!ParseDataString(DataString))
        {
            Logger.Log("Unable to parse justintime tutorialCue", Logger.Level.ERROR);
        }
    }

    public override bool Initialize()
    {
        // Checks only CueAction. No parsing happens here.
        if(CueAction == null)
            return false;

        Signal.AddListener<JustInTime>(SigType.JustInTimeTutorial, HandleSignal);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<JustInTime>(SigType.JustInTimeTutorial, HandleSignal);
    }

    public void HandleSignal(JustInTime jit)
    {
        // Signals are ignored while tutorials are disabled.
        if(!Game.Instance.Tutorials.Enabled)
        {
            return;
        }

        if(!RequireTest)
        {
            DoAction();
            return;
        }

        if(TestType == jit)
        {
            DoAction();
        }
    }

    public override bool ParseDataString(string s)
    {
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }


        // RemoveEmptyEntries drops doubled or trailing commas. Text with two non-empty
        // comma-separated entries fails the count check and sets RequireTest false.
        string[] splitArgs = DataString.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
        if(splitArgs.Length != 1)
        {
            RequireTest = false;
            return false;
        }

        TestType = Utils.ParseEnum<JustInTime>(splitArgs[0]);
        RequireTest = true;
        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//touch down event cue

public class TutorialCueTouchDown : TutorialCue
{
    public TutorialCueTouchDown(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log( "Unable to Parse Tutorial Test Data: " + DataString + " to float.", Logger.Level.ERROR);
            return false;
        }
        Signal.AddListener<Vector2>(SigType.TouchDown, HandleTouchDown);
        return true;

    }

    public override void Terminate()
    {
        Signal.RemoveListener<Vector2>(SigType.TouchDown, HandleTouchDown);
    }

    /// <summary>
    /// The touch position is not inspected, so the first touch after Initialize fires the cue.
    /// </summary>
    public void HandleTouchDown(Vector2 pos)
    {
        // The listener is removed before acting, and DoAction removes it again through Terminate.
        Signal.RemoveListener<Vector2>(SigType.TouchDown, HandleTouchDown);
        
        Logger.Log("Tutorial TouchDown.", Logger.Level.INFO);
        DoAction();
    }
    
    /// <summary>
    /// Always succeeds. This cue has no test, so the data string is ignored.
    /// </summary>
    public override bool ParseDataString(string s)
    {
        

        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//board settled event cue

public class TutorialCueBoardSettled : TutorialCue
{
    float time;

    bool wait;

    public TutorialCueBoardSettled(string s)
    {
        DataString = s;

        // A non-empty string is read as a delay handed to Wait.For. An empty string leaves wait
        // false, so the cue acts as soon as the board settles.
        if(s != string.Empty)
        {
            time = Utils.StringToFloat(s);
            wait = true;
        }
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log("Unable to Parse Tutorial Test Data: " + DataString + " to float.", Logger.Level.ERROR);
            return false;
        }

        Signal.AddListener(SigType.BoardSettled, HandleBoardSettled);
        return true;

    }

    public override void Terminate()
    {
        Signal.RemoveListener(SigType.BoardSettled, HandleBoardSettled);
    }

    public void HandleBoardSettled()
    {
        // Removing the listener first makes the cue react to one settle only, even while a delayed
        // DoAction is still pending.
        Signal.RemoveListener(SigType.BoardSettled, HandleBoardSettled);
        Logger.Log("Tutorial BoardSettled.", Logger.Level.INFO);


        if(wait)
        {
            // During the delay the owner can still set EarlyTerminate. DoAction checks the flag
            // when it finally runs and then skips CueAction.
            Wait.For(time, DoAction);
        }
        else
            DoAction();
    }

    public override bool ParseDataString(string s)
    {
      
        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//timer event cue

public class TutorialCueTimer : TutorialCue
{
    float time;

    /// <summary>
    /// The argument is converted to the delay straight away, and DataString is set to empty instead
    /// of storing it.
    /// </summary>
    public TutorialCueTimer(string timeString)
    {
        DataString = string.Empty;
        time = Utils.StringToFloat(timeString);
    }

    public override bool Initialize()
    {
        // The wait starts at once. CueAction is not checked here, and ParseDataString is not
        // called.
        Wait.For(time, HandleTimerRunOut);
        return true;
    }

    public override void Terminate()
    {
        // There is no listener to remove, so terminating only sets the flag. When the wait ends,
        // DoAction sees it and skips CueAction.
        EarlyTerminate = true;
    }

    public void HandleTimerRunOut()
    {
        Logger.Log("Tutorial Timer.", Logger.Level.INFO);
        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        // Returns false, but no code in this class calls it.
        return false;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }


        Terminate();
        CueAction();
    }
}

//map load event cue

public class TutorialCueMapLoaded : TutorialCue
{
    public int Test;

    public TutorialCueMapLoaded(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log( "Unable to Parse Tutorial Test Data: " + DataString + " to int32.", Logger.Level.ERROR);
            return false;
        }

        Signal.AddListener<int>(SigType.MapLoaded, HandleMapStarted);
        return true;

    }

    public override void Terminate()
    {
        Signal.RemoveListener<int>(SigType.MapLoaded, HandleMapStarted);
    }

    public void HandleMapStarted(int chapterID)
    {
        // Unlike the level cues, this handler does not check Tutorials.Enabled, so it fires with
        // tutorials disabled as well.
        Logger.Log("Map Loaded for Tutorial", Logger.Level.INFO);

        if(!RequireTest)
        {
            DoAction();
            return;
        }

        // Example: data "3" fires only when the map for chapter 3 is loaded.
        if(Test == chapterID)
        {
            DoAction();
            return;
        }
    }

    public override bool ParseDataString(string s)
    {
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }

        try
        {
            // Int32 range applies: text above 2147483647 logs the overflow message and fails.
            Test = Convert.ToInt32(DataString);
        }
        catch(OverflowException)
        {
            Logger.Log(DataString + " is outside the range of the Int32 type.", Logger.Level.ERROR);
            return false;
        }
        catch(FormatException)
        {
            Logger.Log(DataString + " is not formatted correctly for an int.", Logger.Level.ERROR);
            return false;
        }

        RequireTest = true;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//letter guess event cue

public class TutorialCueLetterGuess : TutorialCue
{
    public LetterType Letter;

    public TutorialCueLetterGuess(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            // A failed parse returns false here without an extra log line from Initialize.
            return false;
        }

        Signal.AddListener<LetterType>(SigType.LetterGuess, HandleLetterGuessed);
        return true;

    }

    public override void Terminate()
    {
        Signal.RemoveListener<LetterType>(SigType.LetterGuess, HandleLetterGuessed);
    }

    public void HandleLetterGuessed(LetterType letter)
    {
        Logger.Log("Tutorial Match Made.", Logger.Level.INFO);

        if(!RequireTest)
        {
            DoAction();
            return;
        }

        // Only a guess of the parsed LetterType fires the cue. Other guesses are ignored, and the
        // cue keeps listening.
        if(this.Letter == letter)
        {
            DoAction();
            return;
        }
    }

    public override bool ParseDataString(string s)
    {
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }

        try
        {
            // A failure of either caught type returns false, so Initialize does not subscribe.
            Letter = Utils.ParseEnum<LetterType>(DataString);
        }
        catch(OverflowException)
        {
            Logger.Log(DataString + " Could not be parsed into a Letter Type", Logger.Level.ERROR);
            return false;
        }
        catch(FormatException)
        {
            Logger.Log(DataString + " is not formatted correctly.", Logger.Level.ERROR);
            return false;
        }

        RequireTest = true;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//Booster event cue

public class TutorialCueUseBooster : TutorialCue
{
    public LetterType Letter;

    public TutorialCueUseBooster(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        // ParseDataString is never called, so RequireTest keeps its default of false and every
        // UseBooster signal fires the cue.
        Signal.AddListener<PowerUpType>(SigType.UseBooster, HandleUseBooster);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<PowerUpType>(SigType.UseBooster, HandleUseBooster);
    }

    public void HandleUseBooster(PowerUpType boost)
    {
        Logger.Log("Boost Used.", Logger.Level.INFO);

        // The booster type passed in is not inspected.
        if(!RequireTest)
        {
            DoAction();
            return;
        }
    }

    public override bool ParseDataString(string s)
    {
        

        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

public class TutorialCueEndBooster : TutorialCue
{
    public LetterType Letter;

    public TutorialCueEndBooster(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        // Like the use-booster cue, but on EndBooster: any booster that ends fires the cue.
        Signal.AddListener<PowerUpType>(SigType.EndBooster, HandleEndBooster);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<PowerUpType>(SigType.EndBooster, HandleEndBooster);
    }

    public void HandleEndBooster(PowerUpType boost)
    {
        Logger.Log("Boost Used.", Logger.Level.INFO);

        if(!RequireTest)
        {
            DoAction();
            return;
        }
    }

    public override bool ParseDataString(string s)
    {

        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

public class TutorialCueTileSelect : TutorialCue
{
    public LetterType Letter;

    public TutorialCueTileSelect(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        // Any tile selection fires the cue. The selected index is not compared against anything.
        Signal.AddListener<int>(SigType.TileSelect, HandleTileSelect);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<int>(SigType.TileSelect, HandleTileSelect);
    }

    public void HandleTileSelect(int index)
    {
        Logger.Log("Boost Used.", Logger.Level.INFO);

        if(!RequireTest)
        {
            DoAction();
            return;
        }
    }

    public override bool ParseDataString(string s)
    {
        

        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }


        Terminate();
        CueAction();
    }
}

//Swap action

public class TutorialCueSwap : TutorialCue
{
    public TutorialCueSwap(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        Signal.AddListener<int, int>(SigType.Swap, HandleSwap);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<int, int>(SigType.Swap, HandleSwap);
    }

    /// <summary>
    /// Neither swapped index is looked at, so the first swap after Initialize fires the cue.
    /// </summary>
    public void HandleSwap(int indexA , int indexB)
    {
        Signal.RemoveListener<int, int>(SigType.Swap, HandleSwap);
        
        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        

        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }


        Terminate();
        CueAction();
    }
}
//
//**************************
//Special Cues
//**************************
//

//Match3 objective
public class TutorialMatch3ObjectivesMet : TutorialCue
{
    public TutorialMatch3ObjectivesMet(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        // Subscribes without parsing. There is no data to test, and the first objectives-met
        // signal fires the cue.
        Signal.AddListener(SigType.Match3ObjectivesMet, HandleObjMet);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener(SigType.Match3ObjectivesMet, HandleObjMet);
    }

    public void HandleObjMet()
    {
        Signal.RemoveListener(SigType.Match3ObjectivesMet, HandleObjMet);
        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//Letter Guess Menu activation

public class TutorialCueSolveSelect: TutorialCue
{
    public TutorialCueSolveSelect(string s)
    {
        DataString  = s;
    }

    public override bool Initialize()
    {
        // The data string is stored but never read. The first SolvePhraseSelected signal fires the
        // cue.
        Signal.AddListener(SigType.SolvePhraseSelected, HandleSelect);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener(SigType.SolvePhraseSelected, HandleSelect);
    }

    public void HandleSelect()
    {
        Signal.RemoveListener(SigType.SolvePhraseSelected, HandleSelect);
        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//Map Difficult Level

public class TutorialCueMapDifficultLevel : TutorialCue
{
    public TutorialCueMapDifficultLevel(string s)
    {
        DataString   = s;
    }

    public override bool Initialize()
    {
        Signal.AddListener<long>(SigType.MapShowcaseHardLevel, HandleHardLevel);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<long>(SigType.MapShowcaseHardLevel, HandleHardLevel);
    }

    /// <summary>
    /// The level id is not compared, so any hard-level showcase fires the cue once.
    /// </summary>
    public void HandleHardLevel(long level)
    {
        Signal.RemoveListener<long>(SigType.MapShowcaseHardLevel, HandleHardLevel);
        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

//Map Speed Level

public class TutorialCueMapSpeedLevel : TutorialCue
{
    public TutorialCueMapSpeedLevel(string s)
    {
        DataString   = s;
    }

    public override bool Initialize()
    {
        Signal.AddListener<long>(SigType.MapShowcaseSpeedLevel, HandleSpeedLevel);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<long>(SigType.MapShowcaseSpeedLevel, HandleSpeedLevel);
    }

    /// <summary>
    /// The level id is not compared, so any speed-level showcase fires the cue once.
    /// </summary>
    public void HandleSpeedLevel(long level)
    {
        Signal.RemoveListener<long>(SigType.MapShowcaseSpeedLevel, HandleSpeedLevel);
        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

public class TutorialCueGuessHudEnter : TutorialCue
{
    public TutorialCueGuessHudEnter(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        Signal.AddListener(SigType.GuessHudEntered, HandleGuessHudEnter);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener(SigType.GuessHudEntered, HandleGuessHudEnter);
    }

    /// <summary>
    /// The first GuessHudEntered signal fires the cue, and the listener is removed before DoAction.
    /// </summary>
    public void HandleGuessHudEnter()
    {
        Signal.RemoveListener(SigType.GuessHudEntered, HandleGuessHudEnter);
        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        RequireTest = false;

        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}
