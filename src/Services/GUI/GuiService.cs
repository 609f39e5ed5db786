/*
 * Brings custom XAML files and textures from disk folders into the Noesis application resources,
 * and serves XAML bytes to the patched provider. ImportCustomAssets runs three steps in order.
 * First it loads new XAML files, adds each one as a resource entry in NoesisSettings, and merges
 * it into the resources document, whose rewritten bytes go to the XamlDatabase. Then it groups the
 * atlas textures, and after them the image textures, each under one placeholder dictionary.
 * LoadXamlContent reads through the same database, so content set during import is what later
 * loads return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using AIFrameworkNET.Utils;

using BepInEx.Logging;

using UnityEngine;

namespace AIFrameworkNET.Services.GUI;

internal sealed class GuiService
{
    /// <summary>
    /// All directories are relative paths, resolved against the process's current directory.
    /// SpriteDirectory, ImageDirectory and CustomDirectory serve as asset uri prefixes, and
    /// SpriteDirectory and CustomDirectory are also looked up under the xaml export folder.
    /// </summary>
    public const string GuiExportDirectory = "Stronghold Crusader Definitive Edition_Data/StreamingAssets/GUI/";
    private const string AtlasExportDirectory = "Stronghold Crusader Definitive Edition_Data/StreamingAssets/GUI/Sprites/";
    private const string ImageExportDirectory = "Stronghold Crusader Definitive Edition_Data/StreamingAssets/GUI/Images/";
    private const string SpriteDirectory = "Assets/GUI/Sprites/";
    private const string ImageDirectory = "Assets/GUI/Images/";
    private const string CustomDirectory = "Assets/GUI/Custom/";

    private readonly ManualLogSource _logger;
    /// <summary>
    /// Caches xaml bytes by uri for the lifetime of this service.
    /// </summary>
    private readonly XamlDatabase    _database;

    public GuiService(ManualLogSource logger)
    {
        _logger = logger;
        _database = new XamlDatabase();
    }

    public void ImportCustomAssets()
    {
        ImportCustomXamls();
        ImportAtlasTextures();
        ImportImageTextures();
    }

    /// <summary>
    /// Returns the cached bytes for the uri, reading them from the xaml export folder on the first
    /// request. ImportXaml and GetCustomResources also read through here, so their reads get cached
    /// too.
    /// </summary>
    public byte[] LoadXamlContent(string uri)
    {
        return _database.RetrieveContent(uri);
    }

    public void ExportXaml(NoesisXaml xaml)
    {
        // The uri keeps its folders, so the file lands at that same relative path under the xaml
        // export folder. Any missing folders are created first.
        var path = Path.Combine(XamlDatabase.XamlExportDirectory, xaml.uri);
        var directory = Path.GetDirectoryName(path);
        if (Directory.Exists(directory) == false)
        {
            Directory.CreateDirectory(directory);
        }

        // The content is decoded as UTF-8 and written as text, overwriting any earlier file at
        // that path.
        var content = Encoding.UTF8.GetString(xaml.content);
        File.WriteAllText(path, content);

        ServiceLocator.Instance.Logger.LogInfo($"Xaml {xaml.uri} exported");
    }

    private void ImportCustomXamls()
    {
        var atlasXamlPaths = GetCustomAtlasXamls();
        var xamlPaths = GetCustomXamls();
        // With no candidate files, the stored resources content is left untouched and no resources
        // document is read.
        if (atlasXamlPaths.Count == 0 && xamlPaths.Count == 0)
        {
            return;
        }

        // The resources document is read through the database, so it includes any content stored
        // there earlier. Atlas dictionaries are merged before custom ones, and the serialized
        // result replaces the stored resources bytes.
        var resources = GetCustomResources();
        ImportXamls(resources, atlasXamlPaths);
        ImportXamls(resources, xamlPaths);
        UpdateResources(resources.Export());
    }

    private IReadOnlyList<string> GetCustomAtlasXamls()
    {
        var xamlSpriteDirectory = Path.Combine(XamlDatabase.XamlExportDirectory, SpriteDirectory);
        if (Directory.Exists(xamlSpriteDirectory) == false)
        {
            return Array.Empty<string>();
        }

        // Sprite xamls already merged into the game's original resources are filtered out, so only
        // new ones are imported.
        var originalResources = GetOriginalResources();
        var xamlSpritePaths = Directory.GetFiles(xamlSpriteDirectory, "*.xaml");
        var newXamlSpritePaths = new List<string>(xamlSpritePaths.Length);
        foreach (var xamlSpritePath in xamlSpritePaths)
        {
            var xamlFilename = Path.GetFileName(xamlSpritePath);
            // SpriteDirectory ends with "/", so the check uses a path like
            // "Assets/GUI/Sprites/Name.xaml", the same relative form used for uris.
            var relativeXamlPath = Path.Combine(SpriteDirectory, xamlFilename);

            if (originalResources.IsResourceDictionaryPresent(relativeXamlPath) == false)
            {
                newXamlSpritePaths.Add(xamlSpritePath);
            }
        }

        return newXamlSpritePaths;
    }

    private ResourcesXaml GetOriginalResources()
    {
        // Built from the content embedded in the settings rather than from the database, so bytes
        // stored later by UpdateResources do not show here.
        var settings = NoesisSettings.Get();
        return new ResourcesXaml(_logger, settings.applicationResources.uri, settings.applicationResources.content);
    }

    private IReadOnlyList<string> GetCustomXamls()
    {
        var xamlCustomDirectory = Path.Combine(XamlDatabase.XamlExportDirectory, CustomDirectory);
        if (Directory.Exists(xamlCustomDirectory) == false)
        {
            return Array.Empty<string>();
        }

        var xamlCustomPaths = Directory.GetFiles(xamlCustomDirectory, "*.xaml");
        if (xamlCustomPaths.Length == 0)
        {
            return Array.Empty<string>();
        }

        return xamlCustomPaths;
    }

    private ResourcesXaml GetCustomResources()
    {
        var settings = NoesisSettings.Get();
        // For a uri it has not seen, the database loads the exported file from the xaml folder, so
        // the resources xaml must already have been exported there; File.ReadAllBytes throws
        // otherwise.
        var content = LoadXamlContent(settings.applicationResources.uri);
        return new ResourcesXaml(_logger, settings.applicationResources.uri, content);
    }

    private void ImportXamls(ResourcesXaml customResources, IEnumerable<string> xamlFilePaths)
    {
        foreach (var xamlFilePath in xamlFilePaths)
        {
            var xaml = ImportXaml(xamlFilePath);
            if (xaml == null)
            {
                continue;
            }

            // Each xaml is registered as a resource entry in NoesisSettings and also merged into
            // the resources document, which skips uris it already holds.
            AddResourceScriptableObject(xaml);
            customResources.AddResourceDictionary(xaml);
        }
    }

    private NoesisXaml ImportXaml(string xamlFilePath)
    {
        var xamlFilename = Path.GetFileNameWithoutExtension(xamlFilePath);
        // The uri is the path relative to the xaml export folder, and the content is read and
        // cached through the database under that same uri.
        var relativeXamlPath = GetRelativeXamlUri(xamlFilePath);
        var xaml = ScriptableObject.CreateInstance<NoesisXaml>();
        xaml.name = xamlFilename;
        xaml.uri = relativeXamlPath;
        xaml.content = LoadXamlContent(relativeXamlPath);

        _logger.LogInfo($"Xaml {xaml.uri} imported.");

        return xaml;
    }

    /// <summary>
    /// Example: base ".../GUI/Xaml/" and file ".../GUI/Xaml/Assets/GUI/Custom/Menu.xaml" give
    /// "Assets/GUI/Custom/Menu.xaml". The base must end with a separator. Otherwise its last
    /// segment is treated as a file and "Xaml/" appears in the result.
    /// </summary>
    private string GetRelativeXamlUri(string xamlFilePath)
    {
        var xamlBasePath = Path.GetFullPath(XamlDatabase.XamlExportDirectory);
        var xamlPath = Path.GetFullPath(xamlFilePath);
        var baseUri = new Uri(xamlBasePath, UriKind.Absolute);
        var uri = new Uri(xamlPath, UriKind.Absolute);

        return baseUri.MakeRelativeUri(uri)
                      .ToString();
    }

    private void UpdateResources(byte[] content)
    {
        var settings = NoesisSettings.Get();
        // Only the database copy changes, not the settings content. Later LoadXaml requests for
        // the resources uri return these bytes through the patched provider.
        _database.SetContent(settings.applicationResources.uri, content);
    }

    private void ImportAtlasTextures()
    {
        if (Directory.Exists(AtlasExportDirectory) == false)
        {
            return;
        }

        // Every file in the folder is tried regardless of extension.
        var texturePaths = Directory.GetFiles(AtlasExportDirectory);
        if (texturePaths.Length == 0)
        {
            return;
        }

        var textures = new List<NoesisXaml.Texture>(texturePaths.Length);
        foreach (var path in texturePaths)
        {
            var texture = ImportAtlasTexture(path);
            // A file that fails to load comes back as a default Texture with a null texture and is
            // dropped here.
            if (texture.texture != null)
            {
                textures.Add(texture);
            }
        }

        if (textures.Count == 0)
        {
            return;
        }

        // An empty ResourceDictionary carries all the loaded atlas textures as one resource entry.
        // It is registered in the settings but not merged into the resources document.
        var xaml = ScriptableObject.CreateInstance<NoesisXaml>();
        xaml.name = "FrameworkAtlases";
        xaml.uri = Path.Combine(SpriteDirectory, "FrameworkAtlases.xaml");
        xaml.content = Encoding.UTF8.GetBytes("<ResourceDictionary/>");
        xaml.textures = textures.ToArray();

        AddResourceScriptableObject(xaml);

        _logger.LogInfo($"Atlas xaml {xaml.uri} injected.");
        foreach (var atlasTexture in xaml.textures)
        {
            _logger.LogDebug($"Texture {atlasTexture.uri}.");
        }
    }

    private NoesisXaml.Texture ImportAtlasTexture(string path)
    {
        var filename = Path.GetFileNameWithoutExtension(path);
        var relativePath = Path.GetFileName(path);
        var texture = TextureUtils.LoadTextureFromFile(path);
        if (texture == null)
        {
            return default;
        }

        texture.name = filename;

        NoesisXaml.Texture atlasTexture = default;
        // Only the file name is kept, so "…/Sprites/Atlas.png" becomes
        // "Assets/GUI/Sprites/Atlas.png".
        atlasTexture.uri = Path.Combine(SpriteDirectory, relativePath);
        atlasTexture.texture = texture;

        _logger.LogInfo($"Atlas {atlasTexture.uri} imported.");

        return atlasTexture;
    }

    /// <summary>
    /// Follows the same flow as ImportAtlasTextures, but for the images folder and under a
    /// FrameworkImages holder, and it logs no per-texture debug lines.
    /// </summary>
    private void ImportImageTextures()
    {
        if (Directory.Exists(ImageExportDirectory) == false)
        {
            return;
        }

        var texturePaths = Directory.GetFiles(ImageExportDirectory);
        if (texturePaths.Length == 0)
        {
            return;
        }

        var textures = new List<NoesisXaml.Texture>(texturePaths.Length);
        foreach (var path in texturePaths)
        {
            var texture = ImportImageTexture(path);
            if (texture.texture != null)
            {
                textures.Add(texture);
            }
        }

        if (textures.Count == 0)
        {
            return;
        }

        var xaml = ScriptableObject.CreateInstance<NoesisXaml>();
        xaml.name = "FrameworkImages";
        xaml.uri = Path.Combine(ImageDirectory, "FrameworkImages.xaml");
        xaml.content = Encoding.UTF8.GetBytes("<ResourceDictionary/>");
        xaml.textures = textures.ToArray();

        AddResourceScriptableObject(xaml);
        _logger.LogInfo($"Image xaml {xaml.uri} injected.");
    }

    private NoesisXaml.Texture ImportImageTexture(string path)
    {
        var filename = Path.GetFileNameWithoutExtension(path);
        var relativePath = Path.GetFileName(path);
        var texture = TextureUtils.LoadTextureFromFile(path);
        if (texture == null)
        {
            return default;
        }

        texture.name = filename;

        NoesisXaml.Texture imageTexture = default;
        imageTexture.uri = Path.Combine(ImageDirectory, relativePath);
        imageTexture.texture = texture;

        _logger.LogInfo($"Image {imageTexture.uri} imported.");

        return imageTexture;
    }

    private void AddResourceScriptableObject(NoesisXaml xaml)
    {
        // The entry pairs the xaml's uri with the asset itself.
        NoesisXaml.Xaml resource = default;
        resource.uri = xaml.uri;
        resource.xaml = xaml;

        var settings = NoesisSettings.Get();
        // The array is copied to a list, extended and written back as a new array. Nothing checks
        // for duplicates, so two calls for one uri add two entries.
        var xamls = settings.applicationResources.xamls.ToList();
        xamls.Add(resource);

        settings.applicationResources.xamls = xamls.ToArray();
    }
}
