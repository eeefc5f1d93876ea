using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: the power-ups of the game HUD, the pre-game boosters and the special tiles. A fresh install owns no power-up:
/// the debug menu fills them (five each) and its level list starts a level straight away. Level 5 (1005, 8x8) unlocks
/// the four in-game power-ups. Its cells stand on the screen at x = 88 + 66.3 * column, y = 667 - 66.3 * row.
/// The board is read a set number of frames after a move, while what it cleared is gone and before the tiles above
/// fall in (the game runs on a fixed time step, so the same frame shows the same board on every run). The game shows a
/// hint after five idle seconds, during which the HUD's buttons wait: the scripts act before that.
/// </summary>
public class PowerUpTests
{
	/// <summary>
	/// Six hundred frames let the game start; the five-finger touch at (100,600) opens the debug
	/// menu that the next steps click through.
	/// </summary>
	private const string OpenDebug = "frames 600\nfingers 5 100 600\nframes 30\n";
	private const string FillBoosters = "click DebugMainMenu/MainPanel/Buttons/Slot9\nframes 30\n";
	private const string Hud = "click UI/GameHUD/BotPanel/";

	/// <summary>
	/// Row is the zero-based row of the debug level list: Level(4) starts level 5, Level(2) level
	/// 3, Level(0) level 1.
	/// </summary>
	private static string Level(int row)
	{
		return "click DebugMainMenu/MainPanel/LevelSelect/Levels\nframes 60\nclick DebugLevelsUI/LevelsPanel/DebugLevelsButton[" + row + "]/Row\nframes 200\n";
	}

	[Fact]
	public void EachInGamePowerUpActsOnTheTilesItIsUsedOnAndCostsOne()
	{
		// Taps follow the cell formula: (88,402) is row (667-402)/66.3 = 4, column 0; (154,269) is
		// (6,1); (353,402) is (4,4). The frames after each step set which board is read, so
		// another count reads another board.
		PlayerRun run = new PlayerRun().Run(OpenDebug + FillBoosters + Level(4) + "screen\n"
			// break (4,0)
			+ Hud + "PowerBreak\nframes 30\ntap 88 402\nframes 100\nscreen\n"
			// swap (6,0) with the tile beside it
			+ Hud + "PowerSwap\nframes 30\ntap 88 269\nframes 10\ntap 154 269\nframes 60\nscreen\n"
			// a star on (4,4): its neighbours take its colour (then the match this makes is played)
			+ Hud + "PowerStar\nframes 30\ntap 353 402\nframes 24\nscreen\nframes 100\n"
			// drag through (0,0), (0,1), (0,2) and down to (1,2): the path is washed away
			+ Hud + "PowerDrag\nframes 30\ndown 88 667\nmove 154 667\nmove 221 667\nmove 221 601\nup 221 601\nframes 14\nscreen\n"
			+ "frames 150\nscreen\nquit\n");

		Dictionary<string, string> start = Board(run.Screen(0));
		// Five from the debug menu, none spent yet.
		Assert.Contains("PowerBreakLeft \"5\"", run.Screen(0));

		// the tiles above the broken one fell into its place; the rest of the board stays
		Dictionary<string, string> broken = Board(run.Screen(1));
		// Breaking (4,0) moves rows 0..3 of column 0 down by one; row 0 takes a new tile, which is
		// not checked.
		for (int r = 0; r < 4; r++)
		{
			Assert.Equal(start[r + ",0"], broken[(r + 1) + ",0"]);
		}
		// This holds only if nothing outside column 0 moved.
		Assert.DoesNotContain(Changed(start, broken), c => !c.EndsWith(",0"));
		Assert.Contains("PowerBreakLeft \"4\"", run.Screen(1));

		Dictionary<string, string> swapped = Board(run.Screen(2));
		// Changed returns cells in row order, so "6,0" comes before "6,1".
		Assert.Equal(new[] { "6,0", "6,1" }, Changed(broken, swapped));
		Assert.Equal(broken["6,0"], swapped["6,1"]);
		Assert.Equal(broken["6,1"], swapped["6,0"]);
		Assert.Contains("PowerSwapLeft \"4\"", run.Screen(2));
		// The level starts with 25 moves, and a power-up spends none.
		Assert.Contains("MovesRemaining \"25\"", run.Screen(2));		// no move spent

		Dictionary<string, string> starred = Board(run.Screen(3));
		// Precondition: (4,4) is blue before the star, so its neighbours turn blue.
		Assert.Equal("Blue_Normal", swapped["4,4"]);
		foreach (string cell in new[] { "3,4", "4,3", "4,4", "4,5", "5,4" })
		{
			Assert.Equal("Blue_Normal", starred[cell]);
		}
		// Screen 3 is read 24 frames after the tap, before the match is played; only (3,4) and
		// (4,5) change because the other two neighbours were blue already.
		Assert.Equal(new[] { "3,4", "4,5" }, Changed(swapped, starred));
		Assert.Contains("PowerStarLeft \"4\"", run.Screen(3));

		Dictionary<string, string> dragged = Board(run.Screen(4));
		foreach (string cell in new[] { "0,0", "0,1", "0,2", "1,2" })
		{
			// Read 14 frames after the finger lifts: the path is cleared and nothing has fallen in
			// yet.
			Assert.Equal("", dragged[cell]);
		}

		string end = run.Screen(5);
		Assert.Contains("PowerDragLeft \"4\"", end);
		Assert.Contains("MovesRemaining \"25\"", end);
		foreach (string item in new[] { "PowerUpBreak", "PowerUpSwap", "PowerUpStar", "PowerUpDrag" })
		{
			// Five from the debug menu, less one use each.
			Assert.Equal(4, run.Held(item));
		}
	}

	[Fact]
	public void WithNoneLeftTheButtonOffersTheStoreAndTheLevelPlaysOnAndAnArmedPowerUpIsPutAwayForFree()
	{
		// No FillBoosters here, so the break button has none left and opens the store.
		PlayerRun run = new PlayerRun().Run(OpenDebug + Level(4)
			+ Hud + "PowerBreak\nframes 60\nscreen\n"
			// closing the store gives the board back: a swap is played
			+ "click UI/PowerUpStoreDialog/Content/Close\nframes 60\nswipe 419 534 419 468\nframes 100\nscreen\n"
			// the level's debug menu fills the boosters; the break is armed, then pressed again: a tap is an ordinary touch
			+ "fingers 5 100 600\nframes 10\nclick DebugMainMenu/MainPanel/Buttons/Slot11\nframes 10\n"
			+ Hud + "PowerBreak\nframes 30\n" + Hud + "PowerBreak\nframes 30\ntap 88 667\nframes 60\nscreen\n"
			// the swap is armed and the pause dialog puts it away: two taps are no swap
			+ Hud + "PowerSwap\nframes 30\nclick UI/GameInfoHUD/TopPanel/Exit\nframes 60\nclick UI/PauseDialog/Content/Resume\nframes 60\n"
			+ "tap 88 667\nframes 10\ntap 88 601\nframes 60\nscreen\nquit\n");

		string store = run.Screen(0);
		Assert.Contains("PowerUpStoreDialog", store);
		Assert.Contains("Title \"Break Tile Booster\"", store);

		string back = run.Screen(1);
		Assert.DoesNotContain("PowerUpStoreDialog", back);
		Assert.Contains("MovesRemaining \"24\"", back);
		Dictionary<string, string> board = Board(back);
		Assert.Equal("Yellow_Vert", board["3,5"]);		// the swap lined up four yellows

		string putAway = run.Screen(2);
		// The second press put the break away unused, and the tap at (0,0) left the board as it
		// was.
		Assert.Contains("PowerBreakLeft \"5\"", putAway);
		Assert.Empty(Changed(board, Board(putAway)));

		string paused = run.Screen(3);
		Assert.Contains("PowerSwapLeft \"5\"", paused);
		// (0,0) and (1,0) are neighbours, yet with the swap put away by the pause dialog their
		// taps change nothing.
		Assert.Empty(Changed(board, Board(paused)));
		// The break that was put away still counts five.
		Assert.Equal(5, run.Held("PowerUpBreak"));
	}

	[Fact]
	public void APreGameBoosterBoughtInThePreGameDialogIsAppliedAsTheLevelStarts()
	{
		PlayerRun.WithServer(delegate
		{
			// The first run makes the one server account; its gems are set on the server between
			// the runs.
			PlayerRun first = new PlayerRun().Run("frames 900\nquit\n");
			GameServer.Server.Accounts.Values.Single().Gems = 15;

			// The map's debug UnlockLevels opens the way to level 12, where every pre-game booster is unlocked; the colour
			// stars (the fourth) are none left, so a tap offers them for 10 gems.
			PlayerRun run = new PlayerRun(first.DataFolder).Run("frames 600\nclick UI/MapHUD/Debug/UnlockLevels\nframes 400\n"
				+ "tap 320 568\nframes 100\nclick UI/RateAppDialog/Contents/AskLater\nframes 100\n"
				+ "click UI/PreGameDialog/MainContainer/BoosterContainer/PG_BoosterModule[3]/BoosterImage\nframes 60\nscreen\n"
				+ "click UI/PowerUpStoreDialog/Content/ButtonArea/PurchaseButtonModule/ButtonBorder\nframes 120\n"
				+ "click UI/PurchaseReviewDialog/Contents/ButtonOK\nframes 60\n"
				+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 400\nscreen\nquit\n");

			string offer = run.Screen(0);
			Assert.Contains("Icon [Booster_ColorStars]", offer);
			Assert.Contains("Cost \"10\"", offer);

			// The stars fell before the first move: the matches they made have scored.
			string level = run.Screen(1);
			Assert.Contains("GameHUD", level);
			Assert.True(BoardScreen.Score(level) > 0, "the stars made no match");
			Assert.Equal(2, run.Held("PGStar"));
			// 15 gems less the 10 the stars cost.
			Assert.Equal(5, GameServer.Server.Accounts.Values.Single().Gems);
		});
	}

	/// <summary>The last bomb booster, chosen and spent on level 1 that is then quit, stays chosen: level 1 started again
	/// from the debug level list (no pre-game dialog) skips it, none left, and plays.</summary>
	[Fact]
	public void AChosenPreGameBoosterWithNoneLeftIsSkippedAndTheLevelPlays()
	{
		PlayerRun run = new PlayerRun().Run("frames 300\nquit\n");
		// The save marks the bomb booster as chosen, and the static save gets one bomb left; that
		// file is written straight to disk for the next run to read.
		run.EditSave(delegate { SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("PowerUps").GetSaveLoadField("PGBomb").Boolean = true; });
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Player").GetSaveLoadField("PGBomb").Integer = 1;
		using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(run.DataFolder, "GameSave", "StaticSaveData.rbd"))))
		{
			SaveLoadManager.Instance.GetStaticSaveLoadFile().Save(writer);
		}

		// Two taps open level 1's pre-game dialog, where the first booster is chosen; the level is
		// quit, started again from the debug list, and the swap lines up three reds.
		run = new PlayerRun(run.DataFolder).Run("frames 600\ntap 320 568\nframes 100\ntap 320 568\nframes 100\n"
			+ "click UI/PreGameDialog/MainContainer/BoosterContainer/PG_BoosterModule/BoosterImage\nframes 10\n"
			+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nclick Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 60\n"
			+ "click UI/GameInfoHUD/TopPanel/Exit\nframes 30\nclick UI/PauseDialog/Content/Quit\nframes 30\nclick UI/QuitConfirmDialog/Content/Quit\nframes 300\n"
			+ "fingers 5 100 600\nframes 30\n" + Level(0) + "frames 400\nswipe 254 352 320 352\nframes 300\nscreen\nquit\n");

		// The one bomb went on the first start, so none is left for the second.
		Assert.Equal(0, run.Held("PGBomb"));
		Assert.Contains("MovesRemaining \"19\"", run.Screen());		// the swap of three reds played
	}

	[Fact]
	public void TheSolveHintBoughtInTheSolvePanelPicksARightLetterOfTheQuoteAndCostsOne()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun first = new PlayerRun().Run("frames 900\nquit\n");
			// Ten gems, spent on the hint's offer.
			GameServer.Server.Accounts.Values.Single().Gems = 10;

			// Level 1 from the map (its solve button is open from the start); with no hint left, the hint offers three.
			const string Hint = "click UI/SolveHUD/Boosters/SolvePowerUpHint\nframes 100\n";
			PlayerRun run = new PlayerRun(first.DataFolder).Run("frames 600\ntap 320 568\nframes 100\ntap 320 568\nframes 100\n"
				+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nclick Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 30\n"
				+ "tap 320 755\nframes 100\n" + Hint + "screen\n"
				+ "click UI/PowerUpStoreDialog/Content/ButtonArea/PurchaseButtonModule/ButtonBorder\nframes 120\n"
				+ "click UI/PurchaseReviewDialog/Contents/ButtonOK\nframes 100\nscreen\n" + Hint + "screen\nquit\n");

			Assert.Contains("Title \"Solve Hint Booster\"", run.Screen(0));
			// Before the purchase no letter has a right mark.
			Assert.DoesNotContain("GuessState_right", run.Screen(0));
			// the purchase's hint is used at once, the next one from the inventory
			Assert.Contains("SolvePowerHintLeft \"2\"", run.Screen(1));
			// Exactly one right mark, because the bought hint was used on the spot.
			Assert.Single(Regex.Matches(run.Screen(1), "GuessState_right"));
			// The second press takes from the inventory: 2 becomes 1.
			Assert.Contains("SolvePowerHintLeft \"1\"", run.Screen(2));
			Assert.Equal(2, Regex.Matches(run.Screen(2), "GuessState_right").Count);
			Assert.Equal(1, run.Held("SolvePowerUpHint"));
		});
	}

	[Fact]
	public void TheInGamePowerUpsUnlockAtTheLevelsTheTuningNames()
	{
		// Level 3 unlocks the break (level 2) and the swap (level 3), not the star (4) and the drag (5).
		PlayerRun run = new PlayerRun().Run(OpenDebug + Level(2) + "screen\nquit\n");

		string hud = run.Screen();
		Assert.Contains("PowerBreak (button)", hud);
		Assert.Contains("PowerSwap (button)", hud);
		Assert.DoesNotContain("PowerStar (button)", hud);
		Assert.DoesNotContain("PowerDrag (button)", hud);
		// Unlocking writes a save field; a locked power-up has none, so its field reads null.
		Assert.True(run.SaveField("PowerUps", "PowerSwap").Boolean);
		Assert.Null(run.SaveField("PowerUps", "PowerStar"));
	}

	[Fact]
	public void AMatchOfFourMakesALineTileWhoseMatchClearsItsWholeColumn()
	{
		// Level 5: the yellow at (2,5) swapped down lines up four yellows in row 3, which leave a yellow vertical line
		// tile at (3,5); the blue at (5,5) swapped with the yellow beside it makes a column of three with it.
		PlayerRun run = new PlayerRun().Run(OpenDebug + Level(4) + "swipe 419 534 419 468\nframes 100\nscreen\n"
			+ "swipe 486 336 419 336\nframes 40\nscreen\nquit\n");

		Dictionary<string, string> before = Board(run.Screen(0));
		Assert.Equal("Yellow_Vert", before["3,5"]);
		Dictionary<string, string> fired = Board(run.Screen(1));
		string[] column = Enumerable.Range(0, 8).Select(r => r + ",5").ToArray();
		// Every cell of column 5 changed.
		Assert.Equal(column, Changed(before, fired).Where(c => c.EndsWith(",5")).ToArray());
		Assert.All(column, c => Assert.Equal("", fired[c]));
		// beside it only the two tiles of the swap moved
		Assert.Equal(new[] { "5,6" }, Changed(before, fired).Where(c => !c.EndsWith(",5")).ToArray());
	}

	[Fact]
	public void TheBombTheCrossAndTheButterflyClearTheirSquareTheirRowAndColumnAndTheirColour()
	{
		// The level's tile editor (debug menu) puts a bomb at (5,6), a cross line clear at (6,1) and a butterfly colour
		// purge at (7,4) on level 5; each is then swapped with a neighbour: the bomb down, the cross and the butterfly up.
		const string Pick = "click UI/InGameTileEditorDialog/TilesContainer/TileEditButton";
		// Slot2 opens the tile editor; each Pick index selects a tile and the tap after it places
		// it: [27] at (5,6), [28] at (6,1), [26] at (7,4).
		PlayerRun run = new PlayerRun().Run(OpenDebug + Level(4) + "fingers 5 100 600\nframes 30\nclick DebugMainMenu/MainPanel/Buttons/Slot2\nframes 30\nscreen\n"
			+ Pick + "[27]\ntap 486 336\n" + Pick + "[28]\ntap 154 269\n" + Pick + "[26]\ntap 353 203\n"
			+ "click UI/InGameTileEditorDialog/Close\nframes 30\nscreen\n"
			+ "swipe 486 336 486 270\nframes 22\nscreen\nframes 200\nscreen\n"
			+ "swipe 154 269 154 336\nframes 58\nscreen\nframes 200\nscreen\n"
			+ "swipe 353 203 353 269\nframes 58\nscreen\nquit\n");

		string[] editor = Regex.Matches(run.Screen(0), @"TileEditButton \(button\) @\(-?\d+,-?\d+\)\n +Tile \[(\w+)\]").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).ToArray();
		// Buttons 26..28 must hold these tiles in this order, or the picks above place other
		// tiles.
		Assert.Equal(new[] { "ColorPurge_ColorPurge", "Box_Bomb", "LineClear_Cross" }, editor.Skip(26).Take(3));

		// the bomb, now at (6,6), clears the square around it
		Dictionary<string, string> start = Board(run.Screen(1));
		Dictionary<string, string> bombed = Board(run.Screen(2));
		// Rows and columns 5..7 around (6,6); nine cells means the board has no hole there.
		string[] square = start.Keys.Where(c => Row(c) >= 5 && Row(c) <= 7 && Column(c) >= 5 && Column(c) <= 7).ToArray();
		Assert.Equal(9, square.Length);
		Assert.All(square, c => Assert.Equal("", bombed[c]));
		// Except keeps any changed cell outside the square, and there must be none.
		Assert.Empty(Changed(start, bombed).Except(square));

		// the cross, now at (5,1), clears its row and its column
		Dictionary<string, string> beforeCross = Board(run.Screen(3));
		Dictionary<string, string> cross = Board(run.Screen(4));
		string[] lines = beforeCross.Keys.Where(c => Row(c) == 5 || Column(c) == 1).ToArray();
		Assert.All(lines, c => Assert.Equal("", cross[c]));
		Assert.Empty(Changed(beforeCross, cross).Except(lines));

		// the butterfly takes every tile of the colour it was swapped with
		Dictionary<string, string> beforePurge = Board(run.Screen(5));
		// (6,4) holds the tile the butterfly was swapped with; a sprite name is colour,
		// underscore, kind, so "Blue_Normal" gives "Blue".
		string colour = beforePurge["6,4"].Split('_')[0];
		string[] ofColour = beforePurge.Keys.Where(c => beforePurge[c].StartsWith(colour + "_")).ToArray();
		// More than three, so the purge cannot pass for an ordinary match of three.
		Assert.True(ofColour.Length > 3, "too few tiles of the colour to tell");
		Dictionary<string, string> purged = Board(run.Screen(6));
		Assert.DoesNotContain(purged.Values, v => v.StartsWith(colour + "_"));
		Assert.Empty(Changed(beforePurge, purged).Except(ofColour));
	}

	/// <summary>The squares of the board by cell ("row,column", row 0 at the top), each with its tile's sprite, or "" when
	/// no tile shows there (an empty square, or a special tile, which is an animation). Cells are found from the board
	/// tiles; holes in the board's shape are left out.</summary>
	private static Dictionary<string, string> Board(string screen)
	{
		List<Tuple<float, float>> squares = new List<Tuple<float, float>>();
		// Only nodes at four spaces of indentation are board squares; @(x,y) is their screen
		// position, with y growing upwards.
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, @"\n    BoardTile @\((-?\d+),(-?\d+)\)"))
		{
			squares.Add(Tuple.Create(Number(m.Groups[1].Value), Number(m.Groups[2].Value)));
		}
		// Row 0 is at the top, so top is the largest y.
		float left = squares.Min(s => s.Item1), top = squares.Max(s => s.Item2);
		int columns = squares.Select(s => s.Item1).Distinct().Count();
		// Cell size comes from the spread of the columns: 8 columns from x=88 to 552 give 464 / 7
		// = 66.3. This needs at least one board tile, since Min on an empty list throws, and two
		// distinct columns.
		float cell = (squares.Max(s => s.Item1) - left) / (columns - 1);
		// Rounding absorbs sub-pixel offsets: (154,269) gives row round(398/66.3) = 6, column
		// round(66/66.3) = 1, so "6,1".
		Func<float, float, string> at = (x, y) => (int)Math.Round((top - y) / cell) + "," + (int)Math.Round((x - left) / cell);

		Dictionary<string, string> board = new Dictionary<string, string>();
		foreach (Tuple<float, float> s in squares)
		{
			// Every square gets a key first, so an empty square reads "" and Changed can look it
			// up in both boards.
			board[at(s.Item1, s.Item2)] = "";
		}
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, @"\n    GameTile @\((-?\d+),(-?\d+)\)\n      Control @\(-?\d+,-?\d+\)\n        Tile \[(\w+)\]"))
		{
			// A tile replaces the "" of its square only when its node is followed by its Control
			// and Tile lines.
			board[at(Number(m.Groups[1].Value), Number(m.Groups[2].Value))] = m.Groups[3].Value;
		}
		return board;
	}

	/// <summary>The cells whose tile differs between two boards, in row order.</summary>
	private static string[] Changed(Dictionary<string, string> before, Dictionary<string, string> after)
	{
		// Row * 100 + Column sorts row by row while there are fewer than 100 columns. Every cell
		// of before is looked up in after, so both boards must have the same squares.
		return before.Keys.Where(c => before[c] != after[c]).OrderBy(c => Row(c) * 100 + Column(c)).ToArray();
	}

	private static int Row(string cell)
	{
		return int.Parse(cell.Split(',')[0]);
	}

	private static int Column(string cell)
	{
		return int.Parse(cell.Split(',')[1]);
	}

	private static float Number(string s)
	{
		// Invariant culture, so the parse does not depend on the machine's culture.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
