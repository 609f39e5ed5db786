/*
 * Base for meta data: serializes fileFormatVersion, default 2, first, then a guid that each new
 * instance generates afresh.
 */
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Asset
{
  using Misc;
  
  internal abstract class Meta
  {
    [YamlMember(Order = 0, Alias = "fileFormatVersion")]
    public int FileFormatVersion { get; set; } = 2;
    
    [YamlMember(Order = 1, Alias = "guid")]
    public UnityGUID Guid { get; set; } = new UnityGUID(System.Guid.NewGuid());
  }
}
