/*
 * Shared registry holding the logger and one instance each of the command line, version and GUI
 * services, all built from that logger in the constructor. The static Instance is null until
 * Plugin.Awake assigns it.
 */
using AIFrameworkNET.Services;
using AIFrameworkNET.Services.GUI;
using BepInEx.Logging;

namespace AIFrameworkNET
{
  internal sealed class ServiceLocator
  {
    public ServiceLocator(ManualLogSource logger)
    {
      Logger = logger;
      CommandLine = new CommandLineService();
      Version = new VersionService(logger);
      Gui = new GuiService(logger);
    }

    public static ServiceLocator Instance { get; set; }
    
    public ManualLogSource Logger { get; }
    
    public CommandLineService CommandLine { get; }
    
    public VersionService Version { get; }
    
    public GuiService Gui { get; }
  }
}
