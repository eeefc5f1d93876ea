/*
 * Plain data for the progress wheel. A ProgressPie holds ProgressSlice entries, each tied to one
 * LifeFocusType theme with lists of level and quote ids and a completion flag. The pie answers
 * whole-pie and per-theme questions by scanning those slices in list order. ProgressPoint
 * describes one map marker with its pie and slice coordinates and its play state. PiePosition
 * names a pie, slice and index triple, and QuoteState pairs a favorite flag with a theme.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class ProgressPie
{
   
    public List<ProgressSlice>   Slices;
    public int PieLevel;
    public int SliceSize;

   
	public ProgressPie () 
	{
        Slices = new List<ProgressSlice>();
	}

    /// <summary>
    /// True only when no slice is incomplete, so a pie with an empty Slices list counts as
    /// complete.
    /// </summary>
    public bool Complete 
    { 
        get 
        { 
            for (var i = 0; i < Slices.Count; i++) { if (!Slices[i].Complete) { return false; }}                            
            return true;             
        } 
    }  

    /// <summary>
    /// Builds a new list on each access with the themes of completed slices in slice order; callers
    /// such as EndLock count it to test for a full pie.
    /// </summary>
    public List<LifeFocusType> Completed
    {
        get
        {
            var completed = new List<LifeFocusType>();
            for (var i = 0; i < Slices.Count; i++) 
            { 
                if (Slices[i].Complete) 
                {
                    completed.Add(Slices[i].Theme); 
                } 
            }                            
            return completed;  
        }
    }

    

    /// <summary>
    /// The first slice with the theme decides the answer; a theme with no slice returns false.
    /// </summary>
    public bool IsThemeComplete(LifeFocusType theme)
    {
        for (var i = 0; i < Slices.Count; i++) { if (Slices[i].Theme == theme) { return Slices[i].Complete; }}
        return false;
    }

    /// <summary>
    /// Like IsThemeComplete, the first matching slice decides, and an absent theme is not chosen.
    /// </summary>
    public bool IsThemeChosen(LifeFocusType theme)
    {
        for (var i = 0; i < Slices.Count; i++) { if (Slices[i].Theme == theme) { return Slices[i].IsChosen; }}
        return false;
    }

    public void ResetProgress()
    {

    }
}

public class ProgressSlice
{
    public List<long>           Levels;
    public List<long>           Quotes;
    public LifeFocusType        Theme;
    public bool                 Complete;
    
    public ProgressSlice()
    {
        Levels = new List<long>();
        this.Quotes = new List<long>();
    }

    /// <summary>
    /// A slice counts as chosen once its theme is anything other than None.
    /// </summary>
    public bool IsChosen
    {
        get{ return Theme != LifeFocusType.None;}
    }
}

public struct PiePosition
{
    public int Pie;
    public int Slice;
    public int Index;

    public PiePosition(int pie, int slice, int index)
    {
        Pie = pie;
        Slice = slice;
        Index = index;
    }


}

public class ProgressPoint
{
    public long                 Id;
    public MapMarkerType        Type;
    public int                  Pie;
    public int                  Slice;
    public bool                 Complete;
    public bool                 Goal;
    public int                  Stars;
    public LifeFocusType        Theme;
    public bool                 Locked;
    public LevelModeType        Mode;
    public int                  Chapter;

    /// <summary>
    /// Id -1 marks a point not yet bound to a marker.
    /// </summary>
    public ProgressPoint()
    {
        this.Id = -1;
        this.Type = MapMarkerType.Level;

    }

    public ProgressPoint(long id, MapMarkerType type)
    {
        this.Id = id;
        this.Type = type;
        this.Pie = 0;
        this.Slice = 0;
    }
    /// <summary>
    /// group becomes Pie and pack becomes Slice.
    /// </summary>
    public ProgressPoint(long id, MapMarkerType type, int group, int pack, int chapter)
    {
        this.Id = id;
        this.Type = type;
        this.Pie = group;
        this.Slice = pack;
        this.Chapter = chapter;
    }

    /// <summary>
    /// Clears play results and locks the point again; Id, Type, Pie, Slice and Theme are kept.
    /// </summary>
    public void ResetProgress()
    {
        Complete = false;
        Goal = false;
        Stars = 0;
        Locked = true;
    }
}

public struct QuoteState
{
    public bool             Favorite;
    public LifeFocusType     Theme;

    public QuoteState(bool fav, LifeFocusType theme)
    {
        Favorite = fav;
        Theme = theme;
    }
}
