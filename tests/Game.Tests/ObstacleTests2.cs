using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: obstacles, part 2. Fireflies (1010), a dispenser and a generator (1011), letter drops, a hole and a boost
/// (1012) each have a fixed 7x7 level, opened with the debug menu's level jump as a user can; swaps make the matches
/// that reach them, and the board and the solve button's objective count show what they did. (The consumers, the wild
/// flowers of 1008, are ObstacleTests' water and wild flowers.)
/// </summary>
public class ObstacleTests2
{
	[Fact]
	public void FirefliesLightAStageForEachMatchBesideThemAndAreCollectedOnceAllAreLit()
	{
		// 1010: jars on row 6 at columns 0 and 4 (dark) and 6 (lit from the start: the objective counts the two to
		// light). Red (5,3) down lines up three reds between the dark jars; green (5,3) down does it again.
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(9) + "screen\n" + Board.Swap(5, 3, 6, 3, 300) + "screen\n" + Board.Swap(5, 3, 6, 3, 300)
			+ "screen\nquit\n");

		string start = run.Screen(0);
		// The right jar is lit from the start (stage3), and dark jars start at stage1.
		Assert.Equal(Jars("stage1", "stage1", "stage3"), Skeletons(start, "FireFlyPrefab"));
		Assert.Equal("2", BoardScreen.Objectives(start)["Editor_FireFly_2"]);

		string once = run.Screen(1);
		Assert.Equal(Jars("stage2", "stage2", "stage3"), Skeletons(once, "FireFlyPrefab"));
		// Each match beside a dark jar raises it one stage. The objective counts jars, not stages,
		// so it stays 2 until both are lit.
		Assert.Equal("2", BoardScreen.Objectives(once)["Editor_FireFly_2"]);

		string collected = run.Screen(2);
		Assert.Empty(Skeletons(collected, "FireFlyPrefab"));
		Assert.DoesNotContain("FireFlyObstacle", collected);
		Assert.Contains("Count \"0\"", collected);
		Assert.Contains("MovesRemaining \"18\"", collected);
		// Once collected, the jars' cells hold plain tiles.
		Assert.Subset(new HashSet<string>(Tiles(collected).Keys), new HashSet<string> { "6,0", "6,4", "6,6" });
	}

	[Fact]
	public void AMatchBesideALitJarPutsItOut()
	{
		// Purple (5,5) left lines up three yellows in column 5 between the jars (6,4) and the lit (6,6).
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(9) + Board.Swap(5, 5, 5, 4, 200) + "screen\nquit\n");

		// The match beside the lit jar drops it back to stage1, while the middle jar gains a
		// stage. The objective is unchanged.
		Assert.Equal(Jars("stage1", "stage2", "stage1"), Skeletons(run.Screen(), "FireFlyPrefab"));
		Assert.Equal("2", BoardScreen.Objectives(run.Screen())["Editor_FireFly_2"]);
	}

	[Fact]
	public void AFullDispenserLetsOutItsPayloadFirstAndAnEggHitThriceByItsColourHatchesALetterItem()
	{
		// 1011: the dispenser (0,2) starts full of cacti; the red egg (6,0). Yellow (6,3) right, red (5,3) down and blue
		// (5,0) right make three red matches beside the egg: twice on row 6 (the dispenser refills column 2), then in
		// column 0 over it.
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(10) + "screen\n" + Board.Swap(6, 3, 6, 4, 300) + "screen\n" + Board.Swap(5, 3, 6, 3, 300)
			+ "screen\n" + Board.Swap(5, 0, 5, 1, 300) + "screen\nquit\n");

		string start = run.Screen(0);
		// This Obstacles reads only a bracketed sprite, unlike ObstacleTests', which also takes
		// skeleton animations.
		Assert.Equal("RedEgg", Obstacles(start, "GeneratorObstacle")["6,0"]);
		Assert.Contains("IconSprite [DI_Cactus]", start);
		Assert.Contains("Fill [Dispenser_Fill]", start);
		Assert.Equal("1", BoardScreen.Objectives(start)["BlueEgg"]);		// the eggs' objective icon (GameUtils)

		string first = run.Screen(1);
		// The full dispenser's first release is its cactus, dropped into (1,2), and the fill
		// sprite is gone.
		Assert.Equal(new[] { "1,2" }, Board.Cells(first, "CactusPrefab"));
		Assert.DoesNotContain("Fill [Dispenser_Fill]", first);
		Assert.Equal("1", BoardScreen.Objectives(first)["BlueEgg"]);

		string second = run.Screen(2);
		Assert.Equal(new[] { "2,2" }, Board.Cells(second, "CactusPrefab"));
		// On the next refill the cactus has moved down to (2,2), and the dispenser now lets out a
		// colour tile.
		Assert.Matches("^(Blue|Red|Green|Yellow|Purple)_", Tiles(second)["1,2"]);
		Assert.Contains("FillCover [Dispenser_FillCover]", second);
		Assert.Empty(Board.Cells(second, "ShellPrefab"));

		string hatched = run.Screen(3);
		// The third red match beside the egg hatches one letter item. The generator stays on
		// (6,0).
		Assert.Single(Board.Cells(hatched, "ShellPrefab"));
		Assert.Equal("RedEgg", Obstacles(hatched, "GeneratorObstacle")["6,0"]);
		Assert.Contains("Count \"0\"", hatched);
	}

	[Fact]
	public void ALetterItemOnTheBottomRowSinksForItsObjectiveTheNextDropsAndTilesSlideUnderAHole()
	{
		// 1012: a letter item (a shell) on (5,1), a hole at (4,2), a colour purge (5,5). Red (5,2) down lines up three reds
		// on row 6 under the item; the purge swapped with the purple on its left clears the purples.
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(11) + "screen\n" + Board.Swap(5, 2, 6, 2, 300) + "screen\n" + Board.Swap(5, 5, 5, 4, 300)
			+ "screen\nquit\n");

		string start = run.Screen(0);
		Assert.Equal(new[] { "5,1" }, Board.Cells(start, "ShellPrefab"));
		Assert.Equal("2", BoardScreen.Objectives(start)["Item_Normal"]);
		// The hole at (4,2) holds no tile.
		Assert.False(Tiles(start).ContainsKey("4,2"));

		// The item sank; the level drops one item at once, so the next comes in only now, at the top of its column.
		// Letters come in on new colour tiles by the level's letter spawn settings. Under the hole nothing falls: the blue
		// of (3,3) slid down into (5,2).
		string sunk = run.Screen(1);
		Assert.Equal("1", BoardScreen.Objectives(sunk)["Item_Normal"]);
		Assert.Equal(new[] { "0,1" }, Board.Cells(sunk, "ShellPrefab"));
		Assert.DoesNotContain(Tiles(start).Values, t => t.EndsWith("_Letter", StringComparison.Ordinal));
		Assert.Contains(Tiles(sunk).Values, t => t.EndsWith("_Letter", StringComparison.Ordinal));
		Assert.Equal("Blue_Normal", Tiles(sunk)["5,2"]);

		// The purge jumped over the purple and took every purple of the board (a plain match of three scores 30).
		string purged = run.Screen(2);
		Assert.Empty(Board.Cells(purged, "ButterflyPrefab"));
		// 300 is the worth of ten plain matches of three.
		Assert.True(Score(purged) - Score(sunk) > 300, "the purge scored " + (Score(purged) - Score(sunk)));
		Assert.Contains("MovesRemaining \"18\"", purged);
	}

	// The 7x7 boards.
	private static readonly BoardScreen Board = new BoardScreen(121f, 617f, (519f - 121f) / 6f);

	/// <summary>The three jars of 1010 by cell, with their animations.</summary>
	private static Dictionary<string, string> Jars(string left, string middle, string right)
	{
		return new Dictionary<string, string> { { "6,0", left }, { "6,4", middle }, { "6,6", right } };
	}

	/// <summary>The game tiles drawn with a sprite, by cell.</summary>
	private static Dictionary<string, string> Tiles(string screen)
	{
		Dictionary<string, string> found = new Dictionary<string, string>();
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, "\n\\s*Tile \\[(\\w+)\\] @\\((-?\\d+),(-?\\d+)\\)"))
		{
			// Here the sprite comes first in the pattern and the position second, unlike the other
			// helpers.
			found[Board.CellOf(m.Groups[2].Value, m.Groups[3].Value)] = m.Groups[1].Value;
		}
		return found;
	}

	/// <summary>The spine anims of a prefab by cell, with the animation each plays.</summary>
	private static Dictionary<string, string> Skeletons(string screen, string prefab)
	{
		Dictionary<string, string> found = new Dictionary<string, string>();
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, "\n\\s*" + prefab + " @\\((-?\\d+),(-?\\d+)\\)\n\\s+Skeleton <(\\w*)>"))
		{
			found[Board.CellOf(m.Groups[1].Value, m.Groups[2].Value)] = m.Groups[3].Value;
		}
		return found;
	}

	/// <summary>The obstacles of a kind by cell, each with its first child's sprite.</summary>
	private static Dictionary<string, string> Obstacles(string screen, string kind)
	{
		Dictionary<string, string> found = new Dictionary<string, string>();
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, "\n\\s*" + kind + " @\\((-?\\d+),(-?\\d+)\\)\n\\s+\\w+ \\[(\\w*)\\]"))
		{
			found[Board.CellOf(m.Groups[1].Value, m.Groups[2].Value)] = m.Groups[3].Value;
		}
		return found;
	}

	private static int Score(string screen)
	{
		// The score is printed with thousands separators, so the commas are stripped before an
		// invariant-culture parse.
		return int.Parse(Regex.Match(screen, "ScoreDisplay \"([\\d,]+)\"").Groups[1].Value.Replace(",", ""), CultureInfo.InvariantCulture);
	}
}
