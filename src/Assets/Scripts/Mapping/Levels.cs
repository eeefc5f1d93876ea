/*
 * Keeps the map's level markers and the player peg, and moves the peg along iTween paths named
 * "Level" plus the current level number. A skip signal advances to the next level, rolling over to
 * the next map section when no path exists for it. A touch reports which marker was hit. Level
 * state is read and written through the MapManagerGeneric passed to SetMapManager, which must be
 * set before either signal arrives.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Levels.cs maintains the position and state of each level indicator
/// </summary>
public class Levels : MonoBehaviour
{
    public GameObject mPlayerPeg;
    public List<GameObject> mLevels = new List<GameObject>();

    private MapManagerGeneric mMapManager;

	// Use this for initialization
	void Start()
	{
		// Drops any earlier registration of both handlers before adding them again.
		ClearListeners();
	    Signal.AddListener(SigType.Skip,AdvanceLevel,true);
	    Signal.AddListener<Vector2>(SigType.TouchDown, TouchDown,true);
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

    private void ClearListeners()
    {
        Signal.RemoveListener<Vector2>(SigType.TouchDown,TouchDown);
        Signal.RemoveListener(SigType.Skip,AdvanceLevel);
    }

    private Vector3[] GetPath(string pathName)
    {
        var path = iTweenPath.GetPath(pathName);
        // A missing path is logged, not thrown, and null is returned, so every caller must check
        // for null.
        if(path == null)
            Logger.Log("Tried to use a route that doesn't exist. Either someone went wrong or a player beat a map.", Logger.AlertType.Normal);
        return path;
    }

    private void PositionPlayerPeg(bool start)
    {
        var path = GetPath("Level" + mMapManager.CurrentLevel);
        if (path == null)
            return;
        var loc = 0;
        if (!start)
            loc = path.Length - 1;
        mPlayerPeg.transform.position = path[loc];
    }

    public void PositionPlayerPegStartOfPath()
    {
        PositionPlayerPeg(true);
    }

    public void PositionPlayerPegEndOfPath()
    {
        PositionPlayerPeg(false);
    }

    private void AdvanceLevel()
    {
        mMapManager.SetCurrentLevel(mMapManager.CurrentLevel + 1);
        var path = GetPath("Level" + mMapManager.CurrentLevel);
        // No path for the new level means the section is finished: stop listening, restart at
        // level 0 and load the next map section.
        if (path == null)
        {
            ClearListeners();
            mMapManager.SetCurrentLevel(0);
            mMapManager.SetCurrentMap(mMapManager.CurrentMap + 1);
            return;
        }
        mPlayerPeg.transform.position = path[0];
        iTween.MoveTo(mPlayerPeg, iTween.Hash("path", path, "time", 1));
    }

    private void TouchDown(Vector2 position)
    {
        Vector3 worldSpacePoint = CameraManager.Instance.ScreenToWorldPos(position, "Game");
        var log = worldSpacePoint + "\n";

        for (int i=0;i<mLevels.Count;i++)
        {
            log += mLevels[i].GetComponent<Collider2D>().bounds + "\n";
            // The comparisons are strict, so a touch exactly on a collider edge counts as a miss;
            // "Authorized" is true for levels at or below the current one.
            if (mLevels[i].GetComponent<Collider2D>().bounds.min.x < worldSpacePoint.x
                && worldSpacePoint.x < mLevels[i].GetComponent<Collider2D>().bounds.max.x
                && mLevels[i].GetComponent<Collider2D>().bounds.min.y < worldSpacePoint.y
                && worldSpacePoint.y < mLevels[i].GetComponent<Collider2D>().bounds.max.y)
            {
                Logger.Log("Play Level " + i + " Authorized:"+ (mMapManager.CurrentLevel>= i));
            }
        }
        Logger.Log(log);
    }

    public void SetMapManager(MapManagerGeneric mapManager)
    {
        mMapManager = mapManager;
    }
}
