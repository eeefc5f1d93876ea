/// <summary>
/// The player made a move (a swap), and whether a cascade was still running.
/// </summary>
[System.Serializable]
public class TelemetryMoveEvent : TelemetryEvent
{
	public Move MoveData;
	public bool DuringCascade;

	public TelemetryMoveEvent (Move move, bool duringCascade)
	{
		TelemetryCategory = TelemetryType.Move;
		MoveData = move;
		DuringCascade = duringCascade;
	}
}
