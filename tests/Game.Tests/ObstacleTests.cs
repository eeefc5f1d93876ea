using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: obstacles, part 1. Each obstacle has its level (1004 cactus .. 1009 blossoms and seeds, fixed 8x8 boards), opened
/// with the debug menu's level jump as a user can; a swap makes the match that hits the obstacle, and the board and the
/// solve button's objective count show what it did.
/// </summary>
public class ObstacleTests
{
	[Fact]
	public void ACactusThatReachesTheBottomRowBloomsForItsObjectiveAndOneThatFallsFarBreaks()
	{
		// 1004: cacti at (0,2), (0,5) and (6,2). Red (6,4) down makes three reds in row 7 under the low cactus, which falls
		// onto the bottom row and blooms. Yellow (5,6) left makes three yellows in column 5, rows 3-5: the top cactus
		// falls three squares and breaks.
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(3) + "screen\n" + Board.Swap(6, 4, 7, 4, 300) + "screen\n"
			+ Board.Swap(5, 6, 5, 5, 40) + "screen\nframes 260\nscreen\nquit\n");

		string start = run.Screen(0);
		Assert.Equal(new[] { "0,2", "0,5", "6,2" }, Board.Cells(start, "CactusPrefab"));
		Assert.Equal("3", BoardScreen.Objectives(start)["Editor_Cactus"]);

		string bloomed = run.Screen(1);
		Assert.Equal("2", BoardScreen.Objectives(bloomed)["Editor_Cactus"]);
		// One swap costs one move.
		Assert.Contains("MovesRemaining \"24\"", bloomed);
		// The cactus that fell from (6,2) onto the bottom row is gone once it bloomed.
		Assert.DoesNotContain("7,2", Board.Cells(bloomed, "CactusPrefab"));
		Assert.Contains("0,5", Board.Cells(bloomed, "CactusPrefab"));

		// Taken only 40 frames after the second swap, this catches the top cactus mid-fall at
		// (3,5) playing its break. The screen 260 frames later shows it gone.
		Assert.Matches("CactusPrefab " + At(3, 5) + "\n\\s+Skeleton <break>", run.Screen(2));
		string broken = run.Screen(3);
		Assert.DoesNotContain(Board.Cells(broken, "CactusPrefab"), c => c.EndsWith(",5", StringComparison.Ordinal));
		// A broken cactus does not count toward the objective, which stays at 2.
		Assert.Equal("2", BoardScreen.Objectives(broken)["Editor_Cactus"]);
	}

	[Fact]
	public void ASnowballSwappedIntoAMatchGrowsAndTheSecondTimeIsASnowmanForItsObjective()
	{
		// 1005: the snowball (1,1) swapped right puts a red between the reds of column 1; swapped right again it puts a
		// purple over the purples of column 2.
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(4) + Board.Swap(1, 1, 1, 2, 20) + "screen\nframes 200\n" + Board.Swap(1, 2, 1, 3, 20)
			+ "screen\nframes 300\nscreen\nquit\n");

		string grown = run.Screen(0);
		// The snowball travels with the swap, so it sits at (1,2) after the first move and at
		// (1,3) after the second.
		Assert.Matches("SnowballPrefab " + At(1, 2) + "\n\\s+Skeleton <grow1>", grown);
		Assert.Equal("3", BoardScreen.Objectives(grown)["Snowman_Objective"]);
		Assert.Contains("MovesRemaining \"24\"", grown);

		Assert.Matches("SnowballPrefab " + At(1, 3) + "\n\\s+Skeleton <grow2>", run.Screen(1));

		string collected = run.Screen(2);
		// After its second growth the snowball becomes a snowman and is collected. Only the other
		// two snowballs remain.
		Assert.Equal(new[] { "1,6", "3,3" }, Board.Cells(collected, "SnowballPrefab"));
		Assert.Equal("2", BoardScreen.Objectives(collected)["Snowman_Objective"]);
	}

	[Fact]
	public void AMatchOnFrozenTilesTakesALayerOfIceAndClearsTheIceWithOneLeft()
	{
		// 1006: ice of one layer on row 4, of two on row 5, columns 2-5. Blue (2,6) left lines up three blues down to the
		// frozen (4,5); yellow (6,2) right lines up three yellows up to the frozen (5,3) and (4,3).
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(5) + "screen\n" + Board.Swap(2, 6, 2, 5, 200) + "screen\n" + Board.Swap(6, 2, 6, 3, 300)
			+ "screen\nquit\n");

		Dictionary<string, string> ice = Obstacles(run.Screen(0), "FrozenObstacle");
		Assert.Equal(12, ice.Count);
		Assert.Equal("Frozen_1", ice["4,5"]);
		Assert.Equal("Frozen_2", ice["5,3"]);
		// The objective counts frozen cells, not layers: it starts at the 12 cells.
		Assert.Equal("12", BoardScreen.Objectives(run.Screen(0))["Frozen_3"]);

		ice = Obstacles(run.Screen(1), "FrozenObstacle");
		Assert.Equal(11, ice.Count);
		Assert.False(ice.ContainsKey("4,5"));
		// The one-layer ice at (4,5) goes, and the count drops by one.
		Assert.Equal("11", BoardScreen.Objectives(run.Screen(1))["Frozen_3"]);

		ice = Obstacles(run.Screen(2), "FrozenObstacle");
		Assert.Equal(10, ice.Count);
		Assert.False(ice.ContainsKey("4,3"));
		// The two-layer ice at (5,3) only lost a layer, so it still counts. Only (4,3), which had
		// one layer, brought the objective to 10.
		Assert.Equal("Frozen_1", ice["5,3"]);
		// (5,2) was not beside the match and keeps both layers.
		Assert.Equal("Frozen_2", ice["5,2"]);
		Assert.Equal("10", BoardScreen.Objectives(run.Screen(2))["Frozen_3"]);
	}

	[Fact]
	public void AMatchNextToThornsBreaksThemAndAMoveThatMissesThemGrowsOne()
	{
		// 1007: thorns on (6,3), (6,4) and row 7, the objective is to clear them all. Yellow (4,3) left lines up three
		// yellows in column 2 down to (6,2), next to the thorns (6,3) and (7,2). Blue (1,4) right matches at the top.
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(6) + "screen\n" + Board.Swap(4, 3, 4, 2, 200) + "screen\n" + Board.Swap(1, 4, 1, 5, 300)
			+ "screen\nquit\n");

		List<string> start = Obstacles(run.Screen(0), "ThornsObstacle").Keys.ToList();
		Assert.Equal(10, start.Count);
		Assert.Equal("10", BoardScreen.Objectives(run.Screen(0))["thorns"]);

		List<string> broken = Obstacles(run.Screen(1), "ThornsObstacle").Keys.ToList();
		// Only the two thorns beside the match break: 10 - 2 = 8.
		Assert.Equal(start.Except(new[] { "6,3", "7,2" }).OrderBy(c => c), broken.OrderBy(c => c));
		Assert.Equal("8", BoardScreen.Objectives(run.Screen(1))["thorns"]);

		List<string> grown = Obstacles(run.Screen(2), "ThornsObstacle").Keys.ToList();
		// A move that misses every thorn grows exactly one new thorn, beside an existing one. The
		// objective follows the thorns on the board: 8 + 1 = 9.
		string added = Assert.Single(grown.Except(broken));
		Assert.Contains(broken, c => Adjacent(c, added));
		Assert.Equal("9", BoardScreen.Objectives(run.Screen(2))["thorns"]);
	}

	[Fact]
	public void WaterCollectedNextToWildFlowersGrowsThemAndEachFullGrownFlowerCountsUntilTheLockBreaks()
	{
		// 1008: flowers (3,2) and (3,5), water on row 5. Blue (3,3) down lines up three blues on row 4 over the waters
		// (5,1)-(5,3): the left flower takes three drops, grows full and is collected. Green (4,7) left lines up three
		// greens over (5,4)-(5,6) for the right flower, the last of the objective.
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(7) + "screen\n" + Board.Swap(3, 3, 4, 3, 300) + "screen\n" + Board.Swap(4, 7, 4, 6, 60)
			+ "screen\nframes 300\nscreen\nquit\n");

		Assert.Equal(new[] { "3,2", "3,5" }, Obstacles(run.Screen(0), "ConsumerObstacle").Keys.OrderBy(c => c));
		Assert.Equal("2", BoardScreen.Objectives(run.Screen(0))["WildFlower"]);

		Assert.Equal(new[] { "3,5" }, Obstacles(run.Screen(1), "ConsumerObstacle").Keys);
		Assert.Equal("1", BoardScreen.Objectives(run.Screen(1))["WildFlower"]);

		// Taken 60 frames after the second swap, this shows the right flower full grown before it
		// is collected.
		Assert.Contains("Skeleton <stage4>", run.Screen(2));

		string done = run.Screen(3);
		Assert.Empty(Obstacles(done, "ConsumerObstacle"));
		// The last flower leaves the objective at 0, and the solve button shows its rays.
		Assert.Contains("Count \"0\"", done);
		Assert.Contains("BreakEffect", done);
		Assert.Contains("RevealRays [SolveButton_Rays]", done);
	}

	[Fact]
	public void AMatchNextToABlossomCollectsItAndASeedOnTheBottomRowSinksForItsObjective()
	{
		// 1009: a seed on (6,3) over purples (7,3) and (7,4), the blossom (6,2) next to them. Purple (7,1) right makes three
		// purples on row 7: the seed falls onto the bottom row and sinks, the blossom is collected.
		PlayerRun run = new PlayerRun().Run(BoardScreen.Open(8) + "screen\n" + Board.Swap(7, 1, 7, 2, 300) + "screen\nquit\n");

		string start = run.Screen(0);
		Assert.Equal(6, Board.Cells(start, "Tile \\[Blossom_1\\]").Count);
		Assert.Equal(new[] { "0,2", "0,5", "6,3" }, Board.Cells(start, "Tile \\[SeedDrop_Normal\\]"));
		Assert.Equal("6", BoardScreen.Objectives(start)["Blossom_1"]);
		// The key is the empty icon name, since the seeds' objective has none.
		Assert.Equal("3", BoardScreen.Objectives(start)[""]);		// the seeds' objective has no icon (GameUtils)

		string after = run.Screen(1);
		Assert.Equal(5, Board.Cells(after, "Tile \\[Blossom_1\\]").Count);
		// The seed that reached row 7 sank and is no longer on the board.
		Assert.DoesNotContain(Board.Cells(after, "Tile \\[SeedDrop_Normal\\]"), c => c.StartsWith("7,", StringComparison.Ordinal));
		Assert.Equal("5", BoardScreen.Objectives(after)["Blossom_1"]);
		Assert.Equal("2", BoardScreen.Objectives(after)[""]);
	}

	// The 8x8 boards.
	private static readonly BoardScreen Board = new BoardScreen(88f, 667f, (552f - 88f) / 7f);

	private static string At(int row, int col)
	{
		// The result goes into a regular expression, so the parentheses are escaped.
		return "@\\(" + Board.X(col) + "," + Board.Y(row) + "\\)";
	}

	/// <summary>The obstacles of a kind by cell, each with its sprite (or its skeleton's animation).</summary>
	private static Dictionary<string, string> Obstacles(string screen, string kind)
	{
		Dictionary<string, string> found = new Dictionary<string, string>();
		// This matches an obstacle's line, then its first child's line, capturing the sprite in []
		// or the animation in <>. A second obstacle on the same cell overwrites the first.
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, "\n\\s*" + kind + " @\\((-?\\d+),(-?\\d+)\\)\n\\s+\\w+ [\\[<]?(\\w*)"))
		{
			found[Board.CellOf(m.Groups[1].Value, m.Groups[2].Value)] = m.Groups[3].Value;
		}
		return found;
	}

	private static bool Adjacent(string a, string b)
	{
		int[] p = a.Split(',').Select(int.Parse).ToArray();
		int[] q = b.Split(',').Select(int.Parse).ToArray();
		// Only orthogonal neighbours count: "6,3" and "7,3" give 1 + 0 = 1, while a diagonal gives
		// 2.
		return Math.Abs(p[0] - q[0]) + Math.Abs(p[1] - q[1]) == 1;
	}
}
