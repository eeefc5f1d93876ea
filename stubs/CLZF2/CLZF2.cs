// Stand-in for CLZF2 (the C# port of Marc Lehmann's LZF compression used by Unity projects): Compress and Decompress
// in the LZF format. An LZF stream is a run of chunks, each starting with a control byte:
// - below 32: a literal run of (control + 1) bytes, copied as they follow (1 to 32 bytes);
// - 32 or more: a back-reference. Its length field is control >> 5 (1 to 6; 7 means "7 plus the next byte"), the copy
//   is (length field + 2) bytes long, and it starts (((control & 31) << 8) + next byte + 1) bytes back in the output
//   (up to 8192 back). A copy may overlap the bytes it produces.
// The compressor finds back-references through a hash table of the 3-byte sequences it has passed.
using System;
using System.IO;

public static class CLZF2
{
	private const int HashLog = 14;
	private const int HashSize = 1 << HashLog;
	private const int MaxLiteral = 1 << 5;
	private const int MaxOffset = 1 << 13;
	private const int MaxReference = (1 << 8) + (1 << 3);

	/// <summary>The bytes compressed as an LZF stream.</summary>
	public static byte[] Compress(byte[] inputBytes)
	{
		int length = inputBytes.Length;
		MemoryStream output = new MemoryStream(length / 2 + 16);
		int[] hashTable = new int[HashSize];
		int literalStart = 0;
		int i = 0;
		while (i < length)
		{
			if (i + 2 < length)
			{
				int slot = Hash(inputBytes, i);
				int reference = hashTable[slot] - 1;
				hashTable[slot] = i + 1;
				int offset = i - reference - 1;
				if (reference >= 0 && offset < MaxOffset
					&& inputBytes[reference] == inputBytes[i]
					&& inputBytes[reference + 1] == inputBytes[i + 1]
					&& inputBytes[reference + 2] == inputBytes[i + 2])
				{
					int maxLength = Math.Min(length - i, MaxReference);
					int matchLength = 3;
					while (matchLength < maxLength && inputBytes[reference + matchLength] == inputBytes[i + matchLength])
					{
						matchLength++;
					}

					WriteLiterals(output, inputBytes, literalStart, i);

					int lengthField = matchLength - 2;
					if (lengthField < 7)
					{
						output.WriteByte((byte)((lengthField << 5) + (offset >> 8)));
					}
					else
					{
						output.WriteByte((byte)((7 << 5) + (offset >> 8)));
						output.WriteByte((byte)(lengthField - 7));
					}
					output.WriteByte((byte)offset);

					for (int p = i + 1; p < i + matchLength && p + 2 < length; p++)
					{
						hashTable[Hash(inputBytes, p)] = p + 1;
					}
					i += matchLength;
					literalStart = i;
					continue;
				}
			}
			i++;
			if (i - literalStart == MaxLiteral)
			{
				WriteLiterals(output, inputBytes, literalStart, i);
				literalStart = i;
			}
		}
		WriteLiterals(output, inputBytes, literalStart, length);
		return output.ToArray();
	}

	/// <summary>The bytes of an LZF stream made by Compress.</summary>
	public static byte[] Decompress(byte[] inputBytes)
	{
		byte[] output = new byte[Math.Max(inputBytes.Length * 2, 16)];
		int op = 0;
		int ip = 0;
		while (ip < inputBytes.Length)
		{
			int control = inputBytes[ip++];
			if (control < 32)
			{
				int count = control + 1;
				output = Ensure(output, op + count);
				Array.Copy(inputBytes, ip, output, op, count);
				ip += count;
				op += count;
			}
			else
			{
				int count = control >> 5;
				if (count == 7)
				{
					count += inputBytes[ip++];
				}
				count += 2;
				int reference = op - ((control & 31) << 8) - inputBytes[ip++] - 1;
				output = Ensure(output, op + count);
				for (int k = 0; k < count; k++)
				{
					output[op++] = output[reference++];
				}
			}
		}
		byte[] result = new byte[op];
		Array.Copy(output, result, op);
		return result;
	}

	/// <summary>The hash table slot of the 3 bytes at i.</summary>
	private static int Hash(byte[] data, int i)
	{
		uint v = (uint)((data[i] << 16) | (data[i + 1] << 8) | data[i + 2]);
		return (int)(((v >> (3 * 8 - HashLog)) - v * 5) & (HashSize - 1));
	}

	/// <summary>Writes bytes [from, to) as literal runs of up to 32 bytes.</summary>
	private static void WriteLiterals(MemoryStream output, byte[] data, int from, int to)
	{
		while (from < to)
		{
			int count = Math.Min(to - from, MaxLiteral);
			output.WriteByte((byte)(count - 1));
			output.Write(data, from, count);
			from += count;
		}
	}

	private static byte[] Ensure(byte[] buffer, int size)
	{
		if (size <= buffer.Length)
		{
			return buffer;
		}
		byte[] bigger = new byte[Math.Max(size, buffer.Length * 2)];
		Array.Copy(buffer, bigger, buffer.Length);
		return bigger;
	}
}
