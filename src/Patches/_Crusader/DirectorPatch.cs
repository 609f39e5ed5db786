// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Threading;
using AIFrameworkNET.Services;
using AIFrameworkNET.Utils;
using HarmonyLib;

namespace AIFrameworkNET.Patches._Crusader
{
    /// <summary>
    /// Replaces the game's speed-up and speed-down handlers with stepped changes kept between
    /// MinGameSpeed and MaxGameSpeed, and rewrites SetEngineFrameRate so that speeds above 90 are
    /// accepted.
    /// </summary>
    [HarmonyPatch(typeof(Director))]
    static class DirectorPatch
    {
        private const int MinGameSpeed = 10;
        private const int MaxGameSpeed = 1000;

        /// <summary>
        /// Step sizes by band: below 100 the speed moves by 5, from 100 to 199 by 20, from 200 to
        /// 499 by 50, and from 500 up by 100. There is one more increment than there are
        /// thresholds, so the index past the last threshold still selects an entry.
        /// </summary>
        static readonly int[] _increments = { 5, 20, 50, 100 };
        static readonly int[] _incrementThresholds = { 100, 200, 500 };

        static readonly AccessTools.FieldRef<Director, Timer> _fixedTimer = AccessTools.FieldRefAccess<Director, Timer>("fixedTimer");
        static readonly AccessTools.FieldRef<Director, double> _pendingTimerChange = AccessTools.FieldRefAccess<Director, double>("pendingTimerChange");
        /// <summary>
        /// Seconds per engine frame. Both handlers derive the current speed as the rounded
        /// reciprocal of this value.
        /// </summary>
        static readonly AccessTools.FieldRef<Director, double> _engineFrameTime = AccessTools.FieldRefAccess<Director, double>("engineFrameTime");
        static readonly AccessTools.FieldRef<Director, bool> _simThreadRunning = AccessTools.FieldRefAccess<Director, bool>("simThreadRunning");
        static readonly AccessTools.FieldRef<Director, int> _framesToProcess = AccessTools.FieldRefAccess<Director, int>("FramesToProcess");
        static readonly AccessTools.FieldRef<Director, bool> _inEngine = AccessTools.FieldRefAccess<Director, bool>("InEngine");
        static readonly AccessTools.FieldRef<Director, int> _simTickCount = AccessTools.FieldRefAccess<Director, int>("simTickCount");
        static readonly AccessTools.FieldRef<Director, int> _numTiles = AccessTools.FieldRefAccess<Director, int>("numTiles");
        static readonly AccessTools.FieldRef<Director, bool> _engineRunning = AccessTools.FieldRefAccess<Director, bool>("engineRunning");
        static readonly AccessTools.FieldRef<Director, bool> _paused = AccessTools.FieldRefAccess<Director, bool>("paused");

        /// <summary>
        /// Replaces IncreaseFrameRate. Returning false skips the original method, so the speed is
        /// set only here.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Director.IncreaseFrameRate))]
        public static bool IncreaseFrameRate_Prefix(Director __instance)
        {
            // For example, a frame time of 0.025 gives a speed of 40.
            int game_speed = (int)System.Math.Round(1.0 / _engineFrameTime(__instance));
            if (game_speed < MaxGameSpeed)
            {
                // A speed of 480 rises by 50 to 530, and 990 rises by 100 to 1090, which is
                // clamped to 1000. At 1000 nothing changes, and nothing is shown or saved.
                game_speed += GetIncrementValue(game_speed);
                if (game_speed > MaxGameSpeed) game_speed = MaxGameSpeed;
                __instance.SetEngineFrameRate(game_speed);
                OnScreenText.Instance.addOSTEntry(eOnScreenText.S_A_SPEED_UP, game_speed);
                // Only single-player games write the new speed to the saved settings.
                if (!__instance.MultiplayerGame)
                {
                    ConfigSettings.Settings_GameSpeed = game_speed;
                    ConfigSettings.SaveSettings();
                }
            }
            return false;
        }

        private static int GetIncrementValue(int currentSpeed)
        {
            return _increments[GetIncrementIndex(currentSpeed)];
        }

        /// <summary>
        /// Returns the index of the first threshold the speed is below, or the threshold count when
        /// there is none. For example, 150 gives 1 and a step of 20, while 600 gives 3 and a step
        /// of 100.
        /// </summary>
        private static int GetIncrementIndex(int currentSpeed)
        {
            for (int i = 0; i < _incrementThresholds.Length; i++)
            {
                if (currentSpeed < _incrementThresholds[i])
                {
                    return i;
                }
            }
            return _incrementThresholds.Length;
        }

        [HarmonyPrefix]
        [HarmonyPatch(nameof(Director.DecreaseFrameRate))]
        public static bool DecreaseFrameRate_Prefix(Director __instance)
        {
            int game_speed = (int)System.Math.Round(1.0 / _engineFrameTime(__instance));
            if (game_speed > MinGameSpeed)
            {
                // A speed of 200 falls by 20 to 180, and 530 falls by 100 to 430. A speed of 12
                // falls by 5 to 7 and is then clamped to 10.
                game_speed -= GetDecrementValue(game_speed);
                if (game_speed < MinGameSpeed) game_speed = MinGameSpeed;
                __instance.SetEngineFrameRate(game_speed);
                OnScreenText.Instance.addOSTEntry(eOnScreenText.S_A_SPEED_UP, game_speed);
                if (!__instance.MultiplayerGame)
                {
                    ConfigSettings.Settings_GameSpeed = game_speed;
                    ConfigSettings.SaveSettings();
                }
            }
            return false;
        }

        private static int GetDecrementValue(int currentSpeed)
        {
            return _increments[GetDecrementIndex(currentSpeed)];
        }

        /// <summary>
        /// Scans from the highest threshold down and returns one past the first threshold the speed
        /// is strictly above. A speed exactly on a threshold therefore takes the smaller step of
        /// the band below: 500 gives index 2 and a step of 50.
        /// </summary>
        private static int GetDecrementIndex(int currentSpeed)
        {
            for (int i = _incrementThresholds.Length - 1; i >= 0; i--)
            {
                if (currentSpeed > _incrementThresholds[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        [HarmonyTranspiler]
        [HarmonyPatch(nameof(Director.SetEngineFrameRate))]
        public static IEnumerable<CodeInstruction> SetEngineFrameRate_Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // Every ldc.i4.s with operand 90 in SetEngineFrameRate is swapped. The long-form
            // ldc.i4 is needed because 1000 does not fit in a signed byte.
            foreach (CodeInstruction instruction in instructions)
            {
                //To bypass base game limitation to 90
                if (instruction.opcode == OpCodes.Ldc_I4_S && (sbyte)instruction.operand == 90)
                    yield return new CodeInstruction(OpCodes.Ldc_I4, MaxGameSpeed);
                else
                    yield return instruction;
            }
            // Runs once Harmony has enumerated all the instructions, after the last one is
            // yielded.
            ServiceLocator.Instance.Logger.LogInfo("Applied patch to engine frame rate.");
        }
    }
}
