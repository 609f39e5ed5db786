/*
 * Two-value struct whose YAML keys are first and second.
 */
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Asset
{
  internal struct Pair<T1, T2>
  {
    [YamlMember(Alias = "first")] 
    public T1 First { get; set; }
    
    [YamlMember(Alias = "second")]
    public T2 Second { get; set; }
  }
}
