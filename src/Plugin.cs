/*
 * BepInEx entry point that starts the framework. Awake creates the shared ServiceLocator first,
 * then stops early on a clean start. Otherwise it loads the native libraries, checks the game
 * version, and starts the native framework and then the managed one, which initializes Noesis and
 * applies this assembly's Harmony patches. It also waits for the first scene load to create a
 * persistent object carrying MainPluginBehavior.
 */
using BepInEx;
using HarmonyLib;
using Noesis;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AIFrameworkNET
{
  [BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
  public sealed class Plugin : BaseUnityPlugin
  {
    public void Awake()
    {
      Logger.LogInfo("Plugin AIFrameworkNET is loaded!");
      
      // Must run before anything reads ServiceLocator.Instance, including the loader and
      // MainPluginBehavior.
      ServiceLocator.Instance = new ServiceLocator(Logger);

      if (ServiceLocator.Instance.CommandLine.IsClean)
      {
        Logger.LogInfo("Clean start. Launch without the framework.");
        // Returning here also skips the sceneLoaded subscription, so MainPluginBehavior is never
        // created on a clean start.
        return;
      }

      Patch();
      SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void Patch()
    {
      var loader = new NativePluginLoader(ServiceLocator.Instance.Logger);
      // The result is not checked, so native plugins load and the version check runs even when the
      // game library failed to load.
      loader.LoadGameLibrary();
      loader.LoadNativePlugins();
      
      // Native plugins are already loaded by this point; an unsupported version only skips
      // starting the two frameworks.
      if (!ServiceLocator.Instance.Version.IsVersionCompatible)
      {
        ServiceLocator.Instance.Logger.LogError("Game version is not supported.");
        return;
      }

      if (ServiceLocator.Instance.CommandLine.IsExport)
      {
        ServiceLocator.Instance.Logger.LogInfo("Export is enabled.");
      }

      // The native framework is started before the managed one.
      NativePluginLoader.RunFramework();
      RunManagedFramework();
    }

    private void RunManagedFramework()
    {
      NoesisUnity.InitCore();
      // The plugin GUID serves as the Harmony id, and PatchAll applies every patch class found in
      // this assembly.
      new Harmony(MyPluginInfo.PLUGIN_GUID).PatchAll(typeof(Plugin).Assembly);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
      // Unsubscribing first means only the first scene load creates the behaviour object.
      SceneManager.sceneLoaded -= OnSceneLoaded;
      Logger.LogDebug($"Scene loaded: {scene.name}");

      var go = new GameObject("MainPluginBehavior");
      go.AddComponent<MainPluginBehavior>();
      // Keeps the object, and with it the AssemblyLoad subscription, alive across later scene
      // changes.
      DontDestroyOnLoad(go);
    }
  }
}
