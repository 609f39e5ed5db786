/*
 * Reads and writes ClassIDType values as integers rather than enum names. ReadYaml parses the
 * scalar with Convert.ToInt32 and boxes the result as the enum. WriteYaml converts the value back
 * to int and emits its decimal text, so 5 round-trips as "5".
 */
using System;
using AIFrameworkNET.Unity.Asset;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Converter
{
  internal sealed class ClassIDTypeConverter : IYamlTypeConverter
  {
    public bool Accepts(Type type)
    {
      return type == typeof(ClassIDType);
    }

    public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
      var scalar = parser.Consume<Scalar>();
      // A non-numeric scalar throws FormatException, and one beyond the int range throws
      // OverflowException.
      var value = Convert.ToInt32(scalar.Value);
      // Enum.ToObject accepts numbers that match no named member, so unknown class IDs still read
      // without error.
      return Enum.ToObject(type, value);
    }

    public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer)
    {
      var number = Convert.ToInt32(value);
      emitter.Emit(new Scalar(number.ToString()));
    }
  }
}
