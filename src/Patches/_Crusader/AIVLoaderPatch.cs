/*
 * Fills rows 20 to 24 of the static AIVs table on AIVLoader with eight file names each. The patch
 * does this once after the type's static constructor runs, and again before every LoadAIVs call,
 * so the entries are set before any load reads the table.
 */
using HarmonyLib;

namespace AIFrameworkNET.Patches._Crusader;

[HarmonyPatch(typeof(AIVLoader))]
internal static class AIVLoaderPatch
{
    /// <summary>
    /// A reference to the private static two-dimensional AIVs array; writing through it changes the
    /// game's table in place.
    /// </summary>
    private static readonly string[,] _aivs = AccessTools.StaticFieldRefAccess<AIVLoader, string[,]>("AIVs");

    [HarmonyPostfix]
    [HarmonyPatch(MethodType.StaticConstructor)]
    public static void AIVLoaderStatic_Postfix()
    {
        ServiceLocator.Instance.Logger.LogDebug("AIVLoader static constructor");
        SetCustomAIVs();
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(AIVLoader.LoadAIVs))]
    public static void LoadAIVs_Prefix()
    {
        SetCustomAIVs();
    }

    private static void SetCustomAIVs()
    {
        // Column i gets the number i + 1 in the name, so i = 0 gives "canary1.aivjson" and i = 7
        // gives "canary8.aivjson"; the other four rows follow the same pattern.
        for (var i = 0; i < 8; i++)
        {
            _aivs[20, i] = $"canary{i + 1}.aivjson";
        }

        for (var i = 0; i < 8; i++)
        {
            _aivs[21, i] = $"trader{i + 1}.aivjson";
        }

        for (var i = 0; i < 8; i++)
        {
            _aivs[22, i] = $"sergeant{i + 1}.aivjson";
        }

        for (var i = 0; i < 8; i++)
        {
            _aivs[23, i] = $"lioness{i + 1}.aivjson";
        }

        for (var i = 0; i < 8; i++)
        {
            _aivs[24, i] = $"croc{i + 1}.aivjson";
        }
    }
}
