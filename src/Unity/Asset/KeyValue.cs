/*
 * Key and value pair that KeyValueConverter writes as a one-entry YAML mapping.
 */
namespace AIFrameworkNET.Unity.Asset
{
  internal struct KeyValue<T1, T2>
  {
    public T1 Key { get; set; }
    public T2 Value { get; set; }
  }
}
