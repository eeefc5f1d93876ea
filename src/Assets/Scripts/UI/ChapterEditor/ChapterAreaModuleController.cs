/*
 * One section of the chapter editor: a titled area with a grid of thumbnails, for either a
 * chapter's map markers or the levels assigned to no chapter. BuildSection and BuildUnassigned
 * reset the list, add one thumbnail per marker or id, and size the area from the count. A
 * thumbnail's grid slot comes from its index in MarkerThumbnails, wrapped at mWidth columns. The
 * other methods insert, replace or remove thumbnails in that list, and RefreshArea re-lays them
 * out by list order. Row height, padding and levels per row come from the chapter editor dialog
 * found in Initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterAreaModuleController : DialogController
{
    public Text AreaTitle;
    public GameObject LevelsContainer;

    public int ChapterIndex;
    public Chapter ChapterData;
    public GameObject ChapterArea;

	public List<LevelThumbnailController> MarkerThumbnails = new List<LevelThumbnailController>();

    private ChapterEditorController mChapterEditor;

    private int mWidth;

	public override bool Initialize(string name)
    {
        base.Initialize(name);
        // This must run before any sizing, since CalculateHeight reads its layout values from this
        // dialog.
        mChapterEditor = (ChapterEditorController)DialogManager.Instance.GetDialog("ChapterEditorDialog");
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

    public float SetSizeAndPosition(int count, float vertPos)
    {
        RectTransform areaRect = gameObject.GetComponent<RectTransform>();
        // Width is fixed at 590 and height is the grid plus 80 for the title. The returned height
        // leaves out that 80.
        float newHeight = CalculateHeight(count);

        areaRect.sizeDelta = new Vector3(590f, newHeight + 80f, 0f);
        areaRect.anchoredPosition = new Vector3(0, -vertPos, 0f);

        return newHeight;
    }

    private float CalculateHeight(int count)
    {
        // Ceiling division: 7 levels at 3 per row gives (7 - 1) / 3 + 1 = 3 rows, and a count of 0
        // gives 0 rows instead of 1.
        int rows = count == 0 ? 0 : (count - 1) / mChapterEditor.LevelsPerRow + 1;
        float newHeight = rows * (mChapterEditor.LevelHeight + mChapterEditor.RowPadding);
        return newHeight;
    }


    public float BuildSection(int index, Chapter chapter, int width, float containerPos)
    {
        // The unassigned area uses -1 here; RefreshArea picks the title from this value.
        ChapterIndex = index;
        mWidth = width;

        AreaTitle.text = chapter.Data.Name;

        // Emptying the list restarts slot numbering at 0 for the markers added below.
        MarkerThumbnails.Clear();

        for (int i = 0; i < chapter.Markers.Count; ++i)
        {
            AddMarker(chapter.Markers[i]);
        }

        UpdateAutoPlayerLabels();

        return SetSizeAndPosition(chapter.Markers.Count, containerPos);
    }

    // This builds the UNASSIGNED SECTION of LEVELS.
    public float BuildUnassigned(List<long> levels, int width, float containerPos)
    {
        ChapterIndex = -1;
        mWidth = width;
        AreaTitle.text = "Unassigned Levels";

        MarkerThumbnails.Clear();

        for (int i = 0; i < levels.Count; ++i)
        {
            AddLevel(levels[i]);
        }

        return SetSizeAndPosition(levels.Count, containerPos);
    }

    public void AddMarker(ProgressPoint marker)
    {
        // Level markers go through AddLevel, so they get real level data or a placeholder.
        if (marker.Type == MapMarkerType.Level)
        {
            AddLevel(marker);
            return;
        }

        // The slot comes from the current count: with mWidth 5, the seventh thumbnail (count 6)
        // lands at row 1, col 1.
        int row = MarkerThumbnails.Count / mWidth;
        int col = MarkerThumbnails.Count % mWidth;
        var level = (LevelThumbnailController)DialogManager.Instance.AddModule("LevelThumbnailModule", this, LevelsContainer);
        level.BuildOtherMarker(col, row, MarkerThumbnails.Count, marker);
        MarkerThumbnails.Add(level);
    }

    public void AddLevel(long id)
    {
        var marker = new ProgressPoint(id, MapMarkerType.Level);
        AddLevel(marker);
    }

    public void AddLevel(ProgressPoint marker)
    {
        // MakePlaceHolder
        LevelData data = Game.Instance.GetLevelDataByID(marker.Id);

        // An unknown id gets a placeholder LevelData with id -1 and a 9x9 grid, while the marker
        // keeps its own id.
        if (data == null)
        {
            data = new LevelData(-1, "Place Holder", 0, 9, 9, new List<GameTileData>(), new List<ObjectiveData>(), new List<int>());
        }

        int row = MarkerThumbnails.Count / mWidth;
        int col = MarkerThumbnails.Count % mWidth;
        var level = (LevelThumbnailController)DialogManager.Instance.AddModule("LevelThumbnailModule", this, LevelsContainer);
        level.BuildLevel(data, col, row, MarkerThumbnails.Count, marker);
        MarkerThumbnails.Add(level);
    }

    public void RemoveLevelAt(int index)
    {
        // Only the list entry is removed. The other thumbnails keep their positions until
        // RefreshArea moves them.
        MarkerThumbnails.RemoveAt(index);
    }

    public void AddLevel(LevelThumbnailController level)
    {
        MarkerThumbnails.Add(level);
        // Passing false keeps the thumbnail's local transform values under the new parent; its
        // grid position is set later by MoveLevel.
        level.gameObject.transform.SetParent(LevelsContainer.transform, false);
    }

    public void InsertLevelAt(LevelThumbnailController level, int index)
    {
        // An index at or past the end appends.
        if (MarkerThumbnails.Count > index)
        {
            MarkerThumbnails.Insert(index, level);
            level.gameObject.transform.SetParent(LevelsContainer.transform, false);
        }
        else
        {
            AddLevel(level);
        }
    }

    public void UpdateAutoPlayerLabels()
    {
        for (int i = 0; i < MarkerThumbnails.Count; ++i)
        {
            MarkerThumbnails[i].UpdateShowLabel();
        }
    }

    public void UpdateAutoPlayCounts()
    {
        for (int i = 0; i < MarkerThumbnails.Count; ++i)
        {
            // Only thumbnails whose id is in the autoplayer batch refresh their count.
            if (AutoPlayerManager.Instance.BatchContains(MarkerThumbnails[i].Id))
            {
                MarkerThumbnails[i].UpdatePlayCount();
            }
        }
    }


    public void SetLevel(LevelThumbnailController level, int index)
    {
        // An index outside the list is logged and ignored.
        if (MarkerThumbnails.Count <= index)
        {
            Logger.Log("There was an error setting the placeholder to a level.");
            return;
        }

        DialogManager.Instance.RemoveModule(MarkerThumbnails[index], this);

        MarkerThumbnails[index] = level;
        level.gameObject.transform.SetParent(LevelsContainer.transform, false);
    }

    public void CreatePlaceHolderAt(int index)
    {
        if (MarkerThumbnails.Count <= index)
        {
            Logger.Log("There was an error setting this index to a placeholder.");
            return;
        }

        // The placeholder takes the same grid slot as the thumbnail it replaces.
        int col = MarkerThumbnails[index].Col;
        int row = MarkerThumbnails[index].Row;

        MarkerThumbnails.RemoveAt(index);

        var level = (LevelThumbnailController)DialogManager.Instance.AddModule("LevelThumbnailModule", this, LevelsContainer);
        MarkerThumbnails.Insert(index, level);

        LevelData data = new LevelData(-1, "Place Holder", 0, 9, 9, new List<GameTileData>(), new List<ObjectiveData>(), new List<int>());
        level.BuildLevel(data, col, row, index);
    }

    public void RefreshArea()
    {
        // Index -1, or any index outside the chapter list, is titled as the unassigned area.
        if (ChapterIndex < 0 || ChapterIndex >= Game.Instance.ChapterList.Count)
        {
            AreaTitle.text = "Unassigned Levels";
        }
        else
        {
            AreaTitle.text = "Chapter " + ChapterIndex + ": " + Game.Instance.ChapterList[ChapterIndex].Data.Name;
        }

        for (int i = 0; i < MarkerThumbnails.Count; ++i)
        {
            // Positions are recomputed from list order, so slots close up after removals and
            // insertions.
            int row = i / mWidth;
            int col = i % mWidth;
            MarkerThumbnails[i].MoveLevel(col, row);
        }
    }
}
