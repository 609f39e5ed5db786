// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

using CrusaderDE;
using HarmonyLib;
using System.Collections.Generic;
using System.Linq;

namespace AIFrameworkNET.Patches._Crusader
{
    /// <summary>
    /// After SFXManager is constructed, appends four mood videos for each of five extra lords to
    /// its private lordBinks array.
    /// </summary>
    [HarmonyPatch(typeof(SFXManager))]
    static class SFXManagerPatch
    {
        static readonly AccessTools.FieldRef<SFXManager, string[]> _lordBinks = AccessTools.FieldRefAccess<SFXManager, string[]>("lordBinks");

        [HarmonyPostfix]
        [HarmonyPatch(MethodType.Constructor)]
        public static void Constructor_Postfix(SFXManager __instance)
        {
            // The array is fixed-size, so it is copied into a list, extended, and written back as
            // a new array. The 20 new names follow the originals in order.
            List<string> binks = _lordBinks(__instance).ToList();
            AddLordBink(binks, "canary");
            AddLordBink(binks, "crocodile");
            AddLordBink(binks, "lioness");
            AddLordBink(binks, "sergeant");
            AddLordBink(binks, "trader");
            _lordBinks(__instance) = binks.ToArray();
        }

        /// <summary>
        /// Adds names in the order angry, happy, neutral, sad. For example, canary gives
        /// canary_angry.webm through canary_sad.webm.
        /// </summary>
        private static void AddLordBink(List<string> binks, string lordName)
        {
            binks.Add(lordName + "_angry.webm");
            binks.Add(lordName + "_happy.webm");
            binks.Add(lordName + "_neutral.webm");
            binks.Add(lordName + "_sad.webm");
        }
    }
}
