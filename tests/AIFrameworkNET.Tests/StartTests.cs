/*
 * The tests here cover the launcher's start. A framework launch loads the game library and the
 * native half before patching, and hooks the first scene once. A clean launch leaves the game
 * untouched. Native files that fail to load only draw warnings. A game version other than the
 * expected one stops the framework while the game still runs. All but one of these tests run the
 * launcher in a fresh game folder.
 */
using System;
using System.IO;
using BepInEx.Logging;
using Xunit;

namespace AIFrameworkNET.Tests;

public class StartTests
{
    [Fact]
    public void Start_LoadsTheNativeHalfThenPatchesAndHooksOnlyTheFirstScene()
    {
        using var game = new GameFolder();
        var output = game.Run("+export");

        Assert.Contains("Plugin AIFrameworkNET is loaded!", output);
        Assert.Contains("Successfully loaded CrusaderDE library", output);
        Assert.Contains("/Native/libAIFramework.so'", output);
        Assert.Contains("Export is enabled.", output);
        // The native framework must run before any patch is applied.
        Assert.True(output.IndexOf("Native framework runs.") < output.IndexOf("Applied patch to engine frame rate."));
        // Equal first and last indexes mean the Awake line appears at most once. The next assert
        // needs it before System.Xml is loaded.
        Assert.Equal(output.IndexOf("MainPluginBehavior Awake"), output.LastIndexOf("MainPluginBehavior Awake"));
        Assert.True(output.IndexOf("MainPluginBehavior Awake") < output.IndexOf("System.Xml just loaded."));
    }

    [Fact]
    public void CleanStart_LeavesTheGameAsItIs()
    {
        using var game = new GameFolder();
        // The setting of 90 is the stub's top rate, so an unpatched run cannot go higher.
        game.Write("settings.ini", "Settings_GameSpeed=90");
        var output = game.Run("+clean");

        Assert.Contains("Clean start. Launch without the framework.", output);
        Assert.DoesNotContain("Successfully loaded", output);
        Assert.DoesNotContain("Native framework runs.", output);
        Assert.DoesNotContain("MainPluginBehavior", output);
        Assert.Contains("Menu version: Release V1.0.0" + Environment.NewLine, output);
        Assert.Contains("Skirmish AI types: 19", output);
        // Unpatched, a step up asks for 90 + 5 = 95, and SetEngineFrameRate clamps that back to
        // 90.
        Assert.Contains("Game speed 90, saved 90" + Environment.NewLine + "Game speed 90, saved 90", output);
    }

    [Fact]
    public void NativeLibraries_ThatDoNotLoadAreWarnedAbout()
    {
        using var game = new GameFolder();
        game.Write(GameFolder.PluginFolder + "Native/readme.txt", "not a library");
        // A file that is not a library sits in the Native folder, and the game's own library is
        // deleted.
        File.Delete(game.File("Stronghold Crusader Definitive Edition_Data/Plugins/x86_64/CrusaderDE.dll"));
        var output = game.Run("+export");

        Assert.Contains("Unable to load CrusaderDE library.", output);
        Assert.Contains("Unable to load native plugin " + game.File(GameFolder.PluginFolder + "Native/readme.txt"), output);
        Assert.Contains("/Native/libAIFramework.so'", output);
        // Both failures only warn; the framework's own native library still loads and runs.
        Assert.Contains("Native framework runs.", output);
    }

    [Fact]
    public void NativePlugins_WithoutTheFolderNothingIsTriedOrLogged()
    {
        var console = Console.Out;
        var output = new StringWriter();
        // Console output is captured, and the finally block restores it even if loading throws, so
        // later tests still print normally.
        Console.SetOut(output);
        try
        {
            // The test process's working folder has no plugin folder, so the loader has nothing to
            // try.
            new NativePluginLoader(new ManualLogSource("Test")).LoadNativePlugins();
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Equal("", output.ToString());
    }

    [Fact]
    public void VersionGate_StartsNothingOnAnotherVersion()
    {
        using var game = new GameFolder();
        // A version other than 1.0.0 is written into the address table.
        game.Write(GameFolder.StreamingAssets + "AddressTable.json", "{ \"Version\": \"1.0.1\" }");
        var output = game.Run("+export");

        Assert.Contains("Successfully loaded CrusaderDE library", output);
        Assert.Contains("Game version is not supported.", output);
        Assert.DoesNotContain("Export is enabled.", output);
        Assert.DoesNotContain("Native framework runs.", output);
        Assert.DoesNotContain("Applied patch", output);
        // With the framework stopped, the game keeps its own 19 AI types.
        Assert.Contains("Skirmish AI types: 19", output);

        game.Write(GameFolder.StreamingAssets + "AddressTable.json", "{ \"version\": \"1.0.0\" }");
        // With a lowercase key, no version is found at all, which gives a different message from a
        // wrong version.
        Assert.Contains("Unable to retrieve expected game version.", game.Run());
    }
}
