/*
 * Hooks two NoesisXamlProvider methods. Register logs each uri the provider does not yet hold and,
 * when "+export" is on the command line, writes that xaml to disk. LoadXaml is replaced so every
 * xaml stream comes from the GUI service's content store.
 */
using System;
using System.Collections.Generic;
using System.IO;

using HarmonyLib;

namespace AIFrameworkNET.Patches._Noesis;

[HarmonyPatch(typeof(NoesisXamlProvider))]
internal static class XamlProviderPatch
{
    private static readonly AccessTools.FieldRef<NoesisXamlProvider, Dictionary<string, NoesisXamlProvider.XamlValue>>
        _xamls = AccessTools.FieldRefAccess<NoesisXamlProvider, Dictionary<string, NoesisXamlProvider.XamlValue>>("_xamls");

    [HarmonyPrefix]
    [HarmonyPatch(nameof(NoesisXamlProvider.Register), typeof(string), typeof(NoesisXaml))]
    public static void Register_Prefix(NoesisXamlProvider __instance, string uri, NoesisXaml xaml)
    {
        // A uri already in the provider's private _xamls dictionary returns here, so it is neither
        // logged nor exported again.
        if (_xamls(__instance).ContainsKey(uri))
        {
            return;
        }

        ServiceLocator.Instance.Logger.LogDebug($"Register Xaml '{uri}'");

        if (ServiceLocator.Instance.CommandLine.IsExport)
        {
            ServiceLocator.Instance.Gui.ExportXaml(xaml);
        }
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(NoesisXamlProvider.LoadXaml))]
    public static bool LoadXaml_Prefix(Uri uri, ref Stream __result)
    {
        var originalString = uri.OriginalString;
        // The leading slash is dropped so that "/Assets/x.xaml" matches the "Assets/x.xaml" key
        // used by the content store.
        if (originalString.StartsWith("/"))
        {
            originalString = originalString.Substring(1);
        }

        var content = ServiceLocator.Instance.Gui.LoadXamlContent(originalString);
        __result = new MemoryStream(content);

        // Returning false skips the original LoadXaml, so the caller gets only the MemoryStream
        // built here.
        return false;
    }
}
