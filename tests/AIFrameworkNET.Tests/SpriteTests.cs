/*
 * These tests check the sprite atlas round trip. Export writes the tile atlas as a PNG with a
 * Unity-style meta file, and a later run imports it, reporting its GUID. A missing meta stops the
 * import with a warning, and a fast launch skips sprites altogether. The last tests drive the
 * texture saver and the meta's YAML serialization directly, without starting the game.
 */
using System;
using System.IO;
using System.Linq;
using AIFrameworkNET.Unity;
using AIFrameworkNET.Unity.Asset;
using AIFrameworkNET.Unity.Asset.Texture.Importer;
using AIFrameworkNET.Utils;
using Xunit;

namespace AIFrameworkNET.Tests;

public class SpriteTests
{
    /// <summary>
    /// The atlas path has no extension; its .png and .meta files sit beside it.
    /// </summary>
    private const string Atlas = GameFolder.StreamingAssets + "Sprites/AllTileSprites";

    [Fact]
    public void Export_WritesTheTileAtlasAndItsMetaThenImportsThemWithTheirGuid()
    {
        using var game = new GameFolder();
        var output = game.Run("+export");

        var png = File.ReadAllBytes(game.File(Atlas + ".png"));
        // The first four bytes are the PNG signature, so a real PNG was written.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        // Only the tile atlas is exported.
        Assert.False(File.Exists(game.File(GameFolder.StreamingAssets + "Sprites/AllUnitSprites.png")));

        var meta = game.Read(Atlas + ".meta");
        // Four sprites of 32 pixels are named by cell. AllTileSprites_1_1 is x 32 / 32 = 1 and y
        // 32 / 32 = 1, so its rect starts at 32, 32.
        Assert.Equal(4, GameFolder.Count(meta, "name: AllTileSprites_"));
        Assert.Contains("name: AllTileSprites_1_1" + Environment.NewLine + "      rect:" + Environment.NewLine + "        x: 32" + Environment.NewLine + "        y: 32", meta);
        Assert.Contains("internalID: ", meta);

        // Unity writes each word of a GUID as eight hex digits, lowest nibble first.
        var guid = meta.Split('\n').Single(line => line.StartsWith("guid: ")).Substring(6, 8);
        // Reversing the digits restores normal order, for example "10000000" becomes "00000001",
        // which is 1. The debug line that follows the import must print this number.
        var firstWord = Convert.ToUInt32(new string(guid.Reverse().ToArray()), 16);
        Assert.Contains("Sprite atlas Sprites/AllTileSprites imported." + Environment.NewLine + $"[Debug:AIFramework] Guid {firstWord}", output);
    }

    [Fact]
    public void Import_WithoutTheMetaWarns()
    {
        using var game = new GameFolder();
        game.Run("+export");
        File.Delete(game.File(Atlas + ".meta"));

        var output = game.Run();
        Assert.Contains("[Warning:AIFramework] Meta is missing for sprite atlas Sprites/AllTileSprites", output);
        // Without its meta the atlas is warned about and not imported.
        Assert.DoesNotContain("Sprite atlas Sprites/AllTileSprites imported.", output);
    }

    [Fact]
    public void FastLaunch_SkipsTheSprites()
    {
        using var game = new GameFolder();
        var output = game.Run("+export", "+fast");

        // With +fast, sprites still report as loaded, yet no atlas is cut and none is exported.
        Assert.Contains("Skip sprites loading." + Environment.NewLine + "Sprites loaded: True", output);
        Assert.DoesNotContain("Atlas Sprites/", output);
        Assert.False(File.Exists(game.File(Atlas + ".png")));
    }

    [Fact]
    public void SaveTexture_ToABareFileNameWritesItInTheWorkingFolder()
    {
        var path = $"{Guid.NewGuid():N}.png";
        // A bare file name has no folder part, so the file lands in the test process's working
        // folder.
        TextureUtils.SaveTextureToFile(new UnityEngine.Texture2D(2, 2), path);

        Assert.True(File.Exists(path));
        File.Delete(path);
    }

    [Fact]
    public void Meta_RoundTripsThroughYamlWithItsConverters()
    {
        var meta = new TextureImporterMeta();
        meta.Importer.InternalIDToNameTable = new[]
        {
            new Pair<KeyValue<ClassIDType, long>, string> { First = new KeyValue<ClassIDType, long> { Key = (ClassIDType)213, Value = 21300000 }, Second = "tile" },
        };
        // Rect(32, 0, 32, 16) is x 32, y 0, width 32 and height 16.
        meta.Importer.SpriteSheet.Sprites = new[] { new SpriteMetaData { Name = "tile", Rect = new(32, 0, 32, 16), InternalID = 21300000 } };

        var yaml = YamlSerialization.Serializer.Serialize(meta);
        var read = YamlSerialization.Deserializer.Deserialize<TextureImporterMeta>(yaml);

        // The pair's key is written as a one-entry map under first.
        Assert.Contains("- first:" + Environment.NewLine + "      213: 21300000", yaml);
        // The GUID of a new meta survives the round trip.
        Assert.Equal(meta.Guid, read.Guid);
        var entry = Assert.Single(read.Importer.InternalIDToNameTable);
        Assert.Equal((ClassIDType)213, entry.First.Key);
        Assert.Equal(21300000, entry.First.Value);
        Assert.Equal("tile", entry.Second);
        var sprite = Assert.Single(read.Importer.SpriteSheet.Sprites);
        Assert.Equal(("tile", 32f, 16f, 21300000L), (sprite.Name, sprite.Rect.X, sprite.Rect.Height, sprite.InternalID));
        // Serializing what was read gives the same YAML, so no field is lost or reformatted.
        Assert.Equal(yaml, YamlSerialization.Serializer.Serialize(read));
    }
}
