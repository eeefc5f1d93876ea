using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Job: the chapter editor (ChapterEditorDialog), opened from the level editor's SAVE tab (the debug menu's Create New
/// Level starts the level editor, whose new level is then unassigned). It shows one chapter's markers and levels and
/// the unassigned levels; a level's options select, unassign, copy or delete it; a selected level goes to a place
/// holder or swaps with the next level touched. SaveChanges writes new LevelsData and LevelsPack ("u") versions into
/// GameData/, and the unversioned LevelsData that the next start reads.
/// </summary>
public class ChapterEditorTests
{
	private const string OpenEditor = "frames 600\nfingers 5 100 600\nframes 30\nclick DebugMainMenu/MainPanel/LevelSelect/CreateNewLevel\n"
		+ "frames 300\nclick LevelEditorMenu/Save\nframes 200\n";
	private const string Buttons = "click ChapterEditorDialog/EditView/EditButtons/";
	private const string Info = "Tutorials/UICanvas/EditChapterInfoDialog/Content/";
	private const string Jump = "click ChapterJumpDialog/Content/ChapterJumpButtonModule";
	/// <summary>
	/// Saves, closes the editor and ends the run, so it must come last in a script.
	/// </summary>
	private const string Save = Buttons + "SaveChanges\nframes 10\nclick ChapterEditorDialog/Close\nframes 100\nquit\n";

	/// <summary>A thumbnail of the shown chapter (area 0) or of the unassigned levels (area 1), by its place among its
	/// siblings (a thumbnail that moves goes to the end of its area's children).</summary>
	private static string Thumb(int area, int child, string button)
	{
		// A thumbnail's index changes once a thumbnail before it moves to the end of the area.
		return "click ChapterEditorDialog/ScrollView/ContentArea/ChapterAreaModule[" + area + "]/ChapterArea/LevelsContainer/LevelThumbnailModule["
			+ child + "]/" + button + "\nframes 10\n";
	}

	private static string Option(string button)
	{
		return "click LevelThumbnailOptionsDialog/Panel/" + button + "\nframes 10\n";
	}

	[Fact]
	public void ANewChapterGetsTwoUnassignedLevelsSwappedAndANewNameAndTheNextRunsMapShowsIt()
	{
		// AddLevel puts a second new level beside the level editor's; the new chapter "Garden" (20 place holders after
		// its start portal) takes both in its first two places, then they swap; the chapter info renames it.
		PlayerRun run = new PlayerRun().Run(OpenEditor + "screen\n" + Buttons + "AddLevel\nframes 10\n" + Buttons + "AddChapter\nframes 60\n"
			+ "type " + Info + "ChapterNameObj/ChapterName Garden\ntype " + Info + "MapSceneObj/MapName Map_1\n"
			+ "type " + Info + "EnvironmentSceneObj/EnvironmentScene GrassEnvironment\nclick " + Info + "Save\nframes 60\nscreen\n"
			+ Thumb(1, 0, "NormalButton") + "screen\n" + Option("Select") + Thumb(0, 1, "PlaceHolderButton")
			+ Thumb(1, 0, "NormalButton") + Option("Select") + Thumb(0, 1, "PlaceHolderButton")
			+ Thumb(0, 20, "NormalButton") + Option("Select") + Thumb(0, 21, "NormalButton") + "screen\n"
			+ Buttons + "EditChapterInfo\nframes 60\ntype " + Info + "ChapterNameObj/ChapterName Rose Garden\nclick " + Info + "Save\nframes 60\nscreen\n"
			+ Save);

		string editor = run.Screen(0);
		Assert.Contains("AreaTitle \"Meadow\"", editor);
		Assert.Contains("NameText \"First Steps\"", editor);
		Assert.Contains("AreaTitle \"Unassigned Levels\"", editor);
		Assert.Contains("NameText \"New Level\"", editor);

		string added = run.Screen(1);
		Assert.Contains("AreaTitle \"Garden\"", added);
		// Right after AddChapter, all 20 places of the new chapter are place holders.
		Assert.Equal(20, PlayerRun.Count(added, "NameText \"Place Holder\""));

		string options = run.Screen(2);
		Assert.Contains("LevelThumbnailOptionsDialog", options);
		Assert.DoesNotContain("UnassignButton", options);		// an unassigned level cannot be unassigned

		// Children 20 and 21 are the two placed levels, which moved to the end of the chapter's
		// children; selecting one and then touching the other swaps them, so "New" now comes
		// first.
		string swapped = run.Screen(3);
		Assert.Contains("NameText \"New\" @(585,458)", swapped);
		Assert.Contains("NameText \"New Level\" @(756,458)", swapped);

		// the chapter info keeps the chapter's levels as they were placed
		string renamed = run.Screen(4);
		Assert.Contains("AreaTitle \"Rose Garden\"", renamed);
		Assert.Contains("NameText \"New\" @(585,458)", renamed);
		Assert.Contains("NameText \"New Level\" @(756,458)", renamed);

		LevelsData saved = Saved(run, "LevelsData.bytes");
		// Index 3 is the new chapter, after the three chapters already there.
		AreaData garden = saved.AreasList[3];
		Assert.Equal("Rose Garden", garden.Name);
		Assert.Equal("Map_1", garden.Map);
		Assert.Equal(20, garden.LevelCount);
		// The existing levels fill the sequence up to 12, and Garden adds its 20 places: 12 + 20 =
		// 32.
		Assert.Equal(32, saved.LevelSequence.Count);
		Assert.Equal(new[] { Id(saved, "New"), Id(saved, "New Level") }, saved.LevelSequence.Skip(12).Take(2));
		// The 18 places left after the two levels stay place holders (-1).
		Assert.All(saved.LevelSequence.Skip(14), delegate(long id) { Assert.Equal(-1, id); });
		// The versioned copy is written too, and the manifest names it.
		Assert.Equal("Rose Garden", Saved(run, "LevelsData_1.FULL.2.bytes").AreasList[3].Name);
		Assert.Contains("LevelsData_1.FULL.2", File.ReadAllText(Path.Combine(run.DataFolder, "GameData", "DEV_ManifestData.txt")));

		// The next start reads the saved levels: a level of the new chapter, played from the debug level list and
		// left, returns to that chapter's map (levels 13 and 14, then its place holders).
		PlayerRun next = new PlayerRun(run.DataFolder).Run("frames 600\nfingers 5 100 600\nframes 30\nclick DebugMainMenu/MainPanel/LevelSelect/Levels\n"
			+ "frames 60\nclick DebugLevelsUI/LevelsPanel/DebugLevelsButton[13]/Row\nframes 400\nclick UI/GameInfoHUD/TopPanel/Exit\nframes 30\n"
			+ "click UI/PauseDialog/Content/Quit\nframes 30\nclick UI/QuitConfirmDialog/Content/Quit\nframes 300\nscreen\nquit\n");
		// The map of the second run is the new chapter's map, Map_1, centred on level 13; level
		// 1's marker is absent.
		string map = next.Screen();
		Assert.Contains("AreaName \"Map_1\"", map);
		Assert.Contains("LevelNumber \"13\" @(320,568)", map);
		Assert.Contains("LevelNumber \"14\"", map);
		Assert.DoesNotContain("LevelNumber \"1\"", map);
	}

	[Fact]
	public void UnassignedAndDeletedLevelsLeavePlaceHoldersThatOutlastAnAddedChapterOnlyAnEmptyChapterGoesAndTheLastChapterIsSaved()
	{
		// Forest (chapter 1): unassign Thorny Path, copy Wild Flowers, delete Fireflies, try to delete the chapter; add
		// a chapter ("Untitled"); make "Coming Soon" the last chapter, then delete it (it has no levels).
		PlayerRun run = new PlayerRun().Run(OpenEditor + Buttons + "GoToChapter\nframes 30\n" + Jump + "[1]/Select\nframes 30\nscreen\n"
			+ Thumb(0, 2, "NormalButton") + Option("UnassignButton") + Thumb(0, 2, "NormalButton") + Option("Copy")
			+ Thumb(0, 5, "NormalButton") + Option("Delete") + Buttons + "DeleteChapter\nframes 10\nscreen\n"
			+ Buttons + "AddChapter\nframes 60\nclick " + Info + "Save\nframes 60\n"
			+ Buttons + "GoToChapter\nframes 30\n" + Jump + "[2]/SelectLast\nframes 10\n" + Jump + "[2]/Select\nframes 30\n"
			+ Buttons + "DeleteChapter\nframes 30\nscreen\n" + Save);

		Assert.Contains("AreaTitle \"Forest\"", run.Screen(0));
		string edited = run.Screen(1);
		Assert.Contains("AreaTitle \"Chapter 1: Forest\"", edited);
		// The two place holders are where Thorny Path was unassigned and where Fireflies was
		// deleted.
		Assert.Equal(2, PlayerRun.Count(edited, "NameText \"Place Holder\""));
		Assert.DoesNotContain("Fireflies", edited);
		Assert.Contains("NameText \"COPY:Wild Flowers\"", edited);
		// The chapter still has levels, so DeleteChapter only logs this message.
		Assert.Contains("Could not Delete Chapter. Remove All Levels First!", run.Log);
		Assert.Contains("AreaTitle \"Meadow\"", run.Screen(2));

		LevelsData saved = Saved(run, "LevelsData.bytes");
		// Coming Soon had no levels and was removed, so the added Untitled is third, and it is the
		// last chapter at index 2.
		Assert.Equal(new[] { "Meadow", "Forest", "Untitled" }, saved.AreasList.Select(delegate(AreaData a) { return a.Name; }));
		Assert.Equal(2, saved.LastAreaIndex);
		// the unassigned and the deleted level leave place holders, so Forest keeps its six places; adding a chapter
		// kept Forest's edits
		Assert.Equal(new long[] { 1006, -1, 1008, 1009, -1, 1011, 1012, -1 }, saved.LevelSequence.Skip(5).Take(8));
		// The total stays 32: deleting the empty chapter removes no places.
		Assert.Equal(32, saved.LevelSequence.Count);
		Assert.DoesNotContain(saved.LevelsList, delegate(LevelData l) { return l.ID == 1010; });

		// The unassigned levels go into the "u" pack, compressed like LevelsData.
		LevelsPackData unassigned = DataManager.Instance.DecompressObject<LevelsPackData>(
			File.ReadAllBytes(Path.Combine(run.DataFolder, "GameData", "LevelsPackData.u.bytes")));
		string[] names = unassigned.LevelsList.Select(delegate(LevelData l) { return l.Name; }).ToArray();
		Assert.Contains("Thorny Path", names);
		Assert.Contains("COPY:Wild Flowers", names);
		// A copy gets an ID of its own.
		Assert.NotEqual(Id(saved, "Wild Flowers"), Id(saved, "COPY:Wild Flowers"));
	}

	/// <summary>A LevelsData file that the editor saved in GameData/.</summary>
	private static LevelsData Saved(PlayerRun run, string file)
	{
		return DataManager.Instance.DecompressObject<LevelsData>(File.ReadAllBytes(Path.Combine(run.DataFolder, "GameData", file)));
	}

	private static long Id(LevelsData data, string name)
	{
		// Single throws if no level has the name or more than one does.
		return data.LevelsList.Single(delegate(LevelData l) { return l.Name == name; }).ID;
	}
}
