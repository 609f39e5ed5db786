using System.Linq;

namespace AIFrameworkNET.Utils.Extension
{
  internal static class StringBuilderExtensions
  {
    /// <summary>
    /// The two lower-case hex digits of each byte value, as Unity writes GUIDs: entry 0xAB is "ab".
    /// </summary>
    public static readonly string[] ByteHexRepresentations = Enumerable.Range(0, 256).Select(i => i.ToString("x2")).ToArray();
  }
}
