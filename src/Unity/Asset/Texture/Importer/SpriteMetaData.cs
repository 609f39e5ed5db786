/*
 * YAML record for one sprite. YamlMember aliases map each property to a camel-case key such as
 * serializedVersion or spriteID. Every array property starts as an empty array, so a new record
 * has no null arrays. Name and SpriteID start as null, and InternalID and TessellationDetail start
 * at zero. Outline and PhysicsShape are jagged arrays, each inner array being its own list of
 * points.
 */
using System;
using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Asset.Texture.Importer
{
  using AIFrameworkNET.Unity.Asset.Math;
  using AIFrameworkNET.Unity.Asset.Mesh;
  using Sprite;
  
  internal sealed class SpriteMetaData
  {
    [YamlMember(Alias = "serializedVersion")]
    public int Version { get; set; } = 2;
    
    [YamlMember(Alias = "name")]
    public string Name { get; set; }
    
    [YamlMember(Alias = "rect")]
    public RectF Rect { get; set; } = new RectF();
    
    [YamlMember(Alias = "alignment")]
    public SpriteAlignment Alignment { get; set; }
    
    [YamlMember(Alias = "pivot")]
    public Vector2F Pivot { get; set; }
    
    [YamlMember(Alias = "border")]
    public Vector4F Border { get; set; }
    
    [YamlMember(Alias = "outline")]
    public Vector2F[][] Outline { get; set; } = Array.Empty<Vector2F[]>();
    
    [YamlMember(Alias = "physicsShape")]
    public Vector2F[][] PhysicsShape { get; set; } = Array.Empty<Vector2F[]>();
    
    [YamlMember(Alias = "tessellationDetail")]
    public float TessellationDetail { get; set; }
    
    [YamlMember(Alias = "bones")]
    public SpriteBone[] Bones { get; set; } = Array.Empty<SpriteBone>();
    
    /// <summary>
    /// Unlike SpriteSheetMetaData, which fills its spriteID with a new GUID string, this stays null
    /// until set.
    /// </summary>
    [YamlMember(Alias = "spriteID")]
    public string SpriteID { get; set; }
    
    [YamlMember(Alias = "internalID")]
    public long InternalID { get; set; }
    
    [YamlMember(Alias = "vertices")]
    public Vector2F[] Vertices { get; set; } = Array.Empty<Vector2F>();
    
    [YamlMember(Alias = "indices")]
    public int[] Indices { get; set; } = Array.Empty<int>();
    
    [YamlMember(Alias = "edges")]
    public Int2Storage[] Edges { get; set; } = Array.Empty<Int2Storage>();
    
    [YamlMember(Alias = "weights")]
    public BoneWeights4[] Weights { get; set; } = Array.Empty<BoneWeights4>();
  }
}
