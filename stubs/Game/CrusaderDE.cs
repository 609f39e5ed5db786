// Stand-in for the game's own classes in its CrusaderDE namespace: the intro, the main menu's view
// model, the lords' clips, the multiplayer screen and the engine's player registry, each doing plainly
// what the game does there.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Noesis;
using NoesisApp;

namespace CrusaderDE
{
  public class IntroSequence
  {
    private MediaElement RefIntroVideo = new() { Source = new Uri("Intro/intro.webm", UriKind.Relative) };

    public void Play() => Console.WriteLine($"Intro plays {RefIntroVideo.Source}");
  }

  public class MainViewModel
  {
    private static string _VersionString = "Release V1.0.0";

    public string VersionString => _VersionString;

    public ObservableCollection<Visibility> NewAILordVisible { get; private set; }

    public void setUpObservableCollections()
    {
      NewAILordVisible = new ObservableCollection<Visibility>(Enumerable.Repeat(Visibility.Visible, 19));
    }

    public ImageSource getAIFace(int ai) => (ImageSource)GUI.GetApplicationResources()[$"Face {ai:D2}"];
  }

  public class SFXManager
  {
    private string[] lordBinks;

    public SFXManager()
    {
      lordBinks = Enumerable.Range(1, 19)
                            .SelectMany(ai => new[] { "angry", "happy", "neutral", "sad" }.Select(mood => $"lord{ai:D2}_{mood}.webm"))
                            .ToArray();
    }

    public IReadOnlyList<string> LordBinks => lordBinks;
  }

  public static class EngineInterface
  {
    public static void RegisterMPPlayer(int slot, string name, int team, bool observer, int aiType)
    {
      Console.WriteLine($"Engine registers player {name} at slot {slot}");
    }
  }

  public class FRONT_Multiplayer
  {
    public class CoopMissionSetupData
    {
      public string mapName;
      public int[] AIs;
      public int[] keepOrder;
      public int[] teams;
      public int[] AIVs;
    }

    public class LobbyMember
    {
      public string name;
      public bool SkirmishHumanMember;
    }

    public class Lobby
    {
      public List<LobbyMember> members = new();
    }

    public class PlayerRow
    {
      public Button RefKick = new();

      public void Update() => SetButtonVisibility(RefKick, Visibility.Visible);
    }

    private static CoopMissionSetupData[] CoopTrail1;

    public static bool coopGame;
    public static bool skirmishGame;

    public Lobby currentLobby = new();

    public static void SetButtonVisibility(Button button, Visibility visibility) => button.Visibility = visibility;

    public void ShowCoopTrail()
    {
      if (CoopTrail1 == null)
      {
        InitCoopMissions();
      }

      foreach (var mission in CoopTrail1)
      {
        Console.WriteLine($"Coop mission {mission.mapName}: AIs {string.Join(",", mission.AIs)}, spawns {string.Join(",", mission.keepOrder)}, teams {string.Join(",", mission.teams)}, AIVs {string.Join(",", mission.AIVs)}");
      }
    }

    /// <summary>
    /// A click selects the next AI type, and the one after the last is the first.
    /// </summary>
    public int SkirmishAIAddClick(int aiType)
    {
      if (aiType >= 19)
      {
        return 1;
      }

      return aiType + 1;
    }

    public void StartSkirmishGame()
    {
      for (var slot = 0; slot < currentLobby.members.Count; slot++)
      {
        if (currentLobby.members[slot].SkirmishHumanMember)
        {
          EngineInterface.RegisterMPPlayer(slot, currentLobby.members[slot].name, slot + 1, false, -1);
        }
      }
    }

    private void InitCoopMissions()
    {
      CoopTrail1 = new[]
      {
        new CoopMissionSetupData { mapName = "Coop 1", AIs = new[] { 1, 2 }, keepOrder = new[] { 1, 2, 3 }, teams = new[] { 1, 2, 2 }, AIVs = new[] { 1, 1 } },
        new CoopMissionSetupData { mapName = "Coop 2", AIs = new[] { 3, 4 }, keepOrder = new[] { 2, 1, 3 }, teams = new[] { 1, 2, 2 }, AIVs = new[] { 2, 1 } },
        new CoopMissionSetupData { mapName = "Coop 3", AIs = new[] { 5, 6 }, keepOrder = new[] { 3, 1, 2 }, teams = new[] { 1, 2, 2 }, AIVs = new[] { 1, 2 } },
      };
    }
  }
}
