using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// A fixed level board on the printed screen: its cells' centres in screen pixels (row 0 at the top), the swaps made
/// on it, and what stands in which cell ("row,column"). Also the way into such a level: the debug menu's level jump.
/// </summary>
public class BoardScreen
{
	/// <summary>
	/// mLeft is the x of column 0, mTop the y of row 0, and mCell the distance between cells.
	/// </summary>
	private readonly float mLeft, mTop, mCell;

	public BoardScreen(float left, float top, float cell)
	{
		mLeft = left;
		mTop = top;
		mCell = cell;
	}

	/// <summary>From a fresh install, the debug menu's level jump to the n-th level of the sequence (0 = 1001).</summary>
	public static string Open(int n)
	{
		return "frames 600\nfingers 5 100 600\nframes 30\nclick DebugMainMenu/MainPanel/LevelSelect/Levels\nframes 60\n"
			+ "click DebugLevelsUI/LevelsPanel/DebugLevelsButton[" + n + "]/Row\nframes 400\n";
	}

	/// <summary>A swap of the tile at a cell with its neighbour and frames after it.</summary>
	public string Swap(int row, int col, int toRow, int toCol, int frames)
	{
		return string.Format(CultureInfo.InvariantCulture, "swipe {0} {1} {2} {3}\nframes {4}\n", X(col), Y(row), X(toCol), Y(toRow), frames);
	}

	public int X(int col)
	{
		return (int)Math.Round(mLeft + col * mCell);
	}

	public int Y(int row)
	{
		// Screen y grows upwards, so rows go down: with top 700 and cell 80, row 2 is at y 540.
		return (int)Math.Round(mTop - row * mCell);
	}

	public string CellOf(string x, string y)
	{
		// This inverts X and Y, rounding to the nearest cell: y 541 with top 700 and cell 80 gives
		// 159 / 80 = 1.99, which is row 2.
		int row = (int)Math.Round((mTop - float.Parse(y, CultureInfo.InvariantCulture)) / mCell);
		int col = (int)Math.Round((float.Parse(x, CultureInfo.InvariantCulture) - mLeft) / mCell);
		return row + "," + col;
	}

	/// <summary>The cells ("row,column") of the objects whose line starts with the pattern, in order.</summary>
	public List<string> Cells(string screen, string pattern)
	{
		List<string> cells = new List<string>();
		// The pattern goes into the regex as it is, so its special characters act as regex.
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, "\n\\s*" + pattern + " @\\((-?\\d+),(-?\\d+)\\)"))
		{
			cells.Add(CellOf(m.Groups[1].Value, m.Groups[2].Value));
		}
		// The sort is by string, not by screen, so "10,0" comes before "2,0".
		cells.Sort(string.CompareOrdinal);
		return cells;
	}

	/// <summary>The level's score on the HUD; 0 when none shows.</summary>
	public static int Score(string screen)
	{
		System.Text.RegularExpressions.Match m = Regex.Match(screen, "ScoreDisplay \"(\\d+)\"");
		// A score that shows as 0 and no score at all give the same result.
		return m.Success ? int.Parse(m.Groups[1].Value) : 0;
	}

	/// <summary>The solve button's objectives: each lock's icon and the count left.</summary>
	public static Dictionary<string, string> Objectives(string screen)
	{
		Dictionary<string, string> found = new Dictionary<string, string>();
		// An icon name may be empty; the Count line must follow directly; a repeated icon keeps
		// its last count.
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, "ObjectiveSprite \\[(\\w*)\\] @\\(-?\\d+,-?\\d+\\)\n\\s+Count \"(\\d+)\""))
		{
			found[m.Groups[1].Value] = m.Groups[2].Value;
		}
		return found;
	}
}
