/*
 * Each test runs the launcher in a fresh game folder and checks, from the printed lines, how the
 * game's behaviour changes under the framework. The areas covered are game speed steps, limits and
 * saving, skipping the intro, the main menu, the new lords' AIVs and clips, and the multiplayer
 * coop trail, AI types and observer. Settings and trail files are written into the folder before a
 * run to steer it. Runs after the first may drop +export because the exported files stay in the
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace AIFrameworkNET.Tests;

public class PatchTests
{
    /// <summary>
    /// Only the speed lines are kept, in the order printed, so a whole sequence can be compared at
    /// once.
    /// </summary>
    private static string[] Speeds(string output) =>
        output.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(line => line.StartsWith("Game speed ")).ToArray();

    [Fact]
    public void GameSpeed_StepsWithTheSpeedAndIsSavedInSinglePlayerOnly()
    {
        using var game = new GameFolder();
        // The start speed is 180, above the 90 that the game's own SetEngineFrameRate allows, so
        // the test only passes when the patched rate is in effect.
        game.Write("settings.ini", "Settings_GameSpeed=180");
        var output = game.Run("+export");

        // Going up, 180 steps by 20 to 200 and then by 50 to 250 and 300. Going down, it moves by
        // 50 to 200 and then by 20 to 120. The last multiplayer change to 140 leaves the saved
        // value at 120.
        Assert.Equal(new[]
        {
            "Game speed 180, saved 180", "Game speed 200, saved 200", "Game speed 250, saved 250", "Game speed 300, saved 300",
            "Game speed 250, saved 250", "Game speed 200, saved 200", "Game speed 180, saved 180", "Game speed 160, saved 160",
            "Game speed 140, saved 140", "Game speed 120, saved 120", "Game speed 140 in multiplayer, saved 120",
        }, Speeds(output));
        // Each step is announced on screen with the new speed.
        Assert.Contains("On screen: S_A_SPEED_UP 250", output);
        // The announcement comes before the multiplayer speed line.
        Assert.Contains("On screen: S_A_SPEED_UP 140" + Environment.NewLine + "Game speed 140 in multiplayer", output);
        // The settings file keeps the last single-player speed, 120, not the multiplayer 140.
        Assert.Contains("Settings_GameSpeed=120", game.Read("settings.ini"));
    }

    [Fact]
    public void GameSpeed_NeverPassesItsLimits()
    {
        using var game = new GameFolder();
        game.Write("settings.ini", "Settings_GameSpeed=990");
        var output = game.Run("+export");

        // Split(' ', ',') on "Game speed 1000, saved 1000" puts the current speed at index 2.
        // Skip(1) drops the starting line. From 990 the speed reaches the cap of 1000 and stays
        // there, then falls by 100 to 500 and by 50 to 450.
        Assert.Equal(new[] { "1000", "1000", "1000", "900", "800", "700", "600", "500", "450" },
                     Speeds(output).Skip(1).Take(9).Select(line => line.Split(' ', ',')[2]));
        // Only the step that moves the speed to 1000 is announced; the two steps that stay at the
        // cap are not.
        Assert.Equal(1, GameFolder.Count(output, "On screen: S_A_SPEED_UP 1000"));

        game.Write("settings.ini", "Settings_GameSpeed=12");
        // Starting from 12, the steps are 5 wide. The speed goes up to 27, back down, and stops at
        // the floor of 10.
        Assert.Equal(new[] { "17", "22", "27", "22", "17", "12", "10", "10", "10" },
                     Speeds(game.Run()).Skip(1).Take(9).Select(line => line.Split(' ', ',')[2]));
    }

    [Fact]
    public void SkipIntro_PointsTheIntroAtTheDummyVideo()
    {
        using var game = new GameFolder();
        // Without the setting, the intro keeps its own video source.
        Assert.Contains("Intro plays Intro/intro.webm", game.Run("+export"));

        game.Write("settings.ini", "Settings_SkipIntro=True");
        Assert.Contains("Intro plays dummy.webm", game.Run());
    }

    [Fact]
    public void MainMenu_ShowsTheFrameworkVersionTheFacesAndNoNewLordMarkers()
    {
        using var game = new GameFolder();
        var output = game.Run("+export");

        // The framework's version is appended in brackets to the game's version string.
        Assert.Contains("Menu version: Release V1.0.0 [Framework v1.13]", output);
        Assert.Contains("Menu faces: 1=Faces/face01.png 2=Faces/face02.png", output);
        // The six new lord slots, 20 to 25, have no face key in the default resources, so they
        // print none.
        Assert.Contains("19=Faces/face19.png 20=none 21=none 22=none 23=none 24=none 25=none", output);
        // The line ends right after Collapsed, so every marker is collapsed.
        Assert.Contains("New-lord markers: Collapsed" + Environment.NewLine, output);
    }

    [Fact]
    public void NewLords_HaveTheirAIVsAndClips()
    {
        using var game = new GameFolder();
        var output = game.Run("+export");

        Assert.Contains("AIVs of AI 19: lord19_1.aivjson", output);
        // AI 20 gets all eight canary files. For the other new lords only the first file is
        // checked.
        Assert.Contains("AIVs of AI 20: " + string.Join(" ", Enumerable.Range(1, 8).Select(i => $"canary{i}.aivjson")), output);
        Assert.Contains("AIVs of AI 21: trader1.aivjson", output);
        Assert.Contains("AIVs of AI 22: sergeant1.aivjson", output);
        Assert.Contains("AIVs of AI 23: lioness1.aivjson", output);
        Assert.Contains("AIVs of AI 24: croc1.aivjson", output);
        // 96 clips are the game's 19 lords times 4 moods, which is 76, plus 5 new lords times 4
        // moods, which is 20. The new ones follow in name order.
        Assert.Contains("Lord clips: 96, after the game's own: canary_angry.webm canary_happy.webm canary_neutral.webm canary_sad.webm crocodile_angry.webm", output);
        Assert.Contains("trader_sad.webm" + Environment.NewLine, output);
    }

    [Fact]
    public void Multiplayer_ImportsTheCoopTrailAndAllowsMoreAITypesAndAnObserver()
    {
        using var game = new GameFolder();
        game.Run("+export");
        game.Write(GameFolder.StreamingAssets + "Trails/coop1.json",
                   "{ \"Missions\": [ { \"MapName\": \"Edited\", \"AITypes\": [20, 24], \"PlayerSpawns\": [3], \"Teams\": [2], \"Villages\": [4] } ] }");
        var output = game.Run();

        Assert.Contains("Coop mission Edited: AIs 20,24, spawns 3, teams 2, AIVs 4", output);
        // The second mission is unchanged from the export.
        Assert.Contains("Coop mission Coop 2: AIs 3,4", output);
        // Here the AI type cycle reaches 24, where a clean start stops at 19.
        Assert.Contains("Skirmish AI types: 24", output);
        Assert.Contains("Kick button in skirmish: Collapsed", output);
        // A skirmish with a human registers that player at slot 0. A skirmish of only AIs
        // registers an Observer there instead.
        Assert.Contains("Starting a skirmish with a human" + Environment.NewLine + "Engine registers player Player at slot 0" + Environment.NewLine + "Starting a skirmish of AIs", output);
        Assert.Contains("Starting a skirmish of AIs" + Environment.NewLine + "Engine registers player Observer at slot 0", output);
        // A coop game of AIs registers no player; the next line is already a game speed line.
        Assert.Contains("Starting a coop game of AIs" + Environment.NewLine + "Game speed", output);
    }

    [Fact]
    public void Multiplayer_WithoutTheCoopTrailFileOrWithMoreMissionsStillShowsTheTrail()
    {
        using var game = new GameFolder();
        game.Run("+export");
        File.Delete(game.File(GameFolder.StreamingAssets + "Trails/coop1.json"));
        // Without the trail file, the game's built-in first mission is shown.
        Assert.Contains("Coop mission Coop 1: AIs 1,2", game.Run());

        game.Write(GameFolder.StreamingAssets + "Trails/coop1.json",
                   "{ \"Missions\": [ { \"MapName\": \"A\" }, { \"MapName\": \"B\" }, { \"MapName\": \"C\" }, { \"MapName\": \"D\" } ] }");
        var output = game.Run();
        // Missions without arrays print empty lists. C is the last mission shown, so the fourth
        // mission, D, beyond the game's three, is not shown.
        Assert.Contains("Coop mission C: AIs , spawns , teams , AIVs " + Environment.NewLine + "Skirmish AI types: 24", output);
    }

    [Fact]
    public void Multiplayer_ExportWritesTheGameCoopTrail()
    {
        using var game = new GameFolder();
        game.Run("+export");

        var trail = game.Read(GameFolder.StreamingAssets + "Trails/coop1.json");
        Assert.Contains("\"MapName\": \"Coop 3\"", trail);
        // The export writes the game's own missions, including their Villages arrays.
        Assert.Contains("\"Villages\": [", trail);
    }
}
