/*
 * File index and 64-bit path ID; T appears only in the type name.
 */
namespace AIFrameworkNET.Unity.Asset
{
  internal struct PPtr<T>
  {
    public int FileIndex { get; set; }
    public long PathID { get; set; }
  }
}
