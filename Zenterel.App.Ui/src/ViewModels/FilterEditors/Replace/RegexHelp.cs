using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.Services.Help;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Replace;

/// <summary>
/// Shared opener for the regex help page. The page is resolved and opened through the help host.
/// </summary>
internal static class RegexHelp
{
    /// <summary>File name of the regex help page.</summary>
    public const string HelpFileName = "regex.html";

    /// <summary>Link caption for the regex help.</summary>
    public const string DocsLinkText = "Regular expressions";

    /// <summary>Command bound to each help link.</summary>
    public static ICommand OpenHelpCommand { get; } = new RelayCommand(OpenHelp);

    /// <summary>
    /// OpenHelp reads this on every call, so a host assigned later applies to all following opens.
    /// </summary>
    internal static HelpHost HelpHost { get; set; } = new(null, null);

    /// <summary>Raised when no built help can be resolved: the file name is passed back.</summary>
    public static event EventHandler<string>? HelpMissing;

    /// <summary>
    /// Opens the regex help page; raises <see cref="HelpMissing"/> when the help host cannot open it.
    /// </summary>
    public static void OpenHelp()
    {
        // Only success matters here; the out value is discarded.
        if (HelpHost.TryOpen(HelpFileName, out _))
        {
            return;
        }

        // Sender is null because the class is static. With no subscribers a failed open passes
        // silently.
        HelpMissing?.Invoke(null, HelpFileName);
    }
}
