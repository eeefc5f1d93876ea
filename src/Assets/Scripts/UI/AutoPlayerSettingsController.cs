/*
 * Builds a dialog with one row for every level in the game's level sequence, then starts the
 * autoplayer on whichever rows got a play count. Rows are created once, in Initialize. PlayBatch
 * closes the dialog first and then starts the queued batch.
 */
using UnityEngine;

public class AutoPlayerSettingsController : DialogController
{
    public GameObject ScrollContent;
    public GameObject Content;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        CreateLevelModules();

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Closes the settings and plays the queued levels.
    /// </summary>
    public void PlayBatch()
    {
        DialogManager.Instance.Remove("AutoPlayerSettingsDialog");
        AutoPlayerManager.Instance.PlayBatch();
    }

    private void CreateLevelModules()
    {
        // The index i is both the row's displayed order and its vertical slot.
        for (int i = 0; i < Game.Instance.LevelSequence.Count; ++i)
        {
            var l = (AutoPlayLevelModuleController)DialogManager.Instance.AddModule("AutoPlayLevelModule", this, ScrollContent);
            l.SetUp(Game.Instance.LevelSequence[i], i);
        }
    }

}
