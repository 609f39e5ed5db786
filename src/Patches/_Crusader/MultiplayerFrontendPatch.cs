// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

using AIFrameworkNET.Patches.Data;
using AIFrameworkNET.Services;
using AIFrameworkNET.Services.CommandLine;
using CrusaderDE;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace AIFrameworkNET.Patches._Crusader
{
    /// <summary>
    /// After the multiplayer frontend is built, fills coop trail 1, optionally writes it to
    /// coop1.json, and then overlays it from that file. Also changes the AI-adding limit constant
    /// and registers an observer for skirmish games that have no human.
    /// </summary>
    [HarmonyPatch(typeof(FRONT_Multiplayer))]
    internal static class MultiplayerFrontendPatch
    {
        /// <summary>
        /// Matches the private instance method InitCoopMissions, with the instance passed as the
        /// first parameter.
        /// </summary>
        private delegate void InitCoopMissionsDelegate(FRONT_Multiplayer instance);

        [HarmonyPostfix]
        [HarmonyPatch(MethodType.Constructor)]
        public static void Constructor_Postfix(FRONT_Multiplayer __instance)
        {
            // A null target over an instance method gives an open delegate, so the instance is
            // supplied at the call. Running it fills CoopTrail1 before the array is read below.
            InitCoopMissionsDelegate dlg = (InitCoopMissionsDelegate) Delegate.CreateDelegate(typeof(InitCoopMissionsDelegate), null, AccessTools.Method(typeof(FRONT_Multiplayer), "InitCoopMissions"));
            dlg(__instance);
            // The local refers to the same array object as the static field.
            FRONT_Multiplayer.CoopMissionSetupData[] CoopTrail1 = AccessTools.StaticFieldRefAccess<FRONT_Multiplayer.CoopMissionSetupData[]>(typeof(FRONT_Multiplayer), "CoopTrail1");
            ServiceLocator.Instance.Logger.LogDebug("Coop missions initialized");
            ICommandLineService commandLine = ServiceLocator.Instance.CommandLine;
            // Export runs before import, so in an export run the import reads back the file just
            // written. An export failure is logged, and the import still runs.
            if (commandLine.IsExport)
            {
                try
                {
                    ExportCoopTrail(CoopTrail1);
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Logger.LogError(ex);
                }
            }
            ImportCoopTrail(CoopTrail1);
        }

        private static void ExportCoopTrail(FRONT_Multiplayer.CoopMissionSetupData[] CoopTrail1)
        {
            CooperationTrail trail = new CooperationTrail();
            // Writes one JSON mission per trail entry, in the same order, which lets the import
            // match entries by index.
            trail.Missions = new CooperationMission[CoopTrail1.Length];
            for (int i = 0; i < CoopTrail1.Length; i++)
            {
                var mission = CoopTrail1[i];
                CooperationMission m = new CooperationMission
                {
                    MapName = mission.mapName,
                    AITypes = mission.AIs,
                    PlayerSpawns = mission.keepOrder,
                    Teams = mission.teams,
                    Villages = mission.AIVs,
                };
                trail.Missions[i] = m;
            }
            string path = GetCoopTrail1Path();
            // Relaxed escaping leaves characters such as non-ASCII letters in map names unescaped.
            // Indentation keeps the file editable by hand.
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            string content = JsonSerializer.Serialize<CooperationTrail>(trail, options);
            // Any existing coop1.json is overwritten. The Trails directory is not created here.
            File.WriteAllText(path, content);
            ServiceLocator.Instance.Logger.LogInfo("Exported coop trail 1");
        }

        private static void ImportCoopTrail(FRONT_Multiplayer.CoopMissionSetupData[] CoopTrail1)
        {
            string path = GetCoopTrail1Path();
            // Without the file, the trail keeps the values InitCoopMissions set.
            if (!File.Exists(path)) return;
            using (Stream stream = File.OpenRead(path))
            {
                // Default options match property names case-sensitively, so the file must use the
                // names the export writes, such as MapName and AITypes. Parse errors are not
                // caught here.
                CooperationTrail trail = JsonSerializer.Deserialize<CooperationTrail>(stream);
                // Entries are matched by index. Missions past the end of CoopTrail1 are ignored,
                // and a file with fewer leaves the later entries as they were.
                for (int i = 0; i < trail.Missions.Length && i < CoopTrail1.Length; i++)
                {
                    CooperationMission mission = trail.Missions[i];
                    var cptMission = CoopTrail1[i];
                    // The arrays from the file are assigned as they are, so their lengths are not
                    // checked against the original entries.
                    cptMission.mapName = mission.MapName;
                    cptMission.AIs = mission.AITypes;
                    cptMission.keepOrder = mission.PlayerSpawns;
                    cptMission.teams = mission.Teams;
                    cptMission.AIVs = mission.Villages;
                }
                ServiceLocator.Instance.Logger.LogInfo("Imported coop trail 1");
            }
        }

        private static string GetCoopTrail1Path()
        {
            // This is a relative path, resolved against the process's current directory. Export
            // and import share it.
            return "Stronghold Crusader Definitive Edition_Data/StreamingAssets/Trails/coop1.json";
        }

        [HarmonyTranspiler]
        [HarmonyPatch(nameof(FRONT_Multiplayer.SkirmishAIAddClick))]
        public static IEnumerable<CodeInstruction> SkirmishAIAddClick_Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            //Replace byte value 19 by 24
            foreach (CodeInstruction instruction in instructions)
            {
                // Every ldc.i4.s 19 in the method is replaced. Because 24 still fits in a signed
                // byte, the short-form opcode is kept.
                if (instruction.opcode == OpCodes.Ldc_I4_S && (sbyte)instruction.operand == 19)
                    yield return new CodeInstruction(OpCodes.Ldc_I4_S, (sbyte)24);
                else
                    yield return instruction;
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(nameof(FRONT_Multiplayer.StartSkirmishGame))]
        public static void StartSkirmishGame_Postfix(FRONT_Multiplayer __instance)
        {
            // Coop games are left as they are.
            if (FRONT_Multiplayer.coopGame) return;
            // All returns true for an empty member list, so a lobby with no members also gets the
            // observer.
            if (__instance.currentLobby.members.All(x => !x.SkirmishHumanMember))
            {
                //No human player -> add observer
                int index = 0;
                EngineInterface.RegisterMPPlayer(index, "Observer", 0, true, -1);
                ServiceLocator.Instance.Logger.LogInfo($"Set player as observer at slot {index}");
            }
        }
    }
}
