/*
 * Loads native DLLs into the process through kernel32's LoadLibrary. It loads the game's
 * CrusaderDE library from a fixed relative path, then every file in a "Native" folder beside this
 * managed assembly. Load failures are logged as warnings and never thrown. Only LoadGameLibrary
 * reports success, as a bool. RunFramework is a P/Invoke into a library named AIFramework.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using BepInEx.Logging;

namespace AIFrameworkNET
{
  internal sealed class NativePluginLoader
  {
    /// <summary>
    /// P/Invoke binds the entry point on its first call, so a missing AIFramework library surfaces
    /// as a DllNotFoundException at that call rather than at load time.
    /// </summary>
    [DllImport("AIFramework")]
    public static extern void RunFramework();

    public NativePluginLoader(ManualLogSource logger)
    {
      _logger = logger;
    }

    public bool LoadGameLibrary()
    {
      var libraryHandle = LoadLibrary("Stronghold Crusader Definitive Edition_Data\\Plugins\\x86_64\\CrusaderDE.dll");
      // LoadLibrary returns a zero handle on failure.
      if (libraryHandle == IntPtr.Zero)
      {
        _logger.LogWarning("Unable to load CrusaderDE library.");
        return false;
      }
      
      // X8 pads to at least eight hex digits, so a 64-bit handle may print with more digits.
      _logger.LogInfo($"Successfully loaded CrusaderDE library 0x{libraryHandle.ToInt64():X8}.");
      return true;
    }

    public void LoadNativePlugins()
    {
      // The folder is resolved against this assembly's location, not the game's working directory.
      var pluginDirectoryPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DirectoryName);
      if (!Directory.Exists(pluginDirectoryPath))
      {
        return;
      }

      // With no search pattern every file in the folder is attempted, subfolders excluded, and a
      // file that is not a loadable library only produces a warning.
      var pluginPaths = Directory.EnumerateFiles(pluginDirectoryPath);
      foreach (var pluginPath in pluginPaths)
      {
        var libraryHandle = LoadLibrary(pluginPath);
        if (libraryHandle == IntPtr.Zero)
        {
          _logger.LogWarning($"Unable to load native plugin {pluginPath}");
          continue;
        }

        _logger.LogInfo($"Successfully loaded native plugin 0x{libraryHandle.ToInt64():X8} '{pluginPath}'");
      }
    }

    private ManualLogSource _logger;

    private const string DirectoryName = "Native";

    [DllImport("kernel32", SetLastError = true)]
    private static extern IntPtr LoadLibrary(string lpFileName);
  }
}
