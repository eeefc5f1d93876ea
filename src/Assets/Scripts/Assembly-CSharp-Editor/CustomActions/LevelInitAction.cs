/*
 * Initializes the current level from the given data and ends at once. If no Level exists yet, it
 * first creates one and stamps it with the loaded scene name.
 */
using UnityEngine;

public class LevelInitAction : BaseAction
{
    private LevelData mData;
    private string mLoadedSceneName;

    public LevelInitAction(LevelData data, string loadedScene = "")
    {
        mData = data;
        mLoadedSceneName = loadedScene;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start ()
    {
        base.Start();

        // An existing Level is reused as it is, so its LoadedSceneName is not replaced by the
        // constructor argument.
        if(Game.Instance.CurrentLevel == null)
        {
            Game.Instance.CurrentLevel = new Level();
            Game.Instance.CurrentLevel.LoadedSceneName = mLoadedSceneName;
        }

        Game.Instance.CurrentLevel.Initialize(mData);
        End();

        return true;
    }

}
