/*
 * Runs the GUI service's custom asset import just before NoesisUnity.Init, but only while the
 * private _initialized flag is still false, so a repeated Init does not import again.
 */
using HarmonyLib;

namespace AIFrameworkNET.Patches._Noesis;

[HarmonyPatch(typeof(NoesisUnity))]
internal static class NoesisUnityPatch
{
    private static readonly AccessTools.FieldRef<bool> _initialized =
        AccessTools.StaticFieldRefAccess<bool>(AccessTools.Field(typeof(NoesisUnity), "_initialized"));

    [HarmonyPrefix]
    [HarmonyPatch(nameof(NoesisUnity.Init))]
    public static void Init_Prefix()
    {
        if (_initialized())
        {
            return;
        }

        ServiceLocator.Instance.Gui.ImportCustomAssets();
    }
}
