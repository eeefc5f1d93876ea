/// <summary>
/// Where a data file was read from: the server, the persistent data path or the shipped resources.  0 is a data file
/// that was read from nowhere.
/// </summary>
public enum DataSource
{
	Internet = 1,
	PDP = 2,
	Resources = 3
}
