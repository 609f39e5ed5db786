/*
 * Two read-only flags that callers query: export mode and fast launch.
 */
namespace AIFrameworkNET.Services.CommandLine;

internal interface ICommandLineService
{
    bool IsExport { get; }
    bool IsFastLaunch { get; }
}
