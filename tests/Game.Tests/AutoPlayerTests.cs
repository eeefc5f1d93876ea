using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: the autoplayer. The debug menu's AutoPlay opens AutoPlayerSettingsDialog, one row a level of the sequence; a drag
/// on a row's number scroll sets how many times the level is played; Play plays the queue with no further input, each
/// level until its objectives are met (a win when it took no more than the level's moves) or its 100 moves are spent (a
/// loss), and writes the results (the log and GameData/AutoPlayer/*.csv) and the history (GameData/AutoPlayHistoryData.txt).
/// </summary>
public class AutoPlayerTests
{
	/// <summary>
	/// Five fingers open the debug menu; the frames give it and the settings dialog time to appear
	/// before the next click.
	/// </summary>
	private const string OpenSettings = "fingers 5 100 600\nframes 30\nclick DebugMainMenu/MainPanel/LevelSelect/AutoPlay\nframes 60\n";
	private const string Play = "click AutoPlayerSettingsDialog/Content/Play\n";

	/// <summary>Drags the number scroll of the row'th level (0 = 1001) right by a tick (8 pixels) a play.</summary>
	private static string Count(int row, int plays)
	{
		// Presses the row's button at its place, then moves from x 320 by 8 pixels a play; for 2
		// plays it moves to 328 and 336 and lets go at 336.
		string script = "down AutoPlayerSettingsDialog/Content/Scroll/ScrollContent/AutoPlayLevelModule[" + row + "]/PlayCount/NumberScrollModule/Button\n";
		for (int i = 1; i <= plays; i++)
		{
			script += "move " + (320 + 8 * i) + " 300\n";
		}
		return script + "up " + (320 + 8 * plays) + " 300\n";
	}

	[Fact]
	public void TheDebugMenusAutoplayerPlaysTwoLevelsTwiceEachAndRecordsTheirResults()
	{
		// Cactus (1004), whose objectives the autoplayer does not meet in its 100 moves, and 1008, two plays each
		PlayerRun run = new PlayerRun().Run("frames 600\n" + OpenSettings + Count(3, 2) + Count(7, 2) + "screen\n" + Play
			+ "frames 200\nscreen\nframes 12000\nscreen\nquit\n");

		string settings = run.Screen(0);
		// The row's PlayCount is two lines below its LevelId line, so the pattern allows exactly
		// one line between.
		Assert.Matches("LevelId \"1004\" @\\(\\d+,\\d+\\)\n.*\n\\s+PlayCount \"2\"", settings);
		Assert.Matches("LevelId \"1008\" @\\(\\d+,\\d+\\)\n.*\n\\s+PlayCount \"2\"", settings);
		// 1007's row was not dragged, so its count stays 0: each drag sets only its own row.
		Assert.Matches("LevelId \"1007\" @\\(\\d+,\\d+\\)\n.*\n\\s+PlayCount \"0\"", settings);

		// engaged: the level plays in the editor's background with the autoplayer's 100 moves, no input given
		string playing = run.Screen(1);
		Assert.Contains("EditorEnvironment", playing);
		// 90 to 99 moves left of the 100 shows the autoplayer has made moves on its own.
		Assert.Matches("MovesRemaining \"9\\d\"", playing);

		// done: back on the map, no completion screen on the way
		string after = run.Screen(2);
		Assert.Contains("MapHUD", after);
		Assert.DoesNotContain("LevelCompleteDialog", run.Output);
		Assert.DoesNotContain("LevelContinueDialog", run.Output);

		// the results: two attempts each, a win when the moves left are not negative; a lost play spent the 100 moves
		string csv = File.ReadAllText(Directory.GetFiles(Path.Combine(run.DataFolder, "GameData", "AutoPlayer"), "*.csv").Single());
		Assert.Contains(csv.Replace("\n", "\\n"), run.Log.Replace("\n", "\\n"));
		Dictionary<string, List<int>> left = MovesLeft(csv);
		Assert.Equal(new[] { "1004", "1008" }, left.Keys.OrderBy(k => k).ToArray());
		Assert.All(left.Values, l => Assert.Equal(2, l.Count));
		// Moves left count against the level's own 25 moves, so a play that spent the 100 moves
		// leaves 25 - 100 = -75 or less.
		Assert.All(left["1004"], m => Assert.True(m <= 25 - 100));
		Assert.Contains(left["1008"], m => m >= 0);

		// the history: each level's plays, the percent won and the average moves taken
		AutoPlayerHistoryData history = History(run);
		foreach (KeyValuePair<string, List<int>> level in left)
		{
			AutoPlayLevelData h = history.Data[level.Key];
			Assert.Equal(1, h.Ver);
			Assert.Equal(2, h.Plays);
			// Percent is wins over the 2 plays; one win gives 100 * 1 / 2 = 50.
			Assert.Equal(100f * level.Value.Count(m => m >= 0) / 2, h.Percent);
			// Moves taken are 25 minus moves left: left -75 and 5 give 100 and 20, an average of
			// 60.
			Assert.Equal(level.Value.Average(m => 25 - m), h.Moves, 3);
		}
	}

	[Fact]
	public void ASecondBatchAddsOnlyItsOwnPlaysAndAfterwardsLevelsPlayAsUsual()
	{
		// Row 5 is 1006, played once in each of the two batches.
		PlayerRun run = new PlayerRun().Run("frames 600\n" + OpenSettings + Count(5, 1) + Play + "frames 3000\n"
			+ OpenSettings + Count(5, 1) + Play + "frames 3000\n"
			+ "fingers 5 100 600\nframes 30\nclick DebugMainMenu/MainPanel/LevelSelect/Levels\nframes 60\n"
			+ "click DebugLevelsUI/LevelsPanel/DebugLevelsButton[0]/Row\nframes 400\nscreen\nquit\n");

		Assert.Equal(2, Regex.Matches(run.Log, "Auto Player Finished").Count);
		// The history adds up across batches: 1 + 1 = 2 plays.
		Assert.Equal(2, History(run).Data["1006"].Plays);
		// Only one CSV is left, and it lists a single attempt: it holds one batch's plays, while
		// the history holds all of them.
		Assert.Single(MovesLeft(File.ReadAllText(Directory.GetFiles(Path.Combine(run.DataFolder, "GameData", "AutoPlayer"), "*.csv").Single()))["1006"]);

		// the autoplayer is no longer engaged: level 1 loads in its chapter's background with its own 20 moves
		string level = run.Screen();
		Assert.Contains("GrassEnvironment", level);
		Assert.DoesNotContain("EditorEnvironment", level);
		Assert.Contains("MovesRemaining \"20\"", level);
	}

	[Fact]
	public void TheBestMoveIsTheFirstOfThoseThatClearTheMostTiles()
	{
		List<PotentialMatch> moves = new List<PotentialMatch>
		{
			new PotentialMatch(3, new Direction(0), MatchType.Mini3Horz, GameTileType.Red, new List<int> { 4, 5, 6 }),
			new PotentialMatch(9, new Direction(1), MatchType.Small4Vert, GameTileType.Blue, new List<int> { 2, 10, 17, 24 }),
			new PotentialMatch(12, new Direction(2), MatchType.ShapeL, GameTileType.Green, new List<int> { 1, 8, 15, 16, 17 }),
			new PotentialMatch(20, new Direction(3), MatchType.Med5Horz, GameTileType.Red, new List<int> { 19, 21, 22, 23, 18 }),
		};

		// Values are the tiles each move clears (3, 4, 5, 5); the tie between index 2 and 3 goes
		// to the first. An empty list gives -1.
		Assert.Equal(2, MoveEvaluator.EvaluateMoves(moves));
		Assert.Equal(new[] { 3f, 4f, 5f, 5f }, moves.Select(m => m.Value).ToArray());
		Assert.Equal(-1, MoveEvaluator.EvaluateMoves(new List<PotentialMatch>()));
	}

	/// <summary>The moves left of each attempt in the results, by level id.</summary>
	private static Dictionary<string, List<int>> MovesLeft(string csv)
	{
		Dictionary<string, List<int>> found = new Dictionary<string, List<int>>();
		string id = null;
		foreach (string line in csv.Split('\n'))
		{
			System.Text.RegularExpressions.Match level = Regex.Match(line, "^Level \\d+ - ID:(\\d+) ");
			// An attempt line has an empty first column, the attempt number, Win or Lose, the
			// moves left, and n/a in the last column for a loss.
			System.Text.RegularExpressions.Match attempt = Regex.Match(line, "^,\\d+,(Win|Lose),(-?\\d+),(\\d+|n/a)$");
			if (level.Success)
			{
				id = level.Groups[1].Value;
				// A header starts a fresh list, so a repeated level id would drop the attempts
				// read before it.
				found[id] = new List<int>();
			}
			else if (attempt.Success)
			{
				int moves = int.Parse(attempt.Groups[2].Value);
				// A result counts as a win exactly when moves left are not negative, and only a
				// win fills the last column.
				Assert.Equal(moves >= 0 ? "Win" : "Lose", attempt.Groups[1].Value);
				Assert.Equal(moves >= 0, attempt.Groups[3].Value != "n/a");
				// An attempt before any level header leaves id null, and the dictionary indexer
				// throws on a null key.
				found[id].Add(moves);
			}
		}
		return found;
	}

	private static AutoPlayerHistoryData History(PlayerRun run)
	{
		return Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<AutoPlayerHistoryData>(
			File.ReadAllText(Path.Combine(run.DataFolder, "GameData", "AutoPlayHistoryData.txt")));
	}
}
