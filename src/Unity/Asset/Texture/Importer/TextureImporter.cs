/*
 * Texture importer settings for YAML. The name table and external objects start empty, the sprite
 * sheet starts as a new instance, and serializedVersion defaults to 12, so a fresh instance holds
 * no nulls in these members. TextureImporterMeta wraps one importer under the TextureImporter key.
 */
using System;
using System.Collections.Generic;

using AIFrameworkNET.Unity.Asset.Math;

using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Asset.Texture.Importer;

internal class TextureImporter : AssetImporter
{
    [YamlMember(Alias = "internalIDToNameTable")]
    public Pair<KeyValue<ClassIDType, long>, string>[] InternalIDToNameTable { get; set; } = Array.Empty<Pair<KeyValue<ClassIDType, long>, string>>();

    [YamlMember(Alias = "externalObjects")]
    public Dictionary<SourceAssetIdentifier, PPtr<Object>> ExternalObjects { get; set; } = new();

    [YamlMember(Alias = "serializedVersion")]
    public int SerializedVersion { get; set; } = 12;

    [YamlMember(Alias = "spriteSheet")]
    public SpriteSheetMetaData SpriteSheet { get; set; } = new();
}

internal sealed class TextureImporterMeta : Meta
{
    /// <summary>
    /// Order 2 sets where this key is written among members that also give an Order.
    /// </summary>
    [YamlMember(Order = 2, Alias = "TextureImporter")]
    public TextureImporter Importer { get; set; } = new();
}
