using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Job: start a level from the map's pre-game dialog and play it.</summary>
public class PlayTests
{
	// From a fresh install the map rests on the chapter's intro marker: a tap slides it to level 1, a second tap on the
	// focused marker opens its pre-game dialog.
	private const string ToPreGame = "frames 600\ntap 320 568\nframes 100\ntap 320 568\nframes 100\n";
	/// <summary>
	/// Play costs a life only when the level is later quit; see the lives test.
	/// </summary>
	private const string Play = "click UI/PreGameDialog/MainContainer/ButtonPlay\n";
	private const string SkipTutorial = "click Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\n";

	[Fact]
	public void ALevelStartsFromThePreGameDialogAMatchScoresAndCostsAMoveANonMatchSwapsBack()
	{
		// Level 1 (1001) is a fixed 7x7 board: swapping tiles 30 and 31 (row 4, columns 2 and 3) lines up three reds
		// in row 4; swapping the two left tiles of the bottom row matches nothing.
		PlayerRun run = new PlayerRun().Run(ToPreGame + "screen\n" + Play + "frames 300\n" + SkipTutorial + "frames 30\nscreen\n"
			+ "swipe 121 220 187 220\nframes 100\nscreen\n"
			+ "swipe 254 352 320 352\nframes 300\nscreen\nquit\n");

		Assert.Contains("Title \"LEVEL 1\"", run.Screen(0));

		string start = run.Screen(1);
		Assert.Contains("MovesRemaining \"20\"", start);
		Dictionary<string, string> before = Board(start);
		Assert.Equal(49, before.Count);
		// Row 4 is 0-based from the top. Its third and fourth tiles are the pair swapped by the
		// second swipe.
		Assert.Equal(new[] { "Red_Letter", "Red_Letter", "Yellow_Normal", "Red_Normal" }, Row(before, 4).Take(4));

		// The first swipe, (121,220) to (187,220), swapped the bottom row's two left tiles. Cells
		// are about 66 pixels apart, and y 220 is the bottom row.
		string noMatch = run.Screen(2);
		Assert.Contains("MovesRemaining \"20\"", noMatch);
		Assert.Equal(0, BoardScreen.Score(noMatch));
		// A swap that matches nothing swaps back: the board is the same, no move is spent and
		// nothing is scored.
		Assert.Equal(before, Board(noMatch));

		string match = run.Screen(3);
		Assert.Contains("MovesRemaining \"19\"", match);
		Assert.True(BoardScreen.Score(match) > 0, "no score after the match");
		Dictionary<string, string> after = Board(match);
		// The three reds are gone and the tiles above them have fallen into their places; the swapped yellow stays.
		Assert.Equal(new[] { "Purple_Normal", "Green_Normal", "Purple_Normal", "Yellow_Normal" }, Row(after, 4).Take(4));
		// Only tiles above the match fall, so the rows below row 4 are untouched.
		Assert.Equal(Row(before, 5), Row(after, 5));
		Assert.Equal(Row(before, 6), Row(after, 6));
		Assert.True(run.SaveField("Player", "DoomedToLoseLife").Boolean);
	}

	[Fact]
	public void WithNoLivesLeftPlayOpensMoreLivesDialog()
	{
		// Each level quit from the pause dialog costs a life; after five, Play offers more lives instead of the level.
		string quit = "click UI/GameInfoHUD/TopPanel/Exit\nframes 30\nclick UI/PauseDialog/Content/Quit\nframes 30\n"
			+ "click UI/QuitConfirmDialog/Content/Quit\nframes 300\n";
		string script = ToPreGame + Play + "frames 300\n" + SkipTutorial + "frames 30\n" + quit;
		// The first level is quit above; four more quits make five lives spent. The tutorial skip
		// is needed only on the first start.
		for (int i = 0; i < 4; i++)
		{
			// After a quit the map rests on level 1, so one tap on the centre opens its pre-game
			// dialog.
			script += "tap 320 568\nframes 100\n" + Play + "frames 300\n" + quit;
		}
		PlayerRun run = new PlayerRun().Run(script + "screen\ntap 320 568\nframes 100\n" + Play + "frames 60\nscreen\nquit\n");

		Assert.Contains("LivesCount \"0\"", run.Screen(0));
		string screen = run.Screen(1);
		Assert.Contains("MoreLivesDialog", screen);
		Assert.DoesNotContain("GameInfoHUD", screen);
		Assert.DoesNotContain("PreGameDialog", screen);
	}

	/// <summary>The tiles on the board by cell ("row,column", row 0 at the top), each with its tile sprite.</summary>
	private static Dictionary<string, string> Board(string screen)
	{
		List<Tuple<float, float, string>> tiles = new List<Tuple<float, float, string>>();
		// The pattern relies on the exact indentation of 4, 6 and 8 spaces. A tile printed at
		// other depths is not read.
		MatchCollection found = Regex.Matches(screen, @"\n    GameTile @\((-?\d+),(-?\d+)\)\n      Control @\(-?\d+,-?\d+\)\n        Tile \[(\w+)\]");
		foreach (System.Text.RegularExpressions.Match m in found)
		{
			tiles.Add(Tuple.Create(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), m.Groups[3].Value));
		}
		Dictionary<string, string> board = new Dictionary<string, string>();
		// With no tiles, Min and Max would throw on the empty sequence.
		if (tiles.Count == 0)
		{
			return board;
		}
		// Cells are a tile's width apart (the board is 7 wide); a tile may rest a few pixels off its cell after a fall.
		float left = tiles.Min(t => t.Item1), right = tiles.Max(t => t.Item1), top = tiles.Max(t => t.Item2);
		// Dividing by 6 assumes both outer columns are present. For example, 121 to 519 gives
		// about 66.3 pixels a cell.
		float cell = (right - left) / 6f;
		foreach (Tuple<float, float, string> t in tiles)
		{
			// Row 0 is the highest y. Rounding absorbs the few pixels a tile rests off its cell
			// after a fall.
			board[(int)Math.Round((top - t.Item2) / cell) + "," + (int)Math.Round((t.Item1 - left) / cell)] = t.Item3;
		}
		return board;
	}

	private static string[] Row(Dictionary<string, string> board, int row)
	{
		string[] cells = new string[7];
		for (int c = 0; c < 7; c++)
		{
			string tile;
			// A cell with no tile reads as null.
			cells[c] = board.TryGetValue(row + "," + c, out tile) ? tile : null;
		}
		return cells;
	}
}
