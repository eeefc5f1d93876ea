using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Job: the level editor. The debug menu's Create New Level (LevelEditor.StartUp) shows a new board for editing under
/// the editor's tabs: SETTINGS (name, board size), TILES (the tile editor: pick a tile, tap the board), OBJECTIVES
/// (moves or time, objectives), PLAY (a test play of the level), SAVE (a new LevelsData version and the developer's
/// manifest in GameData/). The data server serves what the developer publishes: the next start plays the level.
/// </summary>
public class LevelEditorTests
{
	private const string OpenMenu = "fingers 5 100 600\nframes 30\n";
	private const string NewLevel = "frames 600\n" + OpenMenu + "click DebugMainMenu/MainPanel/LevelSelect/CreateNewLevel\nframes 120\n";
	private const string Tile = "click InGameTileEditorDialog/TilesContainer/TileEditButton";
	// a number field is changed by pressing its wheel and dragging right (8 pixels a step on this screen; from 10
	// steps on, tens): here by 20
	private const string Moves20 = "down LevelObjectivesDialog/Limits/MovesLimit/NumberScrollModule/Button\nmove 410 568\nup 410 568\n";
	// in the level, red tiles 0 and 1 and the red tile 10 swiped up into place 2 make a row that hits the rock at 3
	private const string BreakTheRock = "swipe 221 601 221 667\nframes 200\n";

	[Fact]
	public void ANewLevelIsEditedTestPlayedAndSavedAndTheNextStartPlaysItFromThePublishedData()
	{
		PlayerRun run = new PlayerRun().Run(NewLevel + "screen\n"
			// settings: the 8x8 board and a name
			+ "click LevelEditorMenu/Settings\nframes 60\nclick LevelSettingsDialog/BoardSize/BoardSizeButton\nframes 30\n"
			+ "click LevelSettingsDialog/BoardSize/BoardSizeFrame/DropDownItem(Clone)[0]\nframes 30\n"
			+ "type LevelSettingsDialog/LevelName Garden Test\n"
			// tiles: three reds, two rocks and a hole in the corner
			+ "click LevelEditorMenu/Tiles\nframes 60\n" + Tile + "[6]\ntap 88 667\ntap 154 667\ntap 221 601\n"
			+ Tile + "[36]\ntap 287 667\ntap 353 402\n" + Tile + "[0]\ntap 552 203\nframes 10\nscreen\n"
			// objectives: 20 moves, clear 2 rocks
			+ "click LevelEditorMenu/Objectives\nframes 60\n" + Moves20
			+ "click LevelObjectivesDialog/Objectives/Objective1/Objective1Button\nframes 30\n"
			+ "click LevelObjectivesDialog/ActiveDropDown/Objective1Frame/DropDownItem(Clone)[1]\nframes 30\n"
			+ "down LevelObjectivesDialog/Objectives/Objective1/ObjectiveOneAmount/NumberScrollModule/Button\nmove 340 568\nup 340 568\n"
			// test play, a move, save
			+ "click LevelEditorMenu/Play\nframes 400\nscreen\n" + BreakTheRock + "screen\nclick LevelEditorMenu/Save\nframes 60\nscreen\nquit\n");

		string opened = run.Screen(0);
		Assert.Contains("LevelEditorMenu", opened);
		Assert.Contains("Tile [Blue_Normal]", opened);		// the tile editor's choices
		// a 9x9 board of random tiles, not played (and the tile editor's random tile button)
		Assert.Equal(81 + 1, PlayerRun.Count(opened, "Tile [Editor_RandomColor] @"));
		Assert.DoesNotContain("LevelFailDialog", opened);
		string painted = run.Screen(1);
		Assert.Equal(58 + 1, PlayerRun.Count(painted, "Tile [Editor_RandomColor] @"));		// 8x8, less three reds, two rocks, a hole
		Assert.Contains("RockTile @(287,667)", painted);
		Assert.Contains("BoardTabLabel \"BOARD\"", painted);
		Assert.DoesNotContain("\n  Board (button)", painted);		// the board's parent is not the menu's tab

		Assert.Contains("MovesRemaining \"20\"", run.Screen(2));
		Assert.Contains("Count \"2\"", run.Screen(2));
		Assert.Contains("MovesRemaining \"19\"", run.Screen(3));
		Assert.Contains("Count \"1\"", run.Screen(3));
		Assert.DoesNotContain("RockTile @(287,667)", run.Screen(3));
		Assert.Contains("RockTile @(287,667)", run.Screen(4));		// back to the edited board
		Assert.DoesNotContain("\nException:", run.Log);		// the number wheels over the board: it is not played

		string gameData = Path.Combine(run.DataFolder, "GameData");
		LevelsData shipped = Shipped();
		LevelsData saved = DataManager.Instance.DecompressObject<LevelsData>(File.ReadAllBytes(Path.Combine(gameData, "LevelsData_1.1.2.bytes")));
		Assert.Equal(shipped.LevelsList.Count + 1, saved.LevelsList.Count);
		LevelData level = saved.LevelsList.Last();
		Assert.Equal("Garden Test", level.Name);
		Assert.Equal(8, level.Width);
		Assert.Equal(20, level.GamePlay.Moves);
		Assert.Equal(ObjectiveType.ClearRocks, level.Objectives[0].Type);
		Assert.Equal(2, level.Objectives[0].Amount);
		Assert.True(level.Grid[1].Tile == GameTileType.Red && !level.Grid[1].Rand);
		Assert.True(level.Grid[3].Board == BoardTileType.Block && level.Grid[3].ObstacleSettings == 1);
		Assert.True(level.Grid[4].Board == BoardTileType.Normal && level.Grid[4].Rand);
		Assert.Equal(BoardTileType.Empty, level.Grid[63].Board);

		// the developer publishes the new version with the manifest that the editor wrote
		string cdn = Path.Combine(Path.GetTempPath(), "bold-moves-cdn-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(cdn);
		foreach (string file in Directory.GetFiles(ShippedFolder()))
		{
			File.Copy(file, Path.Combine(cdn, Path.GetFileName(file)));
		}
		File.Copy(Path.Combine(gameData, "LevelsData_1.1.2.bytes"), Path.Combine(cdn, "LevelsData_1.1.2.bytes"));
		File.Copy(Path.Combine(gameData, "DEV_ManifestData.txt"), Path.Combine(cdn, "ManifestData.txt"), true);
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", cdn);
		PlayerRun next;
		try
		{
			next = new PlayerRun(run.DataFolder).Run("frames 600\n" + OpenMenu + "click DebugMainMenu/MainPanel/LevelSelect/Levels\nframes 60\nscreen\n"
				+ "click DebugLevelsUI/LevelsPanel/DebugLevelsButton[" + shipped.LevelsList.Count + "]/Row\nframes 400\nscreen\n"
				+ BreakTheRock + "screen\nquit\n");
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_DATA", null);
		}
		Assert.Equal("LevelsData_1.1.2.bytes", next.SaveField("DataVersions", "Levels").String);
		Assert.Contains("LevelName \"Garden Test (8x8)\"", next.Screen(0));
		string played = next.Screen(1);
		Assert.Contains("MovesRemaining \"20\"", played);
		Assert.Contains("Count \"2\"", played);
		Assert.Contains("RockTile @(287,667)", played);
		Assert.DoesNotContain("GameTile @(552,203)", played);		// the hole
		Assert.Contains("Count \"1\"", next.Screen(2));
	}

	/// <summary>A shipped level opened from the level list's Edit is saved in its place: the board stored from the
	/// editor's tiles is the level's own (fixed, random and hole tiles, obstacles and their settings).</summary>
	[Fact]
	public void AShippedLevelEditedAndSavedKeepsItsPlaceAndItsBoard()
	{
		const int Row = 5;
		PlayerRun run = new PlayerRun().Run("frames 600\n" + OpenMenu + "click DebugMainMenu/MainPanel/LevelSelect/Levels\nframes 60\n"
			+ "click DebugLevelsUI/LevelsPanel/DebugLevelsButton[" + Row + "]/Row/Edit\nframes 120\nscreen\n"
			+ "click LevelEditorMenu/Objectives\nframes 60\n" + Moves20 + "click LevelEditorMenu/Save\nframes 60\nquit\n");

		Assert.Contains("FrozenObstacle @", run.Screen(0));
		LevelsData shipped = Shipped();
		LevelsData saved = DataManager.Instance.DecompressObject<LevelsData>(
			File.ReadAllBytes(Path.Combine(run.DataFolder, "GameData", "LevelsData_1.1.2.bytes")));
		Assert.Equal(shipped.LevelsList.Select(delegate(LevelData l) { return l.ID; }), saved.LevelsList.Select(delegate(LevelData l) { return l.ID; }));
		Assert.Equal(shipped.LevelsList[Row].GamePlay.Moves + 20, saved.LevelsList[Row].GamePlay.Moves);
		Assert.Equal(shipped.LevelsList[Row].Grid.Select(delegate(GameTileData t) { return t.Data; }),
			saved.LevelsList[Row].Grid.Select(delegate(GameTileData t) { return t.Data; }));
	}

	/// <summary>With no moves and a time limit the level plays against the clock: the test play's HUD counts seconds
	/// (it is made anew for the level, not the one the editor left over the board).</summary>
	[Fact]
	public void ATimeLimitWithoutMovesTestPlaysAgainstTheClock()
	{
		PlayerRun run = new PlayerRun().Run(NewLevel + "click LevelEditorMenu/Objectives\nframes 60\n"
			+ "down LevelObjectivesDialog/Limits/TimeLimit/NumberScrollModule/Button\nmove 410 568\nup 410 568\n"
			+ "click LevelEditorMenu/Play\nframes 200\nscreen\nquit\n");

		string played = run.Screen();
		Assert.Contains("TimeContainer", played);
		Assert.Matches("SecondsLeft \"(1[0-9]|20)\"", played);
		Assert.DoesNotContain("MovesRemaining", played);
	}

	/// <summary>A time limit saved (the tab left), then moves set: the level is no longer played against the clock.</summary>
	[Fact]
	public void MovesSetAfterATimeLimitTestPlayAgainstTheMoves()
	{
		PlayerRun run = new PlayerRun().Run(NewLevel + "click LevelEditorMenu/Objectives\nframes 60\n"
			+ "down LevelObjectivesDialog/Limits/TimeLimit/NumberScrollModule/Button\nmove 410 568\nup 410 568\n"
			+ "click LevelEditorMenu/Settings\nframes 60\nclick LevelEditorMenu/Objectives\nframes 60\n" + Moves20
			+ "click LevelEditorMenu/Play\nframes 200\nscreen\nquit\n");

		string played = run.Screen();
		Assert.Contains("MovesRemaining \"20\"", played);
		Assert.DoesNotContain("OUT OF TIME", played);
	}

	private static string ShippedFolder()
	{
		return Path.Combine(PlayerRun.AssetsFolder(), "Resources", "Data");
	}

	private static LevelsData Shipped()
	{
		return DataManager.Instance.DecompressObject<LevelsData>(File.ReadAllBytes(Path.Combine(ShippedFolder(), "LevelsData.bytes")));
	}
}
