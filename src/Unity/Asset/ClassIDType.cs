namespace AIFrameworkNET.Unity.Asset
{
  /// <summary>
  /// Unity's class ID of an asset type, written as its number by ClassIDTypeConverter.
  /// </summary>
  internal enum ClassIDType
  {
  }
}
