/*
 * Logs assemblies as they load into the current app domain, for as long as this component exists.
 * Awake subscribes OnAssemblyLoad to the domain-wide AssemblyLoad event and OnDestroy removes it.
 * ListLoadedAssemblies writes the names of all assemblies already loaded, between two marker
 * lines.
 */
using System;
using UnityEngine;

namespace AIFrameworkNET
{
  public class MainPluginBehavior : MonoBehaviour
  {
    public void Awake()
    {
      ServiceLocator.Instance.Logger.LogDebug($"{nameof(MainPluginBehavior)} Awake");
      AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
    }

    public void OnDestroy()
    {
      ServiceLocator.Instance.Logger.LogDebug($"{nameof(MainPluginBehavior)} OnDestroy.");
      // The event belongs to the app domain and outlives this component, so without this removal
      // the handler would keep a reference to the destroyed component and keep logging.
      AppDomain.CurrentDomain.AssemblyLoad -= OnAssemblyLoad;
    }

    private void ListLoadedAssemblies()
    {
      ServiceLocator.Instance.Logger.LogDebug($"======= Loaded assemblies =======");
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        ServiceLocator.Instance.Logger.LogDebug($"{assembly.GetName().Name}");
      }
      ServiceLocator.Instance.Logger.LogDebug($"======= End of loaded assemblies =======");
    }

    private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
    {
      ServiceLocator.Instance.Logger.LogDebug($"{args.LoadedAssembly.GetName().Name} just loaded.");
    }
  }
}
