/*
 * Describes one bone by name, position, rotation, length and parent id, each bound to its
 * lowercase YAML key.
 */
using AIFrameworkNET.Unity.Asset.Math;

using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Asset.Sprite;

internal class SpriteBone
{
    [YamlMember(Alias = "name")]
    public string Name { get; set; }

    /// <summary>
    /// Position and Rotation use the YAML vector and quaternion types from the math file.
    /// </summary>
    [YamlMember(Alias = "position")]
    public Vector3F Position { get; set; }

    [YamlMember(Alias = "rotation")]
    public QuaternionF Rotation { get; set; }

    [YamlMember(Alias = "length")]
    public float Length { get; set; }

    [YamlMember(Alias = "parentId")]
    public int ParentId { get; set; }
}
