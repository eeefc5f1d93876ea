/*
 * Records one swap that would produce a match, with the affected indices and a Value that starts
 * at zero; the constructor logs the ToString description.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds data about a potential match that can be made.
/// </summary>
public class PotentialMatch
{
	public int Source;
	public Direction Swap;
	public MatchType mMatch;
	public GameTileType Tile;
	public List<int> Indices;
	public float Value;

	public PotentialMatch(int source, Direction dir, MatchType match, GameTileType tile, List<int> affected)
	{
		Source = source;
		Swap = dir;
		mMatch = match;
		Tile = tile;
		Indices = affected;
		Value = 0.0f;

		Logger.Log("Found A new possible Match" + ToString(), 0, LogTag.Default);
	}

	/// <summary>
	/// Looked up through the game singleton on every access, so a current level with a board must
	/// exist.
	/// </summary>
	public Grid GameGrid { get { return Game.Instance.CurrentLevel.Board.Grid; } }

	public override string ToString()
	{
		// Zero x means a vertical swap, where negative y reads as "up".
		string dir = Swap.x == 0 ? Swap.y < 0 ? "up" : "down" : Swap.x > 0 ? "right" : "left";
		return "Swap index " + Source + " " + dir + " to make " + Tile + " " + mMatch + " Match.";
	}
}
