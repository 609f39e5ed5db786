/*
 * Decides once, at construction, whether the running game matches the version in the address table
 * JSON, and exposes the answer as IsVersionCompatible.
 */
using System;
using System.IO;
using System.Text.Json;

using AIFrameworkNET.Services.Data;

using BepInEx.Logging;

using HarmonyLib;

namespace AIFrameworkNET.Services;

internal sealed class VersionService
{
    private const string ADDRESS_TABLE = "Stronghold Crusader Definitive Edition_Data/StreamingAssets/AddressTable.json";

    private readonly ManualLogSource _logger;

    public VersionService(ManualLogSource logger)
    {
        _logger = logger;
        IsVersionCompatible = CheckVersionCompatibility();
    }

    public bool IsVersionCompatible { get; }

    private bool CheckVersionCompatibility()
    {
        // A missing or malformed file throws here, from the constructor. Only a null table or a
        // null Version is logged and returns false.
        using var stream = File.OpenRead(ADDRESS_TABLE);
        var addressTable = JsonSerializer.Deserialize<AddressTable>(stream);
        if (addressTable?.Version == null)
        {
            _logger.LogError("Unable to retrieve expected game version.");
            return false;
        }

        var version = AccessTools.StaticFieldRefAccess<string>(
            AccessTools.Field(typeof(CrusaderDE.MainViewModel), "_VersionString"));
        if (version == null)
        {
            _logger.LogError("Unable to retrieve game version.");
            return false;
        }

        // Example: a table Version of "1.2" requires the game's version string to end with "V1.2".
        return version().EndsWith($"V{addressTable.Version}");
    }
}
