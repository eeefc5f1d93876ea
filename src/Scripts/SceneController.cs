/*
 * Sets up a loaded scene. Initialize first makes sure the Main object exists, then pushes the
 * board colors to the current level. It stores the given scene object and can center it on the
 * Game camera. Finally it either initializes the child MapManager of a map background or registers
 * itself as the level's environment.
 */
using UnityEngine;

public class SceneController : MonoBehaviour
{
    // scene constants
    public Color BoardBaseColor;
    public Color BoardAltColor;
    public Color BoardHighlightColor;

    public bool IsGameBoardBackground;
    public bool IsMapBackground;

    private GameObject mSceneObject;

    public string Name
    {
        // Falls back to this object's name until Initialize stores a scene object.
        get { return mSceneObject != null ? mSceneObject.name : gameObject.name; }
    }

    /// <summary>
    /// Returns a fixed string whatever the scene.
    /// </summary>
    public string Area
    {
        get { return "AreaName"; }
    }

    public void Initialize(GameObject go, bool centerCam)
    {
        Logger.Log("Start SceneController at: " + Time.time, LogType.Assets, LogTag.Default);
        // Runs first so that Main, instantiated from Resources when GameControl.Instance is null,
        // exists for the steps that follow.
        CheckScene();

        SetLevelColors();

        Logger.Log("Initializing New Scene", LogType.Assets, LogTag.Default);

        // A null go is only logged and is still stored.
        if(go == null)
        {
            Logger.Log("Game object is null", LogType.Assets, LogTag.Default);
        }

        mSceneObject = go;

        if(centerCam)
        {
            Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
            // Keeps this object's own z, so only x and y follow the camera.
            mSceneObject.transform.position = new Vector3(camPos.x, camPos.y, gameObject.transform.position.z);
        }

        if(IsMapBackground == true)
        {
            MapManager map = gameObject.GetComponentInChildren<MapManager>();
            if (map == null)
            {
                Logger.Log("There is no Map Manager attached to this scene!!!", LogType.Error, LogTag.Default);
            }
            else
            {
                Logger.Log("Initialize the Map", LogType.Assets, LogTag.FileLoading);
                map.Initialize();
            }
        }
		else if(Globals.Level != null)
			Globals.Level.Environment = this;
    }

    /// <summary>
    /// Same centering as the centerCam step of Initialize; it needs a scene object stored by
    /// Initialize first.
    /// </summary>
    public void ReCenterNonMapScene()
    {
        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        mSceneObject.transform.position = new Vector3(camPos.x, camPos.y, gameObject.transform.position.z);
    }

    void CheckScene()
    {
        if(GameControl.Instance == null)
        {
            GameObject main = Resources.Load("Game/Objects/Main") as GameObject;
            GameObject go = GameObject.Instantiate(main);
            go.name = "Main";
        }
    }

    public GameObject GetObject()
    {
        return mSceneObject;
    }

    /// <summary>
    /// Colors are applied only to board backgrounds, and only when the current level and its board
    /// both exist.
    /// </summary>
    void SetLevelColors()
    {
        if (IsGameBoardBackground && Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.Board != null)
        {
            Game.Instance.CurrentLevel.Board.SetColors(BoardBaseColor, BoardAltColor, BoardHighlightColor);
        }
    }
}
