/*
 * Two groups of tests live here. The end-to-end tests run the launcher in a fresh game folder to
 * check that XAML is exported, that the game then serves it from the folder, and that new
 * dictionaries and images are imported at start. The unit tests drive ResourcesXaml and
 * XamlDatabase directly. Exported files land under the Xaml folder at their own uri, which is how
 * the tests find and edit them.
 */
using System;
using System.IO;
using System.Text;
using AIFrameworkNET.Services.GUI;
using BepInEx.Logging;
using UnityEngine;
using Xunit;

namespace AIFrameworkNET.Tests;

public class GuiTests
{
    /// <summary>
    /// A XAML with uri Assets/GUI/Resources.xaml is exported to
    /// StreamingAssets/GUI/Xaml/Assets/GUI/Resources.xaml.
    /// </summary>
    private const string Xaml = GameFolder.StreamingAssets + "GUI/Xaml/";
    /// <summary>
    /// These are the same namespaces the game's dictionaries use, so hand-written XAML parses like
    /// the exported files.
    /// </summary>
    private const string Namespaces = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";

    [Fact]
    public void Export_WritesEveryXamlThatIsRegistered()
    {
        using var game = new GameFolder();
        var output = game.Run("+export");

        Assert.Contains("[Info:AIFramework] Xaml Assets/GUI/Resources.xaml exported", output);
        Assert.Contains("[Info:AIFramework] Xaml Assets/GUI/Sprites/Faces.xaml exported", output);
        // The merged dictionary is also exported, and its contents reach the last face, 19.
        Assert.Contains("Source=\"Sprites/Faces.xaml\"", game.Read(Xaml + "Assets/GUI/Resources.xaml"));
        Assert.Contains("x:Key=\"Face 19\"", game.Read(Xaml + "Assets/GUI/Sprites/Faces.xaml"));
    }

    [Fact]
    public void Serving_TheGameShowsTheXamlOfTheGameFolder()
    {
        using var game = new GameFolder();
        // Without an earlier export the launch fails, and the output names the exported
        // Resources.xaml path it looked for.
        var (exitCode, output) = game.Start();
        Assert.NotEqual(0, exitCode);
        Assert.Contains("GUI/Xaml/Assets/GUI/Resources.xaml", output);

        game.Run("+export");
        // The exported face 3 is edited and the game rerun without +export. The menu then shows
        // the edited image, so the folder's copy is what gets served.
        game.Write(Xaml + "Assets/GUI/Sprites/Faces.xaml", game.Read(Xaml + "Assets/GUI/Sprites/Faces.xaml").Replace("face03.png", "edited03.png"));
        Assert.Contains(" 3=Faces/edited03.png 4=Faces/face04.png", game.Run());
    }

    [Fact]
    public void CustomImport_MergesNewXamlAndLoadsImagesAtTheFirstInitOnly()
    {
        using var game = new GameFolder();
        game.Run("+export");
        // Neither new dictionary is named by Resources.xaml. NewLords.xaml under Custom adds key
        // Face 20, and Crocs.xaml under Sprites adds Face 24, so import must merge both.
        game.Write(Xaml + "Assets/GUI/Custom/NewLords.xaml", $"<ResourceDictionary {Namespaces}><BitmapImage x:Key=\"Face 20\" UriSource=\"Faces/canary.png\"/></ResourceDictionary>");
        game.Write(Xaml + "Assets/GUI/Sprites/Crocs.xaml", $"<ResourceDictionary {Namespaces}><BitmapImage x:Key=\"Face 24\" UriSource=\"Faces/croc.png\"/></ResourceDictionary>");
        // A valid PNG is written as an atlas and as an image, next to a text file with a .png-less
        // name that cannot load as a texture.
        var png = new Texture2D(4, 2).EncodeToPNG();
        game.Write(GameFolder.StreamingAssets + "GUI/Sprites/icons.png", png);
        game.Write(GameFolder.StreamingAssets + "GUI/Sprites/notes.txt", "no image");
        game.Write(GameFolder.StreamingAssets + "GUI/Images/banner.png", png);
        var output = game.Run();

        // Slots 21 to 23 and 25 have no key in any dictionary, so they print none.
        Assert.Contains("19=Faces/face19.png 20=Faces/canary.png 21=none 22=none 23=none 24=Faces/croc.png 25=none", output);
        // The import line appears exactly once in the output, which shows that importing happens
        // only at the first init.
        Assert.Equal(1, GameFolder.Count(output, "Xaml Assets/GUI/Custom/NewLords.xaml imported."));
        Assert.Contains("Xaml Assets/GUI/Sprites/Crocs.xaml imported.", output);
        // Faces.xaml is already merged by the game's resources, so it is never reported as
        // imported.
        Assert.DoesNotContain("Faces.xaml imported.", output);
        Assert.Contains("Atlas Assets/GUI/Sprites/icons.png imported.", output);
        Assert.Contains("[Warning:AIFramework] Failed to load texture data at " + GameFolder.StreamingAssets + "GUI/Sprites/notes.txt", output);
        // Each generated dictionary holds one texture: icons.png under Sprites and banner.png
        // under Images. notes.txt only adds a warning.
        Assert.Contains("Assets/GUI/Sprites/FrameworkAtlases.xaml (1 textures) Assets/GUI/Images/FrameworkImages.xaml (1 textures)", output);
    }

    [Fact]
    public void ResourcesXaml_FindsMergedDictionariesAndAddsEachOnce()
    {
        // Source is relative to Resources.xaml, so the dictionary counts as present under the full
        // uri Assets/GUI/Sprites/Faces.xaml.
        var content = $"<ResourceDictionary {Namespaces}><ResourceDictionary.MergedDictionaries><ResourceDictionary Source=\"Sprites/Faces.xaml\"/></ResourceDictionary.MergedDictionaries></ResourceDictionary>";
        var resources = new ResourcesXaml(new ManualLogSource("Test"), "Assets/GUI/Resources.xaml", Encoding.UTF8.GetBytes(content));
        var custom = ScriptableObject.CreateInstance<NoesisXaml>();
        custom.uri = "Assets/GUI/Custom/NewLords.xaml";

        Assert.True(resources.IsResourceDictionaryPresent("Assets/GUI/Sprites/Faces.xaml"));
        Assert.False(resources.IsResourceDictionaryPresent(custom.uri));

        resources.AddResourceDictionary(custom);
        // The second add of the same uri must not add a second entry.
        resources.AddResourceDictionary(custom);

        Assert.True(resources.IsResourceDictionaryPresent(custom.uri));
        var merged = Encoding.UTF8.GetString(resources.Export());
        // Two entries remain: Faces and one NewLords.
        Assert.Equal(2, GameFolder.Count(merged, "<ResourceDictionary Source="));
        // The added Source is relative to the folder of Resources.xaml:
        // Assets/GUI/Custom/NewLords.xaml becomes Custom/NewLords.xaml, and it is placed after the
        // existing entry.
        Assert.Contains("<ResourceDictionary Source=\"Custom/NewLords.xaml\" /></ResourceDictionary.MergedDictionaries>", merged);
    }

    [Fact]
    public void XamlDatabase_ReadsAFileOnceAndKeepsWhatIsSet()
    {
        var database = new XamlDatabase();
        // A random uri guarantees that no exported file exists and that the database holds nothing
        // for it yet.
        var uri = $"Assets/GUI/{Guid.NewGuid():N}.xaml";
        var path = Path.Combine(XamlDatabase.XamlExportDirectory, uri);
        // ThrowsAny accepts any IOException subtype, such as a missing file or a missing folder.
        Assert.ThrowsAny<IOException>(() => database.RetrieveContent(uri));

        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, "<Grid/>");
        Assert.Equal("<Grid/>", Encoding.UTF8.GetString(database.RetrieveContent(uri)));
        File.Delete(path);
        // The file is gone, yet the first read is still returned, so content is read from disk
        // only once.
        Assert.Equal("<Grid/>", Encoding.UTF8.GetString(database.RetrieveContent(uri)));

        // Set content replaces whatever was read from disk.
        database.SetContent(uri, Encoding.UTF8.GetBytes("<Canvas/>"));
        Assert.Equal("<Canvas/>", Encoding.UTF8.GetString(database.RetrieveContent(uri)));
    }
}
