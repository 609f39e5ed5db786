/*
 * Holds four weights and four bone indices as separate properties. Each property maps to a YAML
 * key whose name includes its index, such as "weight[0]" or "boneIndex[3]".
 */
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Asset.Mesh;

internal struct BoneWeights4
{
    /// <summary>
    /// The bracketed aliases are literal key names, since the struct holds no array.
    /// </summary>
    [YamlMember(Alias = "weight[0]")]
    public float Weight0 { get; set; }

    [YamlMember(Alias = "weight[1]")]
    public float Weight1 { get; set; }

    [YamlMember(Alias = "weight[2]")]
    public float Weight2 { get; set; }

    [YamlMember(Alias = "weight[3]")]
    public float Weight3 { get; set; }

    [YamlMember(Alias = "boneIndex[0]")]
    public int BoneIndex0 { get; set; }

    [YamlMember(Alias = "boneIndex[1]")]
    public int BoneIndex1 { get; set; }

    [YamlMember(Alias = "boneIndex[2]")]
    public int BoneIndex2 { get; set; }

    [YamlMember(Alias = "boneIndex[3]")]
    public int BoneIndex3 { get; set; }
}
