// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global
using CrusaderDE;
using HarmonyLib;

namespace AIFrameworkNET.Patches._Crusader
{
    /// <summary>
    /// After an IntroSequence is constructed, and when the skip-intro setting is on, points its
    /// intro video at a relative dummy.webm. This replaces whatever source the constructor set.
    /// </summary>
    [HarmonyPatch(typeof(IntroSequence))]
    static class IntroSequencePatch
    {
        static readonly AccessTools.FieldRef<IntroSequence, NoesisApp.MediaElement> _refIntroVideo = AccessTools.FieldRefAccess<IntroSequence, NoesisApp.MediaElement>("RefIntroVideo");

        [HarmonyPostfix]
        [HarmonyPatch(MethodType.Constructor)]
        public static void Constructor_Postfix(IntroSequence __instance)
        {
            if (ConfigSettings.Settings_SkipIntro)
            {
                // The video field is private, so it is reached through the field reference
                // declared above.
                _refIntroVideo(__instance).Source = new System.Uri("dummy.webm", System.UriKind.Relative);
            }
        }
    }
}
