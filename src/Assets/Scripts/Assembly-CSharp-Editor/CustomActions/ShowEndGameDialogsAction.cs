/*
 * Finishes a level. It calls RemoveDoom, processes the results, sends LevelComplete with the level
 * ID and sends the score to the server profile. It then calls LevelCompleteEnd and, after half a
 * second, shows the level complete dialog. The dialog's SequencerAdvance is set to End, so the
 * action ends when the dialog advances.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowEndGameDialogsAction : BaseAction
{
    public ShowEndGameDialogsAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        ProcessFinalLevelResults();
        Game.Instance.LevelCompleteEnd();
        Wait.For(0.5f,()=>
            {
                DialogManager.Instance.SetUpAndShowDialog<LevelCompleteController>("LevelCompleteDialog",SetUp);
            });

        return true;
    }

    private void SetUp(LevelCompleteController ctrl)
    {
        ctrl.SequencerAdvance = End;
    }

    private void ProcessFinalLevelResults()
    {
        Game.Instance.RemoveDoom();
        Globals.Level.ProcessLevelResults();
        Signal.Send<long>(SigType.LevelComplete, Globals.Level.Data.ID);

        // The ultimate level order, as a string, keys the profile entry. For example, order 12
        // with a score of 4500 sends the entry "12" mapped to 4500.
        var order = Game.Instance.GetUltimateLevelOrder(Game.Instance.CurrentLevel.Data.ID);

        string id = order.ToString();

        var prog = new Dictionary<string, int>();

        var playerScore = Game.Instance.CurrentLevel.LevelScore.TotalScore;

        prog.Add(id, playerScore);

        int maxOld = Game.Instance.GetUltimateLevelOrder(Game.Instance.CurrentLevel.Data.ID);

        // The update is sent only when the order is a valid index into LevelSequence, from 0 up to
        // Count - 1.
        if(maxOld >= 0 && maxOld < Game.Instance.LevelSequence.Count)
        {
            ServerManager.Instance.PUTUpdateProfile(ProfileResponse.eInclude.LEVEL, prog);
        }
    }
}
