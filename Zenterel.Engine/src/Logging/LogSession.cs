using Serilog;
using Serilog.Events;
using Zenterel.Engine.Config;

namespace Zenterel.Engine.Logging;

/// <summary>The process-wide Serilog logger: a daily log file in a folder, plus what the caller adds (the console for the command line).</summary>
public static class LogSession
{
    public const string FilePrefix = "zenterel-";

    /// <summary>The path pattern of the log files in <paramref name="directory"/> (Serilog adds the date before ".log").</summary>
    public static string FilePattern(string directory) => Path.Combine(directory, FilePrefix + ".log");

    public static void Start(
        LogEventLevel level,
        LogOptions options,
        string directory,
        Action<LoggerConfiguration>? configure = null)
    {
        ArgumentNullException.ThrowIfNull(options);
        Directory.CreateDirectory(directory);
        var configuration = new LoggerConfiguration()
            .MinimumLevel.Is(level)
            .WriteTo.File(
                FilePattern(directory),
                outputTemplate: options.FileOutputTemplate,
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: options.RetainedFileCountLimit > 0 ? options.RetainedFileCountLimit : null,
                shared: true);
        configure?.Invoke(configuration);
        Log.Logger = configuration.CreateLogger();
    }

    public static void Shutdown() => Log.CloseAndFlush();
}

public static class LogPaths
{
    public static string UiDefaultDirectoryPath => Path.Combine(EngineDataPaths.Root(), "Logs", "App");

    public static string CliDefaultDirectoryPath => Path.Combine(EngineDataPaths.Root(), "Logs", "Cli");
}
