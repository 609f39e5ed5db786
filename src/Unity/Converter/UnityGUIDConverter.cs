/*
 * Converts UnityGUID to and from a 32-character hex scalar. The text is four 8-character groups
 * for Data0 to Data3 in order, and within a group the bytes run from least to most significant.
 * WriteYaml builds the text with a reused StringBuilder and the lookup table in
 * StringBuilderExtensions, and ReadYaml parses it back character by character, so the two are
 * inverses.
 */
using System;
using System.Text;
using AIFrameworkNET.Unity.Asset.Misc;
using AIFrameworkNET.Utils.Extension;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Converter
{
  internal sealed class UnityGUIDConverter : IYamlTypeConverter
  {
    public bool Accepts(Type type)
    {
      return type == typeof(UnityGUID);
    }

    public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
      var scalar = parser.Consume<Scalar>();
      return FromString(scalar.Value);
    }

    public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer)
    {
      var guid = (UnityGUID)value;
      var str = ToString(guid);
      emitter.Emit(new Scalar(str));
    }

    private UnityGUID FromString(string guidString)
    {
      // Needs at least 32 characters; a shorter string makes AsSpan throw
      // ArgumentOutOfRangeException.
      var data0 = FromStringToUInt32(guidString.AsSpan(0, 8));
      var data1 = FromStringToUInt32(guidString.AsSpan(8, 8));
      var data2 = FromStringToUInt32(guidString.AsSpan(16, 8));
      var data3 = FromStringToUInt32(guidString.AsSpan(24, 8));
      return new UnityGUID(data0, data1, data2, data3);
    }

    private uint FromStringToUInt32(ReadOnlySpan<char> value)
    {
      // Each byte is two characters, its low nibble first, as Append writes them.
      var b0 = HexCharToByte(value[0]) | HexCharToByte(value[1]) << 4;
      // Example: "ab000000" gives b0 = 10 | 11 << 4 = 0xBA, and b1 to b3 = 0, so the result is
      // 0xBA.
      var b1 = HexCharToByte(value[2]) | HexCharToByte(value[3]) << 4;
      var b2 = HexCharToByte(value[4]) | HexCharToByte(value[5]) << 4;
      var b3 = HexCharToByte(value[6]) | HexCharToByte(value[7]) << 4;
      // The first character pair is the lowest byte, so "10000000" gives b0 = 1 and a result of 1.
      return (uint)b3 << 24 | (uint)b2 << 16 | (uint)b1 << 8 | (uint)b0;
    }

    private byte HexCharToByte(char character)
    {
      // Lowercase is tested first because 'a' has a higher code than 'A' and '0'; otherwise a
      // lowercase letter would land in the uppercase branch. For example 'f' gives 102 - 97 + 10 =
      // 15, 'F' gives 15, and '7' gives 7.
      if (character >= 'a')
      {
        return (byte)(character - 'a' + 10);    
      }
      
      if (character >= 'A')
      {
        return (byte)(character - 'A' + 10);
      }

      return (byte)(character - '0');
    }

    /// <summary>
    /// Cleared and reused by every ToString call; its maximum capacity of 32 matches the 32
    /// characters FromString reads.
    /// </summary>
    private readonly StringBuilder _sb = new StringBuilder(32, 32);
    
    private string ToString(UnityGUID guid)
    {
      _sb.Clear();
      // Parts go out in the order Data0 to Data3, the same order FromString reads them back.
      Append(_sb, guid.Data0);
      Append(_sb, guid.Data1);
      Append(_sb, guid.Data2);
      Append(_sb, guid.Data3);
      return _sb.ToString();
    }

    private void Append(StringBuilder sb, uint value)
    {
      // Each index is one byte of value with its two nibbles swapped, taken from the lowest byte
      // to the highest; for the low byte 0xBA the index is 0xAB.
      sb.Append(StringBuilderExtensions.ByteHexRepresentations[value << 4 & 0xF0 | value >> 4 & 0xF]);
      sb.Append(StringBuilderExtensions.ByteHexRepresentations[value >> 4 & 0xF0 | value >> 12 & 0xF]);
      sb.Append(StringBuilderExtensions.ByteHexRepresentations[value >> 12 & 0xF0 | value >> 20 & 0xF]);
      sb.Append(StringBuilderExtensions.ByteHexRepresentations[value >> 20 & 0xF0 | value >> 28 & 0xF]);
    }
  }
}
