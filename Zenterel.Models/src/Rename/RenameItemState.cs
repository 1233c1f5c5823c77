using System.Globalization;

namespace Zenterel.Models.Rename;

/// <summary>Row state of a <see cref="RenameItem"/> from load through preview to commit.</summary>
public enum RenameStatus
{
    Init,
    Ready,
    Applying,
    Success,
    NoChange,
    Error,
    NoChangeError,
    PreviewError,
    CommitError,
}

/// <summary>A preview or commit failure: the text shown in the grid and the exception behind it.</summary>
public sealed record RenameItemError(string DisplayMessage, Exception Cause);

/// <summary>One property of a row that a preview step or commit changed (kept for undo and the rename log).</summary>
public sealed record RenamePropertyChange(string PropertyName, string? OldValue, string? NewValue);

public static class PreviewErrorMessage
{
    /// <summary>"message: cause (path)", without repeating the cause when it says the same.</summary>
    public static string ForDisplay(string message, Exception cause, string path)
    {
        string text = string.IsNullOrWhiteSpace(message) ? cause.Message : message;
        if (!string.IsNullOrWhiteSpace(cause.Message) && !text.Contains(cause.Message, StringComparison.Ordinal))
        {
            text += ": " + cause.Message;
        }

        return string.IsNullOrEmpty(path) ? text : $"{text} ({path})";
    }
}

public static class RenamePropertyNames
{
    /// <summary>The logged text of a date that is not set.</summary>
    public const string Absent = "absent";

    /// <summary>Logged date format.</summary>
    public const string LoggedDateFormat = "yyyy-MM-dd HH:mm:ss";

    /// <summary>Parses a logged date; <see cref="Absent"/>, empty or blank gives null.</summary>
    public static DateTime? ParseLoggedOptionalDate(string raw)
    {
        if (string.IsNullOrWhiteSpace(raw) || string.Equals(raw.Trim(), Absent, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return DateTime.TryParseExact(raw.Trim(), LoggedDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime exact)
            ? exact
            : DateTime.Parse(raw, CultureInfo.InvariantCulture);
    }
}
