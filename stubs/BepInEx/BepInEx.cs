// Stand-in for the mod loader's plug-in API (BepInEx): the plug-in attribute, the plug-in base class
// and its log source, which writes each entry to the console.
using System;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class BepInPlugin : Attribute
  {
    public BepInPlugin(string GUID, string Name, string Version)
    {
      this.Name = Name;
    }

    public string Name { get; }
  }

  public abstract class BaseUnityPlugin : MonoBehaviour
  {
    protected BaseUnityPlugin()
    {
      Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }

    protected ManualLogSource Logger { get; }
  }
}

namespace BepInEx.Logging
{
  public class ManualLogSource
  {
    private readonly string _sourceName;

    public ManualLogSource(string sourceName)
    {
      _sourceName = sourceName;
    }

    public void LogDebug(object data) => Log("Debug", data);

    public void LogInfo(object data) => Log("Info", data);

    public void LogWarning(object data) => Log("Warning", data);

    public void LogError(object data) => Log("Error", data);

    private void Log(string level, object data) => Console.WriteLine($"[{level}:{_sourceName}] {data}");
  }
}
