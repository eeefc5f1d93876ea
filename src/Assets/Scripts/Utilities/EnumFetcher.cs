using System;

/// <summary>
/// Fetches the names of an enum; Utils.GetEnumStringValues calls it for an enum type found by name.
/// </summary>
public class EnumFetcher
{
	/// <summary>
	/// The names of the values of an enum.
	/// </summary>
	public string[] GetEnumNames<T>()
	{
		return Enum.GetNames(typeof(T));
	}
}
