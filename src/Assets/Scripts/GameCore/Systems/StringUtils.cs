using System.IO;
using System.Text;

/// <summary>
/// Helpers for strings and the game's binary files.
/// </summary>
public static class StringUtils
{
	/// <summary>
	/// Reads an int as BinaryWriter.Write(int) wrote it (four bytes, little endian).
	/// </summary>
	public static int ReadIntFromBinary(BinaryReader reader)
	{
		return reader.ReadInt32();
	}

	/// <summary>
	/// An empty string builder.
	/// </summary>
	public static StringBuilder GetStringBuilder()
	{
		return new StringBuilder();
	}
}
