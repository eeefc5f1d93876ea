using System.Collections.Generic;

/// <summary>
/// Scores the possible moves the GridEvaluator found, for the hints and the autoplayer.
/// A move is worth the number of tiles it matches (or that a bonus tile swap affects).
/// </summary>
public static class MoveEvaluator
{
	/// <summary>
	/// Sets the Value of every move and returns the index of the best one (the first of equal ones), or -1 if there are none.
	/// </summary>
	public static int EvaluateMoves(List<PotentialMatch> moves)
	{
		int best = -1;
		float bestValue = 0.0f;

		for(int i = 0; i < moves.Count; i++)
		{
			moves[i].Value = moves[i].Indices.Count;

			if(best == -1 || moves[i].Value > bestValue)
			{
				best = i;
				bestValue = moves[i].Value;
			}
		}

		return best;
	}
}
