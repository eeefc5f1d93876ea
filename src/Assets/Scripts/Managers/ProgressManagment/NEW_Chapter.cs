/*
 * Represents one chapter as a window onto two shared global lists: levels from StartLevelIndex
 * into Game.Instance.LevelSequence, and progress markers from StartMarkerIndex into
 * Game.Instance.Progress.Markers. The Levels and Markers properties build a new sublist on each
 * access, but the ProgressPoint objects inside are shared. Writing Complete or Stars through them
 * therefore updates the global progress. Progress is refreshed from saved level data through
 * SaveUtils.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class Chapter
{
    public AreaData Data;
    public int AreaIndex;
    public int MarkerCount;
    public int LevelCount;
    /// <summary>
    /// Not filled or read by any method of this class.
    /// </summary>
    public Dictionary<long, int> MarkersDict = new Dictionary<long, int>();
    public int StartMarkerIndex;
    public int StartLevelIndex;

    private int StartGroup = 0;
    private int StartPack = 0;
    private int StartPackIndex = 0;
    private int StartLevel = 0;

    private ProgressPoint mLastCurrent;

    public Chapter()
    {
        Data = new AreaData();
    }

    /// <summary>
    /// Also returns through lastLevel the index just past this chapter's levels, for the next
    /// chapter to start from; for example, startLevel 10 with 5 levels covers 10 to 14 and returns
    /// 15.
    /// </summary>
    public Chapter(int order, AreaData data, int startLevel, out int lastLevel)
    {
        Data = data;
        AreaIndex = order;
        StartLevelIndex = startLevel;
        LevelCount = data.LevelCount;
        lastLevel = startLevel + data.LevelCount;
    }

    #region Properties
    /// <summary>
    /// GetRange throws if StartLevelIndex plus LevelCount runs past the end of the global sequence.
    /// </summary>
    public List<long> Levels { get { return Game.Instance.LevelSequence.GetRange(StartLevelIndex, Data.LevelCount); } }
    /// <summary>
    /// MarkerCount and StartMarkerIndex must be set before use, since GetRange needs the whole
    /// window to lie inside the global marker list.
    /// </summary>
    public List<ProgressPoint> Markers { get { return Game.Instance.Progress.Markers.GetRange(StartMarkerIndex, MarkerCount); } }
    #endregion

    private void CalculateProgress()
    {
        for (int i = Markers.Count - 1; i >= 0; i--)
        {
            if (Markers[i].Type == MapMarkerType.Level)
            {
                LevelSaveData lsd = SaveUtils.GetLevelSaveData(Markers[i].Id);
                Markers[i].Complete = lsd.Score > 0;
                Markers[i].Stars = lsd.StarCount;
            }
        }
    }

    /// <summary>
    /// Shifts the window by the given offset rather than setting it, so calling it twice moves it
    /// twice.
    /// </summary>
    public void MoveMarkerPointers(int startIndex)
    {
        StartMarkerIndex += startIndex;
    }

    /// <summary>
    /// The index is relative to this chapter's markers, not to the global list; a saved score above
    /// zero counts as complete.
    /// </summary>
    public void UpdateLevelProgress(int index)
    {
        LevelSaveData lsd = SaveUtils.GetLevelSaveData(Markers[index].Id);
        Markers[index].Complete = lsd.Score > 0;
        Markers[index].Stars = lsd.StarCount;
    }

    public void UpdateAllProgress()
    {
    }

    /// <summary>
    /// Each pass re-reads Markers, so every iteration builds a fresh sublist; the search is a
    /// linear scan by Id.
    /// </summary>
    public bool ContainsId(long levelId)
    {
        for (int k = 0; k < Markers.Count; k++)
        {
            if (Markers[k].Id == levelId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first marker with a matching Id, or null when this chapter has none.
    /// </summary>
    public ProgressPoint GetMarkerForId(long levelId)
    {
        for (int k = 0; k < Markers.Count; k++)
        {
            if (Markers[k].Id == levelId)
            {
                return Markers[k];
            }
        }
        return null;
    }

    public void PrintChapterData()
    {
        StringBuilder sb = new StringBuilder("CHAPTER: " + Data.Name + " DETAILS\n");
        for (int i = 0; i < Markers.Count; i++)
        {
            if (Markers[i].Type == MapMarkerType.Level)
            {
                sb.Append("     - " + Markers[i].Type + ": " + Markers[i].Id + " (" + Markers[i].Mode + ") - Pie:" + Markers[i].Pie + " Slice:" + Markers[i].Slice + " - Theme: " + Markers[i].Theme + " (" + ((Markers[i].Complete) ? "Complete" : "Incomplete") + " (" + (Markers[i].Locked ? "Locked" : "Unlocked") + ")\n");
            }
            else if (Markers[i].Type == MapMarkerType.Portal)
            {
                sb.Append("     - " + Markers[i].Type + ": " + Markers[i].Id);
                if (Markers[i].Goal)
                {
                    sb.Append(" - GAME END\n");
                }
                else
                {
                    // An even portal Id links to the previous chapter and an odd one to the next;
                    // goal portals print as the game end instead.
                    sb.Append(" - To: Chapter " + ((Markers[i].Id % 2 == 0) ? Markers[i].Chapter - 1 : Markers[i].Chapter + 1) + "\n");
                }
            }
            else
            {
                sb.Append("     - " + Markers[i].Type + ": " + Markers[i].Id + " - Group: " + Markers[i].Pie + " Pack: " + Markers[i].Slice + "Theme: " + Markers[i].Theme + " (" + ((Markers[i].Complete) ? "Complete" : "Incomplete") + ", " + ((Markers[i].Goal) ? "Goal" : "Normal") + ")\n");
            }

        }
        sb.Append("------------------------------------");
        // The chapter summary is logged at level 1 under the Progress tag.
        Logger.Log(sb.ToString(), 1, LogTag.Progress);
    }
}
