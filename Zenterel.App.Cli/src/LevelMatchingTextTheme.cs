/*
 * A Serilog console theme that wraps the built-in ANSI Code theme. Callers record the level being
 * written through SetCurrentLevel, and Set then draws plain text in that level's style. Error and
 * fatal styles get their own foreground escape instead of Code's, while resets and buffering are
 * handed to Code.
 */
using Zenterel.Utils;
using Serilog;
using Serilog.Context;
using Serilog.Events;
using Serilog.Sinks.SystemConsole.Themes;

namespace Zenterel.App.Cli;

/// <summary>
/// Console theme that renders plain text in the style of the current log event level and uses a dedicated foreground colour for errors.
/// </summary>
internal sealed class LevelMatchingTextTheme : ConsoleTheme
{
    private const string AnsiStyleReset = "\u001b[0m";

    internal const string ErrorForegroundAnsi = "\u001b[38;5;0197m";

    /// <summary>
    /// The value is kept per async flow. Before any SetCurrentLevel call it holds the default
    /// value, Verbose, so text is drawn in the verbose style.
    /// </summary>
    private static readonly AsyncLocal<LogEventLevel> CurrentLevel = new();
    private static readonly AnsiConsoleTheme Code = AnsiConsoleTheme.Code;

    internal static LevelMatchingTextTheme Instance { get; } = new();

    internal static void SetCurrentLevel(LogEventLevel level)
    {
        CurrentLevel.Value = level;
    }

    public override bool CanBuffer => ((ConsoleTheme)Code).CanBuffer;

    protected override int ResetCharCount => AnsiStyleReset.Length;

    /// <summary>
    /// Returns how many characters were written; for error and fatal this is the length of the
    /// escape sequence.
    /// </summary>
    public override int Set(TextWriter output, ConsoleThemeStyle style)
    {
        if (style == ConsoleThemeStyle.Text)
            style = _ToLevelStyle(CurrentLevel.Value);

        if (style == ConsoleThemeStyle.LevelError || style == ConsoleThemeStyle.LevelFatal)
        {
            output.Write(ErrorForegroundAnsi);
            return ErrorForegroundAnsi.Length;
        }

        return ((ConsoleTheme)Code).Set(output, style);
    }

    public override void Reset(TextWriter output)
    {
        ((ConsoleTheme)Code).Reset(output);
    }

    /// <summary>
    /// A level outside the six named ones maps to Invalid, which is then passed on to Code.
    /// </summary>
    private static ConsoleThemeStyle _ToLevelStyle(LogEventLevel level) => level switch
    {
        LogEventLevel.Verbose => ConsoleThemeStyle.LevelVerbose,
        LogEventLevel.Debug => ConsoleThemeStyle.LevelDebug,
        LogEventLevel.Information => ConsoleThemeStyle.LevelInformation,
        LogEventLevel.Warning => ConsoleThemeStyle.LevelWarning,
        LogEventLevel.Error => ConsoleThemeStyle.LevelError,
        LogEventLevel.Fatal => ConsoleThemeStyle.LevelFatal,
        _ => ConsoleThemeStyle.Invalid
    };
}
