/*
 * Loads a level's scene and, for later levels, preloads its quote card image. The action finishes
 * only when both parts are done. Each completion handler sets its flag and calls
 * CheckFinishLoading. Once both flags are true, that removes the loading dialog, runs the caller's
 * callback and ends the action.
 */
using System.Collections.Generic;
using UnityEngine;


public class LevelLoadAction : BaseAction
{
    string mScene;
    string mCardName;
    System.Action mCompleteAction;
    long mLevelID;


    /// <summary>
    /// load1 marks the card preload as done, whether it succeeded, failed or timed out. load2 marks
    /// the scene as loaded.
    /// </summary>
    bool load1 = false;
    bool load2 = false;

    public LevelLoadAction(string scene, long levelID, System.Action loadCompleteAction)
    {
        mScene = scene;

        // Auto play always loads the editor environment scene instead of the requested one.
        if(Game.Instance.AutoPlayEngaged)
            mScene = "EditorEnvironment";

        mLevelID = levelID;
        mCompleteAction = loadCompleteAction;

        // The card name comes from the level's phrase order. For example, order 3 gives QuoteCard_
        // followed by LargeImageName and _3.jpg.
        long order = Game.Instance.Progress.GetLevelPhrase(levelID);
        mCardName = "QuoteCard_" + Globals.LargeImageName + "_" + order + ".jpg";
    }

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        Game.Instance.CurrentLevel = new Level();

		// Levels with an ultimate order of 5 or less set load1 at once. Only the scene load then
		// gates completion, and no loading dialog is shown.
		if (Game.Instance.GetUltimateLevelOrder(mLevelID) <= 5)
		{
			load1 = true;
		}
		else
		{
			DialogManager.Instance.Show("LoadingLightDialog");
			AssetBundleManager.Instance.PreLoadAsset(mCardName, HandlePreloadAssetSuccess, 
				HandlePreloadAssetFailure);
			// The first of the 4 second timeout, success or failure sets load1. The later ones
			// return early on the load1 check, so completion cannot run twice from this side.
			Wait.For (4, TimeOutBail);
		}
		
        SceneManager.Instance.LoadScene(mScene, true, HandleLoadSceneSuccess, HandleLoadSceneFailure);

        return true;
    }

    private void LoadComplete()
    {
        DialogManager.Instance.Remove("LoadingLightDialog");

        if (mCompleteAction != null)
        {
            mCompleteAction();
        }

        End();
    }

    private void CheckFinishLoading()
    {
        if (load1 && load2)
        {
            LoadComplete();
        }
    }

    private void TimeOutBail()
    {

        if(load1)return;

        load1 = true;
        CheckFinishLoading();
    }

    private void HandlePreloadAssetSuccess()
    {

        if(load1)return;

        load1 = true;
        CheckFinishLoading();
    }

    private void HandlePreloadAssetFailure()
    {
        if(load1)return;
        Logger.Log("Unable to load preload assert - failure", 2, LogTag.FileLoading);
        load1 = true;
        CheckFinishLoading();
    }

    private void HandleLoadSceneSuccess()
    {
        Game.Instance.CurrentLevel.LoadedSceneName = mScene;
        load2 = true;
        CheckFinishLoading();
    }

    private void HandleLoadSceneFailure()
    {
        Logger.Log("Unable to load scene - failure", 2, LogTag.FileLoading);
        // On failure the default environment is loaded in its place. It reuses the success
        // handler, so load2 still gets set and loading can finish.
        SceneManager.Instance.LoadDefaultEnvironment(true, HandleLoadSceneSuccess);
        Game.Instance.CurrentLevel.LoadedSceneName = Globals.DefaultEnvironment;
    }
}
