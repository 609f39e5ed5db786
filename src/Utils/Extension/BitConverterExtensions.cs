/*
 * Bit-level helpers. They reinterpret float and uint, or double and ulong, without changing any
 * bits. They write integers into a byte buffer least significant byte first, reverse the byte
 * order of 16, 32 and 64-bit integers, and count the decimal digits of a uint. The float
 * reinterpretation relies on an explicit-layout union whose two fields share offset 0.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace AIFrameworkNET.Utils.Extension
{
  internal static class BitConverterExtensions
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint ToUInt32(float value)
    {
      // Writing Float and reading Int returns the raw IEEE 754 bits, for example 1.0f becomes
      // 0x3F800000.
      var union = new FloatUIntUnion();
      union.Float = value;
      return union.Int;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ulong ToUInt64(double value)
    {
      // The cast keeps every bit, so -0.0 becomes 0x8000000000000000.
      return (ulong)BitConverter.DoubleToInt64Bits(value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ToSingle(uint value)
    {
      var union = new FloatUIntUnion();
      union.Int = value;
      return union.Float;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double ToDouble(ulong value)
    {
      return BitConverter.Int64BitsToDouble((long)value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void GetBytes(ushort value, byte[] buffer, int offset)
    {
      // Example: 0x1234 writes 0x34 at offset and 0x12 at offset + 1; the buffer needs both
      // indices in range.
      buffer[offset] = (byte)value;
      buffer[offset + 1] = (byte)(value >> 8);
    }

    public static void GetBytes(uint value, byte[] buffer, int offset)
    {
      // Example: 0x11223344 writes 44 33 22 11 from offset onward.
      buffer[offset] = (byte)value;
      buffer[offset + 1] = (byte)(value >> 8);
      buffer[offset + 2] = (byte)(value >> 16);
      buffer[offset + 3] = (byte)(value >> 24);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short Swap(short value)
    {
      // Unchecked casts let negative values pass through the unsigned swap with their bits intact.
      return unchecked((short)Swap(unchecked((ushort)value)));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ushort Swap(ushort value)
    {
      // The operands are promoted to int, and the final cast drops the upper bits; 0x1234 becomes
      // 0x123412, then 0x3412.
      return (ushort)(value >> 8 | value << 8);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int Swap(int value)
    {
      return unchecked((int)Swap(unchecked((uint)value)));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint Swap(uint value)
    {
      // Swapping the 16-bit halves first, then the bytes within each half, reverses all four
      // bytes: 0x11223344 becomes 0x33441122, then 0x44332211.
      value = value >> 16 | value << 16;
      return (value & 0xFF00FF00U) >> 8 | (value & 0x00FF00FFU) << 8;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long Swap(long value)
    {
      return unchecked((long)Swap(unchecked((ulong)value)));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ulong Swap(ulong value)
    {
      // The same swap in three stages, of 32, 16 and 8 bits, reverses all eight bytes.
      value = value >> 32 | value << 32;
      value = (value & 0xFFFF0000FFFF0000UL) >> 16 | (value & 0x0000FFFF0000FFFFUL) << 16;
      return (value & 0xFF00FF00FF00FF00UL) >> 8 | (value & 0x00FF00FF00FF00FFUL) << 8;
    }

    /// <summary>
    /// Counts divisions by ten until zero: 1000 gives 4, and 0 gives 0, not 1.
    /// </summary>
    public static int GetDigitsCount(uint value)
    {
      var digitCount = 0;
      while (value != 0)
      {
        value /= 10;
        digitCount++;
      }

      return digitCount;
    }

    /// <summary>
    /// Both fields sit at offset 0, so they share the same four bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct FloatUIntUnion
    {
      [FieldOffset(0)]
      public uint Int;
      
      [FieldOffset(0)]
      public float Float;
    }
  }
}
