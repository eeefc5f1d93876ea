/*
 * Plays a level automatically through its own state machine. StartPlay sets the state to
 * "Playing", raises the move goal and makes the best available move. MakeMove switches to
 * "Waiting" and starts the swap, and the next BoardSettled signal switches back to "Playing" and
 * picks another move, so play advances one move per settled board. Either end-game signal moves it
 * to "Waiting" and hands control to AutoPlayerManager.FinishLevel. Initialize must run first,
 * because it builds the state machine that every other method reads.
 */
using UnityEngine;
using System;

public class AutoPlayer
{
    private float mDelay = 0.0f;

    private float mTicker = 0.0f;
    private Action mDelayAction;
    private StateMachine States;
    private bool mStuckCheck = false;
   
    public AutoPlayer()
    {
    }

	// Update is called once per frame
	public void Update()
    {
        // Besides this early exit for "Stopped", the per-frame update does nothing.
        if (States.CurrentState == "Stopped")
        {
            return;
        }

        
    }

	public bool Initialize()
    {
        Signal.AddListener(SigType.Match3ObjectivesMet, HandleEndGame);
        Signal.AddListener(SigType.LoseConditionMet,  HandleEndGame);
        Signal.AddListener(SigType.BoardSettled,      HandleBoardSettled);
        SetStates();
        
        return true;
    }

    public void SetStates()
    {
        States = new StateMachine("AutoPlayerStates");
        States.CreateState("Playing");
        States.CreateState("Guessing");
        States.CreateState("Stopped");
        States.CreateState("Waiting");
        // Starting in "Stopped" means signals that arrive before StartPlay are ignored:
        // HandleEndGame exits on "Stopped", and HandleBoardSettled only acts in "Waiting".
        States.Begin("Stopped");
    }

    /// <summary>
    /// Removes the same three handlers that Initialize registered, so the signals no longer reach
    /// this player.
    /// </summary>
    public void Terminate()
    {
        Signal.RemoveListener(SigType.Match3ObjectivesMet, HandleEndGame);
        Signal.RemoveListener(SigType.LoseConditionMet,  HandleEndGame);
        Signal.RemoveListener(SigType.BoardSettled,      HandleBoardSettled);
    }

    public void StartPlay()
    {
        States.ForceSetState("Playing");
        // A move goal of 100 keeps the level from ending on moves while the player runs.
        Game.Instance.CurrentLevel.Goals.SetMoveGoal(100);  //Set really high, but don't flood the Debug Log!
        DecideNextMove();
    }

    public void StopPlay()
    {
        States.ForceSetState("Stopped");
    }

    public void HandleEndGame()
    {
        if (States.CurrentState == "Stopped")
        {
            return;
        }

        States.ForceSetState("Waiting");
        // The manager records the result and then either restarts this level or moves on to the
        // next queued one.
        AutoPlayerManager.Instance.FinishLevel();
    }

    public void HandleBoardSettled()
    {
        // While the level is "Locked", settles are ignored and the state is left unchanged.
        if (Game.Instance.CurrentLevel.LevelState == "Locked")
        {
            return;
        }

        // Only a settle that follows this player's own swap, made while in "Waiting", triggers the
        // next move. A further settle signal that arrives after the state has returned to
        // "Playing" is therefore ignored.
        if (States.CurrentState != "Waiting")
        {
            return;
        }

        States.ForceSetState("Playing");
        DecideNextMove();
    }

    public void DecideNextMove()
    {
        if (States.CurrentState == "Waiting" || States.CurrentState == "Stopped")
        {
            return;
        }

        Logger.Log("Make Swap");
        States.SetState("Playing");
        
        // The move's Source index locates the tile, and its Swap value is passed to the board's
        // StartSwap.
        PotentialMatch move = Game.Instance.MovesManager.BestMove;
        MakeMove(move);
    }
   
    public void MakeMove(PotentialMatch move)
    {
        GameTile tile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(move.Source);
        if (tile == null)
        {
            // When no tile is found, the state is left as it was and no swap starts.
            Logger.Log("Auto Move Tile is NULL!", Logger.Error);
            return;
        }

        //Set State Here so that guessing can be reset in the event of an error
        States.ForceSetState("Waiting");
        
        // The swap's eventual BoardSettled signal resumes play through HandleBoardSettled.
        Game.Instance.CurrentLevel.Board.StartSwap(tile, move.Swap);
       
    }
}
