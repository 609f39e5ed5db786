// Stand-in for the game's own classes in the global namespace: the engine's speed, the on-screen text,
// the settings, the AIV table and the sprite loader, each doing plainly what the game does there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public class Director
{
  private Timer fixedTimer;
  private double pendingTimerChange;
  private double engineFrameTime;
  private bool simThreadRunning;
  private int FramesToProcess;
  private bool InEngine;
  private int simTickCount;
  private int numTiles;
  private bool engineRunning;
  private bool paused;

  public bool MultiplayerGame;

  public Director()
  {
    SetEngineFrameRate(ConfigSettings.Settings_GameSpeed);
  }

  public int GameSpeed => (int)Math.Round(1.0 / engineFrameTime);

  public void SetEngineFrameRate(int rate)
  {
    if (rate < 10)
    {
      rate = 10;
    }

    if (rate > 90)
    {
      rate = 90;
    }

    engineFrameTime = 1.0 / rate;
  }

  public void IncreaseFrameRate() => SetEngineFrameRate(GameSpeed + 5);

  public void DecreaseFrameRate() => SetEngineFrameRate(GameSpeed - 5);
}

public enum eOnScreenText { S_A_SPEED_UP }

public class OnScreenText
{
  public static OnScreenText Instance { get; } = new();

  public void addOSTEntry(eOnScreenText entry, int value) => Console.WriteLine($"On screen: {entry} {value}");
}

/// <summary>
/// The settings file in the game folder holds one "name=value" line a setting.
/// </summary>
public static class ConfigSettings
{
  private const string SettingsFile = "settings.ini";

  public static int Settings_GameSpeed = 50;
  public static bool Settings_SkipIntro;

  public static void LoadSettings()
  {
    if (!File.Exists(SettingsFile))
    {
      return;
    }

    foreach (var setting in File.ReadAllLines(SettingsFile).Select(line => line.Split('=')))
    {
      if (setting[0] == nameof(Settings_GameSpeed))
      {
        Settings_GameSpeed = int.Parse(setting[1]);
      }
      else if (setting[0] == nameof(Settings_SkipIntro))
      {
        Settings_SkipIntro = bool.Parse(setting[1]);
      }
    }
  }

  public static void SaveSettings()
  {
    File.WriteAllLines(SettingsFile, new[]
    {
      $"{nameof(Settings_GameSpeed)}={Settings_GameSpeed}",
      $"{nameof(Settings_SkipIntro)}={Settings_SkipIntro}",
    });
  }
}

/// <summary>
/// A row of eight AIV files for each AI type; row 0 is no AI, and rows 1 to 19 are the game's lords.
/// </summary>
public class AIVLoader
{
  private static string[,] AIVs = new string[25, 8];

  static AIVLoader()
  {
    for (var ai = 1; ai < 20; ai++)
    {
      for (var i = 0; i < 8; i++)
      {
        AIVs[ai, i] = $"lord{ai:D2}_{i + 1}.aivjson";
      }
    }
  }

  public static void LoadAIVs()
  {
    for (var ai = 1; ai < AIVs.GetLength(0); ai++)
    {
      if (AIVs[ai, 0] != null)
      {
        Console.WriteLine($"AIVs of AI {ai}: {string.Join(" ", Enumerable.Range(0, 8).Select(i => AIVs[ai, i]))}");
      }
    }
  }
}

public class spriteLoader : MonoBehaviour
{
  private const int SpriteSize = 32;
  private static readonly string[] Atlases = { "Sprites/AllTileSprites", "Sprites/AllUnitSprites" };

  public bool spritesLoaded;

  private Dictionary<string, Sprite> allSprites = new();
  private Dictionary<string, string> spriteToFileMatch = new();

  public void loadSprites()
  {
    foreach (var atlas in Atlases)
    {
      StartCoroutine(loadSprites(atlas, false, atlas.EndsWith("AllTileSprites")));
    }

    spritesLoaded = true;
  }

  private IEnumerator loadSprites(string path, bool makeMask, bool foliage)
  {
    var atlas = Resources.Load<Texture2D>(path);
    yield return null;

    for (var y = 0; y < atlas.height; y += SpriteSize)
    {
      for (var x = 0; x < atlas.width; x += SpriteSize)
      {
        var sprite = Sprite.Create(atlas, new Rect(x, y, SpriteSize, SpriteSize));
        sprite.name = $"{atlas.name}_{x / SpriteSize}_{y / SpriteSize}";
        allSprites[sprite.name] = sprite;
        spriteToFileMatch[sprite.name] = path;
      }
    }

    Console.WriteLine($"Atlas {path} loaded: {spriteToFileMatch.Count(pair => pair.Value == path)} sprites");
  }
}
