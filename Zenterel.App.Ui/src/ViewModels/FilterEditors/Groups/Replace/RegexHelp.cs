using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.Services.Help;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Replace;

/// <summary>
/// Convenience wrapper for the shared regex help page. Every Replace group's "Parameters"
/// panel links to the same help, so it is defined once here and referenced by
/// each group's view.
///
/// Opening the page is delegated to <see cref="HelpHost"/>.
/// </summary>
internal static class RegexHelp
{
    public const string HelpFileName = "regex.html";
    public const string DocsLinkText = "Regular expressions";

    public static void OpenHelp()
    {
        if (HelpHost.TryOpen(HelpFileName, out _))
            return;

        // Static event, so the sender is always null; raised only when TryOpen fails, carrying the
        // file name.
        HelpMissing?.Invoke(null, HelpFileName);
    }

    public static event EventHandler<string>? HelpMissing;

    /// <summary>
    /// One instance shared by every view; HelpHost is read at each execution, so replacing it takes
    /// effect.
    /// </summary>
    public static ICommand OpenHelpCommand { get; } = new RelayCommand(OpenHelp);

    internal static HelpHost HelpHost { get; set; } = new HelpHost(null, null);
}
