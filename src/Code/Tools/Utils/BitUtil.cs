/*
 * Packs and reads small bit fields inside a 32-bit int. Setters clear the field with an inverse
 * mask before OR-ing in the new value. Readers mask the field and shift it down to bit 0. Bit
 * positions are taken modulo 32 when masks are built.
 */
using UnityEngine;
using System;
using System.Text;

public static class BitUtil
{

    /// <summary>
    /// The value is not trimmed to length, so a value wider than the field spills into the bits
    /// above it; for example, startBit 4, length 2 and bits 5 also sets bit 6.
    /// </summary>
    public static void SetBits(int startBit, int length, int bits, ref int container)
    {
        int mask = CreateInverseMask(startBit, length);
        container &= mask; // remove any existing vals

        container |= (bits << (startBit & 0x1f));
    }

    public static void SetBits(int startBit, bool val, ref int container)
    {
        int mask = CreateInverseMask(startBit, 1);
        container &= mask; // remove any existing vals
        if (val)
            container |= (1 << (startBit & 0x1f));
    }

    public static int ReadBitsAsInt(int startBit, int bitCount, int container)
    {
        int mask = CreateMask(startBit, bitCount);
        int val = container & mask;
        // For a negative container the masked value is shifted as unsigned, so a field that
        // includes bit 31 reads without sign extension; for example, startBit 30, count 2 on -1
        // gives 3.
        if (container < 0)
        {
            uint bval = (uint)val;
            return (int)(bval >> startBit);
        }
        return (int)(val >> startBit);
    }

    public static bool ReadBitsAsBool(int startBit, int container)
    {
        int mask = 1 << startBit;
        int val = container & mask;
        // True when the bit at startBit is set.
        return !((val >> startBit) == 0);
    }

    /// <summary>
    /// Uses a signed shift, unlike ReadBitsAsInt, so a field reaching bit 31 of a negative
    /// container comes back negative; Enum.ToObject throws if T is not an enum.
    /// </summary>
    public static T ReadBitsAsEnum<T>(int startBit, int bitCount, int container) where T : struct, IConvertible
    {
        int mask = CreateMask(startBit, bitCount);
        int val = container & mask;
        int shifted = val >> startBit;
        T enumVal = (T)Enum.ToObject(typeof(T), shifted);
        return enumVal;
    }

    /// <summary>
    /// Sets length consecutive bits upward from startBit; length 0 gives 0, and startBit 3 with
    /// length 2 gives binary 11000 (24).
    /// </summary>
    public static int CreateMask(int startBit, int length)
    {
        int mask = 0;

        for (int i = startBit; i < (length + startBit); i++)
        {
            mask |= (1 << (i & 0x1f));
        }

        return mask;
    }

    /// <summary>
    /// Complement of CreateMask: every bit is set except the field.
    /// </summary>
    public static int CreateInverseMask(int startBit, int length)
    {
        int mask = 0;

        for (int i = startBit; i < (length + startBit); i++)
        {
            mask |= (1 << (i & 0x1f));
        }

        mask = ~mask;

        return mask;
    }

    /// <summary>
    /// Logs the container as 32 characters of 0 and 1, most significant bit first.
    /// </summary>
    public static void PrintBits(int container)
    {
        StringBuilder sb = new StringBuilder(string.Empty);
        for (int i = 31; i >= 0; i--)
        {
            int bit = (container >> i) & 1;
            sb.Append(bit.ToString());
        }

        Logger.Log(sb.ToString(), LogType.Data, LogTag.Data);
    }
}
