/*
 * YAML record for a whole sprite sheet: the per-sprite SpriteMetaData list, sheet-wide outline,
 * mesh, bone and secondary-texture data, and a table mapping names to 64-bit file IDs. Every
 * collection defaults to empty except Indices, which is null. Each new instance receives a fresh
 * spriteID from Guid.NewGuid in the default "D" format, 32 hex digits grouped with hyphens.
 */
using System;
using System.Collections.Generic;
using AIFrameworkNET.Unity.Asset.Math;
using AIFrameworkNET.Unity.Asset.Mesh;
using UnityEngine;
using UnityEngine.U2D;
using YamlDotNet.Serialization;
using Vector2F = AIFrameworkNET.Unity.Asset.Math.Vector2F;

namespace AIFrameworkNET.Unity.Asset.Texture.Importer
{
  internal sealed class SpriteSheetMetaData
  {
    [YamlMember(Alias = "serializedVersion")]
    public int Version { get; set; } = 2;
    
    [YamlMember(Alias = "sprites")]
    public SpriteMetaData[] Sprites { get; set; } = Array.Empty<SpriteMetaData>();
    
    [YamlMember(Alias = "outline")]
    public Vector2F[][] Outline { get; set; } = Array.Empty<Vector2F[]>();
    
    [YamlMember(Alias = "physicsShape")]
    public Vector2F[][] PhysicsShape { get; set; } = Array.Empty<Vector2F[]>();
    
    [YamlMember(Alias = "bones")]
    public SpriteBone[] Bones { get; set; } = Array.Empty<SpriteBone>();

    [YamlMember(Alias = "spriteID")]
    public string SpriteID { get; set; } = Guid.NewGuid().ToString();
    
    [YamlMember(Alias = "internalID")]
    public long InternalID { get; set; }

    [YamlMember(Alias = "vertices")]
    public Vector2F[] Vertices { get; set; } = Array.Empty<Vector2F>();
    
    [YamlMember(Alias = "indices")]
    public int[] Indices { get; set; }
    
    [YamlMember(Alias = "edges")]
    public Int2Storage[] Edges { get; set; } = Array.Empty<Int2Storage>();
    
    [YamlMember(Alias = "weights")]
    public BoneWeights4[] Weights { get; set; } = Array.Empty<BoneWeights4>();
    
    [YamlMember(Alias = "secondaryTextures")]
    public SecondarySpriteTexture[] SecondaryTextures { get; set; } = Array.Empty<SecondarySpriteTexture>();
    
    [YamlMember(Alias = "nameFileIdTable")]
    public Dictionary<string, long> NameFileIdTable { get; set; } = new Dictionary<string, long>();
  }
}
