using System.Collections.Generic;
using System.Text;

/// <summary>
/// The player's progress through the game: the chapters (areas) of the level sequence and their map markers,
/// the pies (pack groups of the content) with their six slices of levels, the theme chosen for each slice and
/// the quotes its levels show, the saved level results, and where the player stands on the map.
/// Parse builds the structure from the levels and content data; the Update methods fill it from the save data.
/// </summary>
public class ProgressManager
{
	public const int SlicesPerPie = 6;

	private ContentData mData;
	private List<Chapter> mChapters = new List<Chapter>();
	private List<ProgressPoint> mMarkers = new List<ProgressPoint>();
	private List<ProgressPie> mPies = new List<ProgressPie>();
	private Dictionary<long, PiePosition> mLevelPositions = new Dictionary<long, PiePosition>();
	private Dictionary<long, QuoteState> mQuotes = new Dictionary<long, QuoteState>();

	private ProgressPoint mCurrentPlayerMarker;
	private ProgressPoint mLastPlayerMarker;
	private long mCurrentActiveLevel;
	private long mLastCompletedLevel;
	private int mCurrentPie;

	/// <summary>
	/// The ultimate order (1 = first) of each level of the level sequence.
	/// </summary>
	public Dictionary<long, int> mLevelIdToUltOrder = new Dictionary<long, int>();

	#region Properties
	public ContentData Data { get { return mData; } }
	public List<Chapter> Chapters { get { return mChapters; } }
	public List<ProgressPoint> Markers { get { return mMarkers; } }
	public List<ProgressPie> Pies { get { return mPies; } }

	/// <summary>
	/// The pie the player is filling: the pie of the last slice that has a theme.
	/// </summary>
	public ProgressPie CurrentPie
	{
		get
		{
			if( mCurrentPie < 0 || mCurrentPie >= mPies.Count )
			{
				return null;
			}
			return mPies[mCurrentPie];
		}
	}

	/// <summary>
	/// The marker the player stands at: the first level not beaten yet, or the goal marker of a slice whose theme is
	/// still to be chosen, whichever comes first.
	/// </summary>
	public ProgressPoint CurrentPlayerMarker { get { return mCurrentPlayerMarker; } }

	/// <summary>
	/// The marker the player stood at before the last change of progress (the player marker moves from it).
	/// </summary>
	public ProgressPoint LastPlayerMarker { get { return mLastPlayerMarker; } }

	/// <summary>
	/// The first level of the sequence that has no score yet (the last level once all are beaten).
	/// </summary>
	public long CurrentActiveLevel { get { return mCurrentActiveLevel; } }

	/// <summary>
	/// The furthest level of the sequence that has a score (0 if none).
	/// </summary>
	public long LastCompletedLevel { get { return mLastCompletedLevel; } }
	#endregion

	#region Initialization
	public void Initialize()
	{
		mChapters.Clear();
		mMarkers.Clear();
		mPies.Clear();
		mLevelPositions.Clear();
		mQuotes.Clear();
		mLevelIdToUltOrder.Clear();
		mCurrentPlayerMarker = null;
		mLastPlayerMarker = null;
		mCurrentPie = 0;
	}

	/// <summary>
	/// Builds the pies, slices, chapters and markers from the level sequence, the areas and the content data.
	/// </summary>
	public void Parse(ContentData content)
	{
		mData = content;
		BuildProgress();
		Logger.Log("Progress parsed: " + mChapters.Count + " chapters, " + mMarkers.Count + " markers, " + mPies.Count + " pies", 1, LogTag.Progress);
	}

	/// <summary>
	/// Reads the saved progress once the save data is loaded.
	/// </summary>
	public void Setup()
	{
		VerifyInitialSliceData();
		UpdateAllProgress();
	}

	/// <summary>
	/// Rebuilds everything after the level sequence changed (chapter editor).
	/// </summary>
	public void ReloadLevels()
	{
		BuildProgress();
		UpdateAllProgress();
	}

	private void BuildProgress()
	{
		mChapters.Clear();
		mMarkers.Clear();
		mPies.Clear();
		mLevelPositions.Clear();
		mLevelIdToUltOrder.Clear();
		mCurrentPlayerMarker = null;
		mLastPlayerMarker = null;

		List<long> sequence = Game.Instance.LevelSequence;
		for( int i = 0; i < sequence.Count; i++ )
		{
			mLevelIdToUltOrder[sequence[i]] = i + 1;
		}

		// Pies: each pack group is a pie of six slices, each slice holds PackLength levels of the sequence.
		List<PiePosition> positions = new List<PiePosition>();
		int levelIndex = 0;
		int packGroups = ( mData != null && mData.PackGroups != null ) ? mData.PackGroups.Count : 0;
		for( int p = 0; p < packGroups; p++ )
		{
			ProgressPie pie = new ProgressPie();
			pie.PieLevel = p;
			pie.SliceSize = mData.PackGroups[p].PackLength;

			for( int s = 0; s < SlicesPerPie; s++ )
			{
				ProgressSlice slice = new ProgressSlice();
				slice.Theme = SliceTheme.Default;

				for( int k = 0; k < pie.SliceSize && levelIndex < sequence.Count; k++ )
				{
					slice.Levels.Add(sequence[levelIndex]);
					positions.Add(new PiePosition(p, s, k));
					mLevelPositions[sequence[levelIndex]] = new PiePosition(p, s, k);
					levelIndex++;
				}
				pie.Slices.Add(slice);
			}
			mPies.Add(pie);
		}

		// Chapters and their markers: a start portal (not in the first chapter), a marker at the start of each slice,
		// the level markers, and the end portal.
		List<AreaData> areas = Game.Instance.Areas;
		levelIndex = 0;
		for( int c = 0; c < areas.Count; c++ )
		{
			int lastLevel;
			Chapter chapter = new Chapter(c, areas[c], levelIndex, out lastLevel);
			chapter.MoveMarkerPointers(mMarkers.Count);

			if( c > 0 )
			{
				mMarkers.Add(new ProgressPoint(GameUtils.CalculatePortalID(c, true), MapMarkerType.Portal, 0, 0, c));
			}

			for( int i = levelIndex; i < lastLevel && i < sequence.Count; i++ )
			{
				long id = sequence[i];
				if( i < positions.Count )
				{
					PiePosition pos = positions[i];
					if( pos.Index == 0 )
					{
						MapMarkerType type = ( pos.Pie == 0 && pos.Slice == 0 ) ? MapMarkerType.Intro : MapMarkerType.Progress;
						mMarkers.Add(new ProgressPoint(GameUtils.CalculateSliceId(pos.Pie, pos.Slice), type, pos.Pie, pos.Slice, c));
					}
					mMarkers.Add(new ProgressPoint(id, MapMarkerType.Level, pos.Pie, pos.Slice, c));
				}
				else
				{
					mMarkers.Add(new ProgressPoint(id, MapMarkerType.Level, -1, -1, c));
				}

				LevelData level = Game.Instance.GetLevelDataByID(id);
				if( level != null )
				{
					mMarkers[mMarkers.Count - 1].Mode = level.Mode;
				}
			}

			ProgressPoint endPortal = new ProgressPoint(GameUtils.CalculatePortalID(c, false), MapMarkerType.Portal, 0, 0, c);
			endPortal.Goal = ( c == areas.Count - 1 );
			mMarkers.Add(endPortal);

			chapter.MarkerCount = mMarkers.Count - chapter.StartMarkerIndex;
			mChapters.Add(chapter);
			levelIndex = lastLevel;
		}
	}
	#endregion

	#region Save Data
	/// <summary>
	/// The first slice is not chosen by the player: give it its theme if the save has none (fresh or cleared save).
	/// </summary>
	public void VerifyInitialSliceData()
	{
		if( mPies.Count == 0 )
		{
			return;
		}

		SliceSaveData first = SaveUtils.GetSliceSaveData(0, 0);
		if( !IsTheme(first.Theme) )
		{
			SaveThemeProgress(0, 0, LifeFocusType.Love, false);
		}
	}

	/// <summary>
	/// Saves a level's result (score and stars are only ever raised).
	/// </summary>
	public void SaveLevelProgress(long levelId, int score, int stars, bool update)
	{
		SaveUtils.SaveLevelResults(levelId, score, stars);

		if( update )
		{
			UpdateLevelChanges();
		}
	}

	/// <summary>
	/// Saves the theme chosen for a slice with the quotes its levels get from that theme's pack. Choosing it completes
	/// the slice before (and with the last slice, its pie).
	/// </summary>
	public void SaveThemeProgress(int pie, int slice, LifeFocusType theme, bool update)
	{
		SaveUtils.SaveSliceTheme(pie, slice, theme);
		SaveUtils.SaveSliceQuotes(pie, slice, GetPackQuotes(pie, theme));

		if( pie > 0 || slice > 0 )
		{
			int lastPie;
			int lastSlice;
			GetLastPieSlice(pie, slice, out lastPie, out lastSlice);
			SaveUtils.SaveSliceComplete(lastPie, lastSlice);
			if( lastSlice == SlicesPerPie - 1 )
			{
				SaveUtils.SavePieComplete(lastPie);
			}
		}

		if( update )
		{
			UpdateThemeChanges();
		}
	}

	/// <summary>
	/// Re-reads the level results and moves the player's position.
	/// </summary>
	public void UpdateLevelChanges()
	{
		UpdateMarkers();
	}

	/// <summary>
	/// Re-reads the slice themes and quotes and updates the markers.
	/// </summary>
	public void UpdateThemeChanges()
	{
		LoadSlices();
		UpdateMarkers();
	}

	/// <summary>
	/// Re-reads all the saved progress.
	/// </summary>
	public void UpdateAllProgress()
	{
		LoadSlices();
		UpdateMarkers();
	}

	/// <summary>
	/// Gives each slice the quotes saved for it, or those of its theme's pack, and files every quote under its theme.
	/// </summary>
	public void RefreshAllContent()
	{
		mQuotes.Clear();
		for( int p = 0; p < mPies.Count; p++ )
		{
			for( int s = 0; s < mPies[p].Slices.Count; s++ )
			{
				ProgressSlice slice = mPies[p].Slices[s];
				SliceSaveData save = SaveUtils.GetSliceSaveData(p, s);

				bool saved = false;
				for( int i = 0; i < save.Quotes.Count; i++ )
				{
					if( save.Quotes[i] != 0 )
					{
						saved = true;
						break;
					}
				}

				slice.Quotes = saved ? save.Quotes : GetPackQuotes(p, slice.Theme);

				if( IsTheme(slice.Theme) )
				{
					for( int i = 0; i < slice.Quotes.Count; i++ )
					{
						mQuotes[slice.Quotes[i]] = new QuoteState(SaveUtils.GetQuoteFavorite(slice.Quotes[i]), slice.Theme);
					}
				}
			}
		}
	}

	private void LoadSlices()
	{
		for( int p = 0; p < mPies.Count; p++ )
		{
			for( int s = 0; s < mPies[p].Slices.Count; s++ )
			{
				SliceSaveData save = SaveUtils.GetSliceSaveData(p, s);
				mPies[p].Slices[s].Theme = IsTheme(save.Theme) ? save.Theme : SliceTheme.Default;
				mPies[p].Slices[s].Complete = save.Complete;
			}
		}
		RefreshAllContent();
	}

	/// <summary>
	/// Sets each marker's completion, stars, theme and lock from the saved progress, and finds where the player stands.
	/// </summary>
	private void UpdateMarkers()
	{
		int currentIndex = -1;
		bool goalFound = false;
		mCurrentPie = 0;

		for( int i = 0; i < mMarkers.Count; i++ )
		{
			ProgressPoint marker = mMarkers[i];

			if( marker.Type == MapMarkerType.Level )
			{
				LevelSaveData lsd = SaveUtils.GetLevelSaveData(marker.Id);
				marker.Complete = lsd.Score > 0;
				marker.Stars = lsd.StarCount;
				marker.Theme = GetSliceTheme(marker.Pie, marker.Slice);

				if( !marker.Complete && currentIndex < 0 )
				{
					currentIndex = i;
				}
			}
			else if( marker.Type == MapMarkerType.Progress || marker.Type == MapMarkerType.Intro )
			{
				bool themed = SliceHasTheme(marker.Pie, marker.Slice);
				marker.Complete = themed;
				marker.Goal = false;
				marker.Theme = themed ? GetSliceTheme(marker.Pie, marker.Slice) : SliceTheme.Default;

				if( themed )
				{
					mCurrentPie = marker.Pie;
				}
				else
				{
					if( !goalFound )
					{
						// The next slice to reach: its marker shows the theme of the slice that leads to it.
						goalFound = true;
						int lastPie;
						int lastSlice;
						GetLastPieSlice(marker.Pie, marker.Slice, out lastPie, out lastSlice);
						marker.Goal = true;
						marker.Theme = GetSliceTheme(lastPie, lastSlice);
					}

					if( currentIndex < 0 )
					{
						currentIndex = i;
					}
				}
			}
			else
			{
				marker.Complete = currentIndex < 0;
			}

			marker.Locked = currentIndex >= 0 && i > currentIndex;
		}

		if( currentIndex < 0 )
		{
			currentIndex = mMarkers.Count - 1;
		}

		ProgressPoint current = currentIndex >= 0 ? mMarkers[currentIndex] : null;
		if( current != mCurrentPlayerMarker )
		{
			mLastPlayerMarker = ( mCurrentPlayerMarker != null ) ? mCurrentPlayerMarker : current;
			mCurrentPlayerMarker = current;
		}

		// The level to play next and the last one beaten
		List<long> sequence = Game.Instance.LevelSequence;
		mCurrentActiveLevel = sequence.Count > 0 ? sequence[sequence.Count - 1] : 0;
		mLastCompletedLevel = 0;
		bool activeFound = false;
		for( int i = 0; i < sequence.Count; i++ )
		{
			if( SaveUtils.GetLevelSaveData(sequence[i]).Score > 0 )
			{
				mLastCompletedLevel = sequence[i];
			}
			else if( !activeFound )
			{
				activeFound = true;
				mCurrentActiveLevel = sequence[i];
			}
		}
	}
	#endregion

	#region Queries
	/// <summary>
	/// The ultimate order of a level in the level sequence (1 = first, 0 if it is not in it).
	/// </summary>
	public int GetLevelOrder(long levelId)
	{
		int order;
		if( mLevelIdToUltOrder.TryGetValue(levelId, out order) )
		{
			return order;
		}
		return 0;
	}

	/// <summary>
	/// The index of the chapter that holds the marker with this id (-1 if none does).
	/// </summary>
	public int GetAreaOfMarkerId(long id)
	{
		for( int c = 0; c < mChapters.Count; c++ )
		{
			int end = mChapters[c].StartMarkerIndex + mChapters[c].MarkerCount;
			for( int i = mChapters[c].StartMarkerIndex; i < end; i++ )
			{
				if( mMarkers[i].Id == id )
				{
					return c;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// The index of the chapter that holds the marker of a slice (-1 if none does).
	/// </summary>
	public int GetAreaOfSlice(int pie, int slice)
	{
		for( int i = 0; i < mMarkers.Count; i++ )
		{
			if( ( mMarkers[i].Type == MapMarkerType.Progress || mMarkers[i].Type == MapMarkerType.Intro )
			   && mMarkers[i].Pie == pie && mMarkers[i].Slice == slice )
			{
				return mMarkers[i].Chapter;
			}
		}
		return -1;
	}

	public ProgressPoint GetMarkerForLevel(long levelId)
	{
		for( int i = 0; i < mMarkers.Count; i++ )
		{
			if( mMarkers[i].Type == MapMarkerType.Level && mMarkers[i].Id == levelId )
			{
				return mMarkers[i];
			}
		}
		return null;
	}

	public ProgressPoint GetStartPortalMarker(int area)
	{
		return GetPortalMarker(GameUtils.CalculatePortalID(area, true));
	}

	public ProgressPoint GetEndPortalMarker(int area)
	{
		return GetPortalMarker(GameUtils.CalculatePortalID(area, false));
	}

	private ProgressPoint GetPortalMarker(long id)
	{
		for( int i = 0; i < mMarkers.Count; i++ )
		{
			if( mMarkers[i].Type == MapMarkerType.Portal && mMarkers[i].Id == id )
			{
				return mMarkers[i];
			}
		}
		return null;
	}

	public bool GetPieAndSliceOfLevel(long levelId, out int pie, out int slice)
	{
		PiePosition pos;
		if( mLevelPositions.TryGetValue(levelId, out pos) )
		{
			pie = pos.Pie;
			slice = pos.Slice;
			return true;
		}
		pie = -1;
		slice = -1;
		return false;
	}

	/// <summary>
	/// The slice before a slice (the last slice of the pie before for a first slice).
	/// </summary>
	public void GetLastPieSlice(int pie, int slice, out int lastPie, out int lastSlice)
	{
		lastPie = pie;
		lastSlice = slice - 1;
		if( lastSlice < 0 )
		{
			if( pie > 0 )
			{
				lastPie = pie - 1;
				lastSlice = SlicesPerPie - 1;
			}
			else
			{
				lastPie = 0;
				lastSlice = 0;
			}
		}
	}

	public List<long> GetLevelsInProgressPack(int pie, int slice)
	{
		ProgressSlice s = GetSlice(pie, slice);
		return s != null ? new List<long>(s.Levels) : new List<long>();
	}

	/// <summary>
	/// The number of levels (and quotes) of a slice.
	/// </summary>
	public int GetSliceSize(int pie, int slice)
	{
		if( pie < 0 || pie >= mPies.Count )
		{
			return 0;
		}
		return mPies[pie].SliceSize;
	}

	/// <summary>
	/// The theme of a slice (SliceTheme.Default while none is chosen, None for no slice).
	/// </summary>
	public LifeFocusType GetSliceTheme(int pie, int slice)
	{
		ProgressSlice s = GetSlice(pie, slice);
		return s != null ? s.Theme : LifeFocusType.None;
	}

	public bool SliceHasTheme(int pie, int slice)
	{
		return IsTheme(GetSliceTheme(pie, slice));
	}

	public LifeFocusType GetThemeOfLevel(long levelId)
	{
		int pie;
		int slice;
		if( GetPieAndSliceOfLevel(levelId, out pie, out slice) )
		{
			return GetSliceTheme(pie, slice);
		}
		return LifeFocusType.None;
	}

	/// <summary>
	/// The unique id of the phrase a level shows (-1 if the level has none).
	/// </summary>
	public long GetLevelPhrase(long levelId)
	{
		PiePosition pos;
		if( mLevelPositions.TryGetValue(levelId, out pos) )
		{
			ProgressSlice slice = GetSlice(pos.Pie, pos.Slice);
			if( pos.Index < slice.Quotes.Count )
			{
				return slice.Quotes[pos.Index];
			}
		}
		return -1;
	}

	public LifeFocusType GetQuoteTheme(long quoteId)
	{
		QuoteState state;
		if( mQuotes.TryGetValue(quoteId, out state) )
		{
			return state.Theme;
		}
		return LifeFocusType.None;
	}

	public bool IsQuoteFavorite(long quoteId)
	{
		QuoteState state;
		if( mQuotes.TryGetValue(quoteId, out state) )
		{
			return state.Favorite;
		}
		return SaveUtils.GetQuoteFavorite(quoteId);
	}

	public void SetQuoteFavorite(long quoteId, bool favorite)
	{
		SaveUtils.SaveQuoteFavorite(quoteId, favorite);

		QuoteState state;
		if( mQuotes.TryGetValue(quoteId, out state) )
		{
			state.Favorite = favorite;
			mQuotes[quoteId] = state;
		}
		else
		{
			mQuotes[quoteId] = new QuoteState(favorite, LifeFocusType.None);
		}

		TelemetryManager.ProcessFavoriteQuote(quoteId, favorite);
	}

	private ProgressSlice GetSlice(int pie, int slice)
	{
		if( pie < 0 || pie >= mPies.Count || slice < 0 || slice >= mPies[pie].Slices.Count )
		{
			return null;
		}
		return mPies[pie].Slices[slice];
	}

	/// <summary>
	/// The phrase ids of a theme's pack in a pack group (empty if it has none).
	/// </summary>
	private List<long> GetPackQuotes(int pie, LifeFocusType theme)
	{
		if( mData == null || pie < 0 || pie >= mData.PackGroups.Count || mData.PackGroups[pie].Packs == null )
		{
			return new List<long>();
		}

		PackData pack;
		if( mData.PackGroups[pie].Packs.TryGetValue(theme.ToString(), out pack) && pack.PhraseIDs != null )
		{
			return new List<long>(pack.PhraseIDs);
		}
		return new List<long>();
	}

	/// <summary>
	/// Whether a theme is one the player chose (not the default of an unchosen slice).
	/// </summary>
	private bool IsTheme(LifeFocusType theme)
	{
		return theme != LifeFocusType.None && theme != SliceTheme.Default;
	}
	#endregion

	#region Debug
	public void PrintChapterAndThemeProgress()
	{
		for( int i = 0; i < mChapters.Count; i++ )
		{
			mChapters[i].PrintChapterData();
		}

		StringBuilder sb = new StringBuilder("THEME PROGRESS\n");
		for( int p = 0; p < mPies.Count; p++ )
		{
			sb.Append("PIE " + p + ( mPies[p].Complete ? " (Complete)" : "" ) + "\n");
			for( int s = 0; s < mPies[p].Slices.Count; s++ )
			{
				ProgressSlice slice = mPies[p].Slices[s];
				sb.Append("     - Slice " + s + ": " + slice.Theme + " (" + ( slice.Complete ? "Complete" : "Incomplete" ) + ") - Levels: " + slice.Levels.Count + " Quotes: " + slice.Quotes.Count + "\n");
			}
		}
		sb.Append("Current Player Marker: " + ( mCurrentPlayerMarker != null ? mCurrentPlayerMarker.Type + " " + mCurrentPlayerMarker.Id : "none" ) + " - Active Level: " + mCurrentActiveLevel);
		Logger.Log(sb.ToString(), 1, LogTag.Progress);
	}
	#endregion
}
