// Stand-in for the host: the game's executable with the mod loader in it. It loads the plug-in as the
// mod loader does, raises the first scene as Unity does, then runs the game's start and the screens
// that the plug-in patches, printing the state that each of them shows. Run it in the game folder;
// its command line is the game's.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using CrusaderDE;
using UnityEngine;
using UnityEngine.SceneManagement;

internal static class Program
{
  private static void Main()
  {
    LoadPlugins();
    SceneManager.LoadScene("Startup");

    ConfigSettings.LoadSettings();
    var sprites = new GameObject("spriteLoader").AddComponent<spriteLoader>();
    sprites.loadSprites();
    Console.WriteLine($"Sprites loaded: {sprites.spritesLoaded}");

    NoesisUnity.Init();
    var xamls = NoesisSettings.Get().applicationResources.xamls;
    Console.WriteLine($"GUI xamls: {string.Join(" ", xamls.Select(x => $"{x.uri} ({x.xaml.textures.Length} textures)"))}");
    new IntroSequence().Play();

    SceneManager.LoadScene("MainMenu");
    NoesisUnity.Init();
    var menu = new MainViewModel();
    menu.setUpObservableCollections();
    Console.WriteLine($"Menu version: {menu.VersionString}");
    Console.WriteLine($"Menu faces: {string.Join(" ", Enumerable.Range(1, 25).Select(ai => $"{ai}={menu.getAIFace(ai)?.UriSource ?? "none"}"))}");
    Console.WriteLine($"New-lord markers: {string.Join(" ", menu.NewAILordVisible.Distinct())}");
    var clips = new SFXManager().LordBinks;
    Console.WriteLine($"Lord clips: {clips.Count}, after the game's own: {string.Join(" ", clips.Skip(19 * 4))}");
    AIVLoader.LoadAIVs();

    ShowMultiplayer(new FRONT_Multiplayer());
    PlayGame();
  }

  /// <summary>
  /// As the mod loader does, only assemblies that reference it are loaded, and each BepInPlugin class
  /// in them is added to a new object as a component.
  /// </summary>
  private static void LoadPlugins()
  {
    foreach (var path in Directory.GetFiles("BepInEx/plugins", "*.dll", SearchOption.AllDirectories))
    {
      if (Assembly.ReflectionOnlyLoadFrom(path).GetReferencedAssemblies().All(reference => reference.Name != "BepInEx"))
      {
        continue;
      }

      foreach (var type in Assembly.LoadFrom(path).GetTypes().Where(type => type.IsDefined(typeof(BepInPlugin), false)))
      {
        new GameObject(type.FullName).AddComponent(type);
      }
    }
  }

  private static void ShowMultiplayer(FRONT_Multiplayer frontend)
  {
    frontend.ShowCoopTrail();

    var aiTypes = 1;
    for (var ai = frontend.SkirmishAIAddClick(1); ai != 1; ai = frontend.SkirmishAIAddClick(ai))
    {
      aiTypes++;
    }

    Console.WriteLine($"Skirmish AI types: {aiTypes}");

    FRONT_Multiplayer.skirmishGame = true;
    var row = new FRONT_Multiplayer.PlayerRow();
    row.Update();
    Console.WriteLine($"Kick button in skirmish: {row.RefKick.Visibility}");

    var human = new FRONT_Multiplayer.LobbyMember { name = "Player", SkirmishHumanMember = true };
    var ai1 = new FRONT_Multiplayer.LobbyMember { name = "AI 1" };
    var ai2 = new FRONT_Multiplayer.LobbyMember { name = "AI 2" };
    StartSkirmish(frontend, "a skirmish with a human", human, ai1);
    StartSkirmish(frontend, "a skirmish of AIs", ai1, ai2);
    FRONT_Multiplayer.coopGame = true;
    StartSkirmish(frontend, "a coop game of AIs", ai1, ai2);
  }

  private static void StartSkirmish(FRONT_Multiplayer frontend, string game, params FRONT_Multiplayer.LobbyMember[] members)
  {
    Console.WriteLine($"Starting {game}");
    frontend.currentLobby.members = members.ToList();
    frontend.StartSkirmishGame();
  }

  /// <summary>
  /// A single-player game raises and lowers the speed from the saved one, then a multiplayer game
  /// raises it once.
  /// </summary>
  private static void PlayGame()
  {
    var director = new Director();
    ShowSpeed(director);
    for (var i = 0; i < 3; i++)
    {
      director.IncreaseFrameRate();
      ShowSpeed(director);
    }

    for (var i = 0; i < 6; i++)
    {
      director.DecreaseFrameRate();
      ShowSpeed(director);
    }

    var multiplayer = new Director { MultiplayerGame = true };
    multiplayer.IncreaseFrameRate();
    ShowSpeed(multiplayer);
  }

  private static void ShowSpeed(Director director)
  {
    Console.WriteLine($"Game speed {director.GameSpeed}{(director.MultiplayerGame ? " in multiplayer" : "")}, saved {ConfigSettings.Settings_GameSpeed}");
  }
}
