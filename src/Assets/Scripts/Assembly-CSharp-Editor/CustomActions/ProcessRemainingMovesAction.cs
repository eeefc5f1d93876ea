/*
 * Has the board process the remaining moves and ends once both the board clear and remaining-moves
 * completed signals arrive, in either order. Each handler removes its own listener and sets a
 * flag. Whichever arrives second calls DoEnd, which reports level success, resets the saved move
 * count to -1 and ends after 0.4 seconds.
 */
using UnityEngine;


public class ProcessRemainingMovesAction : BaseAction
{
    public bool RemainingMovesComplete;
    public bool BoardIsClear;

    public ProcessRemainingMovesAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        // The move count at the start of resolution stays on the level until DoEnd resets it to
        // -1.
        Globals.Level.MovesRemainingBeforeWinResolve = Game.Instance.CurrentLevel.Goals.MovesRemaining;
        // Listeners are added before ProcessRemainingMoves so that signals sent during that call
        // are caught.
        Signal.AddListener(SigType.BoardClear, new Callback(HandleBoardClear), true);
        Signal.AddListener(SigType.RemainingMovesCompleted, new Callback(HandleProcessMovesComplete), true);
        Game.Instance.CurrentLevel.Board.ProcessRemainingMoves();

        return true;
    }

    public void HandleBoardClear()
    {
        Signal.RemoveListener(SigType.BoardClear, new Callback(HandleBoardClear));
        RemainingMovesComplete = true;

        if (RemainingMovesComplete && BoardIsClear)
        {
            DoEnd();
        }
    }

    public void HandleProcessMovesComplete()
    {
        Signal.RemoveListener(SigType.RemainingMovesCompleted, new Callback(HandleProcessMovesComplete));
        BoardIsClear = true;

        if (RemainingMovesComplete && BoardIsClear)
        {
            DoEnd();
        }
    }

    private void DoEnd()
    {
        TelemetryManager.ProcessLevelSuccess();
        Globals.Level.MovesRemainingBeforeWinResolve = -1;

        Wait.For(0.4f, End);
    }
}
