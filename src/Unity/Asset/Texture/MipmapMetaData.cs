/*
 * Texture metadata type with no members.
 */
using AIFrameworkNET.Unity.Asset.Math;
using AIFrameworkNET.Utils.Extension;
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Asset.Texture
{
  internal sealed class MipmapMetaData
  {
  }
}
