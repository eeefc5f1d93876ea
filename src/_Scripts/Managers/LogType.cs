/// <summary>
/// The kinds of a log message.  Errors and asserts log as errors, warnings as warnings, the rest as information.
/// </summary>
public enum LogType
{
	Log,
	Warning,
	Error,
	Assert,
	Default,
	Data,
	Dialog,
	Assets
}
