/// <summary>
/// Outcome of one automated play: win flag, score and move counts.
/// </summary>
public class AutoPlayResults
	{
		public bool Win;
		public int Score;
		public int MovesRemaining;
		public int MovesToWin;
	}
