/*
 * Builds the shared serializer and deserializer once, in the static constructor, each registered
 * with the same three converter instances for UnityGUID, KeyValue and ClassIDType. The serializer
 * also disables aliases, so a repeated object is written out in full each time instead of as an
 * anchor and reference.
 */
using AIFrameworkNET.Unity.Converter;
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity
{
  internal static class YamlSerialization
  {
    public static ISerializer Serializer { get; }
    public static IDeserializer Deserializer { get; }
    
    static YamlSerialization()
    {
      var guidConverter = new UnityGUIDConverter();
      var kvConverter = new KeyValueConverter();
      var classIDConverter = new ClassIDTypeConverter();
      
      Serializer = new SerializerBuilder()
        .WithTypeConverter(guidConverter)
        .WithTypeConverter(kvConverter)
        .WithTypeConverter(classIDConverter)
        .DisableAliases()
        .Build();
      
      Deserializer = new DeserializerBuilder()
        .WithTypeConverter(guidConverter)
        .WithTypeConverter(kvConverter)
        .WithTypeConverter(classIDConverter)
        .Build();
    }
  }
}
