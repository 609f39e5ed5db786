/*
 * Reads the process arguments once at construction and exposes three flags. Each flag is true only
 * when its exact token, such as "+export", appears among the arguments; the match is
 * case-sensitive and position does not matter.
 */
using System;
using System.Linq;

using AIFrameworkNET.Services.CommandLine;

namespace AIFrameworkNET.Services;

internal sealed class CommandLineService : ICommandLineService
{
    private const string COMMAND_CLEAN = "+clean";
    private const string COMMAND_EXPORT = "+export";
    private const string COMMAND_FAST = "+fast";

    public CommandLineService()
    {
        var arguments = Environment.GetCommandLineArgs();
        IsClean = arguments.Any(x => x == COMMAND_CLEAN);
        IsExport = arguments.Any(x => x == COMMAND_EXPORT);
        IsFastLaunch = arguments.Any(x => x == COMMAND_FAST);
    }

    public bool IsClean { get; }
    public bool IsExport { get; }
    public bool IsFastLaunch { get; }
}
