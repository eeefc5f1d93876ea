namespace TriggerActions
{
	/// <summary>
	/// The severities of a log message, as Logger levels.
	/// </summary>
	public static class Severity
	{
		public const int Error = 3;		// The error level.
	}
}
