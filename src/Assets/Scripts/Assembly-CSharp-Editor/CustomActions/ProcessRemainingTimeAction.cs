/*
 * Resolves the level, has the board process the remaining time, and ends once both the board clear
 * and remaining-moves completed signals arrive, in either order. Each handler drops its own
 * listener and sets a flag. The second one calls DoEnd, which reports level success and ends after
 * 0.4 seconds.
 */
using UnityEngine;


public class ProcessRemainingTimeAction : BaseAction
{
    public bool RemainingMovesComplete;
    public bool BoardIsClear;

    public ProcessRemainingTimeAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        Game.Instance.CurrentLevel.Resolve();
        // Listeners go in before ProcessRemainingTime so that signals raised during it are caught.
        // Completion here also listens on RemainingMovesCompleted.
        Signal.AddListener(SigType.BoardClear, new Callback(HandleBoardClear), true);
        Signal.AddListener(SigType.RemainingMovesCompleted, new Callback(HandleProcessTimeComplete), true);
        Game.Instance.CurrentLevel.Board.ProcessRemainingTime();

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

    public void HandleProcessTimeComplete()
    {
        Signal.RemoveListener(SigType.RemainingMovesCompleted, new Callback(HandleProcessTimeComplete));
        BoardIsClear = true;

        if (RemainingMovesComplete && BoardIsClear)
        {
            DoEnd();
        }
    }

    private void DoEnd()
    {
        TelemetryManager.ProcessLevelSuccess();
        Wait.For(0.4f, End);

    }
}
