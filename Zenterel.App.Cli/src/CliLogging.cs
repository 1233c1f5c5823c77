/*
 * Starts a CLI logging session through LogSession, handing it a callback that adds a console sink.
 * The console output template depends on whether log levels are shown and on verbosity, and events
 * at Error and above go to standard error. An enricher sets LevelMatchingTextTheme's current level
 * from each event as it is logged.
 */
using Zenterel.Engine.Config;
using Zenterel.Engine.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.SystemConsole.Themes;

namespace Zenterel.App.Cli;

internal static class CliLogging
{
    private const string MessageOnlyConsoleOutputTemplate = "{Message:lj}{NewLine}";
    private const string MessageOnlyConsoleOutputTemplateWithException = "{Message:lj}{NewLine}{Exception}";
    private const string ExceptionPlaceholder = "{Exception}";

    internal static void Start(LogEventLevel logLevel,
        bool showLogLevels)
    {
        LogSession.Start(
            logLevel,
            ConfigStore.Log,
            LogPaths.CliDefaultDirectoryPath,
            configuration => _AddConsoleSink(configuration, logLevel, showLogLevels)
        );
    }

    private static void _AddConsoleSink(LoggerConfiguration configuration,
        LogEventLevel logLevel,
        bool showLogLevels)
    {
        // LogEventLevel is ordered Verbose < Debug < Information, so only Verbose and Debug print
        // exception details.
        var includeException = logLevel <= LogEventLevel.Debug;

        string outputTemplate = _ResolveConsoleOutputTemplate(showLogLevels, includeException);

        configuration.Enrich.With(new CliConsoleLevelThemeEnricher())
            .WriteTo.Console(
                outputTemplate: outputTemplate,
                standardErrorFromLevel: LogEventLevel.Error,
                theme: LevelMatchingTextTheme.Instance);
    }

    private static string _ResolveConsoleOutputTemplate(bool showLogLevels,
        bool includeException)
    {
        if (!showLogLevels)
        {
            return includeException
                ? MessageOnlyConsoleOutputTemplateWithException
                : MessageOnlyConsoleOutputTemplate;
        }

        var configuredTemplate = ConfigStore.Log.ConsoleOutputTemplate;
        // The exception placeholder is stripped only when exceptions are excluded and the
        // configured template contains it. For example, at Information level
        // "{Message}{Exception}" becomes "{Message}".
        return !includeException && configuredTemplate.Contains(ExceptionPlaceholder, StringComparison.Ordinal)
            ? configuredTemplate.Replace(ExceptionPlaceholder, string.Empty, StringComparison.Ordinal)
            : configuredTemplate;
    }

}

internal sealed class CliConsoleLevelThemeEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent,
        ILogEventPropertyFactory propertyFactory)
    {
        // The event itself is left unchanged; the level is stored on the theme rather than added
        // as a property.
        LevelMatchingTextTheme.SetCurrentLevel(logEvent.Level);
    }
}
