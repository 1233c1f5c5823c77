using Zenterel.Models.Rename;

namespace Zenterel.Engine.Errors;

/// <summary>The errors GO and undo catch per item (everything else is a bug and propagates) and their texts.</summary>
public static class RenameErrors
{
    public const string NotAttempted = "Not renamed: GO stopped at an earlier error.";
    public const string Declined = "Skipped at the confirmation prompt.";

    public static bool IsFileSystemError(Exception ex) =>
        ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException or FormatException;

    public static RenameItemError ForCommit(Exception cause, string path) =>
        new(PreviewErrorMessage.ForDisplay("Rename failed", cause, path), cause);
}
