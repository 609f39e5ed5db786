/*
 * Each instance owns one temporary folder, held in Path, for its whole life. Tests write and read
 * files in it by paths relative to its root. They then start Launcher.exe under mono in that
 * folder with launch switches and inspect the combined output. Dispose removes the folder, so a
 * test opens it in a using declaration and every run in that test shares the same files, such as
 * settings or exported XAML.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace AIFrameworkNET.Tests;

/// <summary>
/// A fresh copy of the game folder that the build lays out beside the tests, in which the launcher
/// starts the game.
/// </summary>
internal sealed class GameFolder : IDisposable
{
    public const string StreamingAssets = "Stronghold Crusader Definitive Edition_Data/StreamingAssets/";
    public const string PluginFolder = "BepInEx/plugins/AIFrameworkNET/";

    public GameFolder()
    {
        // A new GUID in "N" form (32 hex digits, no hyphens) gives each instance its own folder,
        // so tests that run in parallel never touch each other's files.
        Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game"), Path);
    }

    public string Path { get; }

    /// <summary>
    /// Path.Combine returns a rooted argument unchanged, so callers must pass paths relative to the
    /// game root.
    /// </summary>
    public string File(string relativePath) => System.IO.Path.Combine(Path, relativePath);

    public void Write(string relativePath, string content) => Write(relativePath, Encoding.UTF8.GetBytes(content));

    public void Write(string relativePath, byte[] content)
    {
        // The parent folders are created first, so a write to a new nested path such as
        // GUI/Xaml/Assets/GUI/Custom/NewLords.xaml does not fail.
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(File(relativePath))!);
        System.IO.File.WriteAllBytes(File(relativePath), content);
    }

    public string Read(string relativePath) => System.IO.File.ReadAllText(File(relativePath));

    /// <summary>
    /// Starts the game with these switches and gives what it printed, once it ran to its end.
    /// </summary>
    public string Run(params string[] switches)
    {
        var (exitCode, output) = Start(switches);
        // The output is the assertion message, so a non-zero exit shows everything the game
        // printed.
        Assert.True(exitCode == 0, output);
        return output;
    }

    public (int ExitCode, string Output) Start(params string[] switches)
    {
        // The switches are joined with single spaces, so Start("+export", "+fast") runs "mono
        // Launcher.exe +export +fast".
        var start = new ProcessStartInfo("mono", string.Join(" ", new[] { "Launcher.exe" }.Concat(switches)))
        {
            WorkingDirectory = Path,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using var process = Process.Start(start)!;
        // Standard error is drained in the background while standard output is read to its end, so
        // neither pipe can fill up and stall the child. All error text is appended after the
        // output rather than interleaved with it.
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output + error.Result);
    }

    /// <summary>
    /// The text is split at each non-overlapping occurrence, and one is taken from the piece count:
    /// "a,b,c" with "," gives 3 pieces, so 2; text without the part gives 0.
    /// </summary>
    public static int Count(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;

    public void Dispose() => Directory.Delete(Path, true);

    /// <summary>
    /// Files are copied first and then each subfolder recursively, which rebuilds the whole tree
    /// under the fresh target.
    /// </summary>
    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from))
        {
            System.IO.File.Copy(file, System.IO.Path.Combine(to, System.IO.Path.GetFileName(file)));
        }

        foreach (var directory in Directory.GetDirectories(from))
        {
            Copy(directory, System.IO.Path.Combine(to, System.IO.Path.GetFileName(directory)));
        }
    }
}
