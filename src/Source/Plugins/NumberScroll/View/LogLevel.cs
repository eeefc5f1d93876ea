/// <summary>
/// The levels of a log message, with the values of the Logger's levels.
/// </summary>
public enum LogLevel
{
	Debug = 0,
	Info = 1,
	Warn = 2,
	Error = 3,
	Exception = 4
}
