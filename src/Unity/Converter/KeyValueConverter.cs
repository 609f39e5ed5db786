/*
 * Handles every closed KeyValue<T1,T2> type as a YAML mapping with one entry, whose key is Key and
 * whose value is Value. Both directions pass each half to the root serializer or deserializer with
 * the generic argument types, so nested types and the other registered converters apply
 * recursively.
 */
using System;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Converter
{
  internal sealed class KeyValueConverter : IYamlTypeConverter
  {
    public bool Accepts(Type type)
    {
      return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Asset.KeyValue<,>);
    }

    public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
      var genericArguments = type.GetGenericArguments();
      var genericKeyType = genericArguments[0];
      var genericValueType = genericArguments[1];

      // Exactly one entry is read; a second pair makes the MappingEnd consume fail because the
      // next event is a scalar or node, not MappingEnd.
      parser.Consume<MappingStart>();
      var key = rootDeserializer(genericKeyType);
      var value = rootDeserializer(genericValueType);
      parser.Consume<MappingEnd>();

      // The instance is boxed, so the reflective setters change the boxed struct, and that same
      // box is returned; unboxing before setting would lose the values.
      var instance = Activator.CreateInstance(type);
      type.GetProperty("Key")!.SetValue(instance, key);
      type.GetProperty("Value")!.SetValue(instance, value);
      
      return instance;
    }

    public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer)
    {
      // Properties are looked up by name; the null-forgiving operator assumes Key and Value exist,
      // which holds for KeyValue.
      var key = type.GetProperty("Key")!.GetValue(value);
      var val = type.GetProperty("Value")!.GetValue(value);
      
      emitter.Emit(new MappingStart());
      serializer(key);
      serializer(val);
      emitter.Emit(new MappingEnd());
    }
  }
}
