// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global
using System.Reflection.Emit;
using CrusaderDE;
using HarmonyLib;

namespace AIFrameworkNET.Patches._Crusader
{
    /// <summary>
    /// After every PlayerRow.Update in a skirmish game, collapses the row's kick button. As a
    /// postfix, this overrides whatever visibility Update gave the button.
    /// </summary>
    [HarmonyPatch(typeof(FRONT_Multiplayer.PlayerRow))]
    static class PlayerRowPatch
    {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(FRONT_Multiplayer.PlayerRow.Update))]
        public static void Update_Postfix(FRONT_Multiplayer.PlayerRow __instance)
        {
            if (FRONT_Multiplayer.skirmishGame) 
                FRONT_Multiplayer.SetButtonVisibility(__instance.RefKick, Noesis.Visibility.Collapsed);
        }
    }
}
