// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global
using CrusaderDE;
using HarmonyLib;
using Noesis;
using System.Reflection;

namespace AIFrameworkNET.Patches._Crusader
{
    [HarmonyPatch(typeof(MainViewModel))]
    static class MainViewModelPatch
    {
        /// <summary>
        /// Reference to MainViewModel's private static version string, which the constructor
        /// postfix appends to.
        /// </summary>
        static readonly AccessTools.FieldRef<string> _versionString = AccessTools.StaticFieldRefAccess<string>(AccessTools.Field(typeof(MainViewModel), "_VersionString"));
        /// <summary>
        /// Filled by the constructor postfix and served by GetAIFace_Prefix. Slots stay null until
        /// a MainViewModel has been built.
        /// </summary>
        static readonly ImageSource[] _faces = new ImageSource[25];

        [HarmonyPostfix]
        [HarmonyPatch(MethodType.Constructor)]
        public static void Constructor_Postfix()
        {
            ResourceDictionary appResDict = GUI.GetApplicationResources();
            for (int i = 0; i < _faces.Length; i++)
            {
                // Resource keys run from Face 01 to Face 25, because D2 zero-pads i + 1.
                _faces[i] = (ImageSource)appResDict[string.Format("Face {0:D2}", i + 1)];
            }
            System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Only the minor version is used, so version 1.13 appends [Framework v1.13]. Each
            // construction appends the suffix again to the same static string.
            _versionString() += string.Format(" [Framework v1.{0}]", version.Minor);
        }

        [HarmonyPostfix]
        [HarmonyPatch(nameof(MainViewModel.setUpObservableCollections))]
        public static void SetUpObservableCollections_Postfix(MainViewModel __instance)
        {
            // Runs after the collections exist, so every entry the original created is collapsed.
            for (int i = 0; i < __instance.NewAILordVisible.Count; i++)
            {
                __instance.NewAILordVisible[i] = Visibility.Collapsed;
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch(nameof(MainViewModel.getAIFace))]
        public static bool GetAIFace_Prefix(int ai, ref ImageSource __result)
        {
            // ai is 1-based: ai 1 returns _faces[0] and ai 25 returns _faces[24]. The original
            // getAIFace never runs.
            __result = _faces[ai-1];
            return false;
        }
    }
}
