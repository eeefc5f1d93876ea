/// <summary>
/// The severities of a log message, with the values of the Logger's levels.
/// </summary>
public enum LogSeverity
{
	DEBUG = 0,
	NORMAL = 1,
	WARNING = 2,
	ERROR = 3,
	Default = NORMAL
}
