/*
 * Three strings: a type, an assembly and a name.
 */
namespace AIFrameworkNET.Unity.Asset
{
  internal struct SourceAssetIdentifier
  {
    public string Type { get; set; }
    public string Assembly { get; set; }
    public string Name { get; set; }
  }
}
