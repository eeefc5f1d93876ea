/*
 * Tracks the current map section and level and loads the prefab "Maps/Section" plus the map number
 * from Resources under this object's parent. It then wires the scene's "Levels" object to the
 * shared player peg and to this manager. Changing the map destroys the old section before loading
 * the new one.
 */
using UnityEngine;

/// <summary>
/// This class is used to move between map sections
/// </summary>
public class MapManagerGeneric : MonoBehaviour
{
    public GameObject mPlayerPeg;
    private int mCurrentLevel;
    private int mCurrentMap;
    private GameObject mCurrentMapObject;

    public int CurrentLevel
    {
        get { return mCurrentLevel; }
    }

    public int CurrentMap
    {
        get { return mCurrentMap; }
    }

    void Start()
    {
        ImportData();
        PullCurrentMap();
    }

    public void PullCurrentMap()
    {
        CleanupOldMapObject();

        var currentMapObject = Resources.Load("Maps/Section" + mCurrentMap);
        if (currentMapObject == null)
        {
            Logger.Log("Couldn't find map");
            return;
        }
        mCurrentMapObject = Instantiate(currentMapObject)as GameObject;
        mCurrentMapObject.transform.parent = transform.parent;

        var levelsObject = GameObject.Find("Levels");
        if (levelsObject == null)
        {
            Logger.Log("Couldn't Find Levels Object");
            return;
        }
        var levels = levelsObject.GetComponent<Levels>();

        if (levels != null)
        {
            levels.mPlayerPeg = mPlayerPeg;
            // Places the peg on the current level's marker, so CurrentLevel must be a valid index
            // into the new section's mLevels.
            mPlayerPeg.transform.position = levels.mLevels[mCurrentLevel].transform.position;
            levels.SetMapManager(this);
        }
    }

    public void SetCurrentLevel(int value)
    {
        mCurrentLevel = value;
        ExportData();
    }

    public void SetCurrentMap(int value)
    {
        mCurrentMap = value;
        ExportData();
        CleanupOldMapObject();
        PullCurrentMap();
    }

    private void CleanupOldMapObject()
    {
        if (mCurrentMapObject != null)
        {
            // Destroy only takes effect at the end of the frame, so deactivating first hides the
            // old section at once and keeps GameObject.Find, which skips inactive objects, from
            // returning the old "Levels" object.
            mCurrentMapObject.SetActive(false);
            Destroy(mCurrentMapObject);
        }
    }

    public void ExportData()
    {
    }

    private void ImportData()
    {
    }
}
