using Zenterel.App.Ui.Services.Shell;

namespace Zenterel.App.Ui.Services.Help;

/// <summary>
/// Opens a page of the local help (the <c>Help</c> folder next to the program, or <paramref name="helpDirectory"/>)
/// through the shell opener, or with <paramref name="open"/> when given. A page name may end in <c>#anchor</c>.
/// </summary>
internal sealed class HelpHost(string? helpDirectory = null, Action<string>? open = null)
{
    public string HelpDirectory { get; } = helpDirectory ?? Path.Combine(AppContext.BaseDirectory, "Help");

    /// <summary>
    /// False (nothing opened) when the page does not exist or cannot be opened; <paramref name="path"/> is where it was
    /// looked for.
    /// </summary>
    public bool TryOpen(string helpFileName, out string path)
    {
        int hash = helpFileName.IndexOf('#', StringComparison.Ordinal);
        path = Path.Combine(HelpDirectory, hash < 0 ? helpFileName : helpFileName[..hash]);
        if (!File.Exists(path))
        {
            return false;
        }

        try
        {
            (open ?? FileShellOpener.CreateDefault(reportFailures: true).OpenWithDefaultApp)(hash < 0 ? path : new Uri(path).AbsoluteUri + helpFileName[hash..]);
            return true;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }
}
