/*
 * Holds the expected game version, read from the JSON address table.
 */
namespace AIFrameworkNET.Services.Data;

internal sealed class AddressTable
{
    public string Version { get; set; } = null!;
}
