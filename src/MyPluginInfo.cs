/*
 * Declares the plugin's identifier, display name and version string as compile-time constants that
 * other code can read without creating an instance.
 */
using HarmonyLib;
using BepInEx;
using AIFrameworkNET.Patches;
using AIFrameworkNET.Patches._Crusader;
using AIFrameworkNET.Services;
using AIFrameworkNET.Services.CommandLine;
using AIFrameworkNET.Utils;
using UnityEngine;
using CrusaderDE;

namespace AIFrameworkNET
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "AIFrameworkNET";
        public const string PLUGIN_NAME = "AIFramework";
        public const string PLUGIN_VERSION = "1.13.0";
    }
}
