using System.Diagnostics;

namespace Zenterel.App.Ui.Services.Help;

/// <summary>
/// Opens a page of the local help (the <c>Help</c> folder next to the program, or <paramref name="helpDirectory"/>)
/// with the system's default viewer, or with <paramref name="open"/> when given.
/// </summary>
internal sealed class HelpHost(string? helpDirectory = null, Action<string>? open = null)
{
    public string HelpDirectory { get; } = helpDirectory ?? Path.Combine(AppContext.BaseDirectory, "Help");

    /// <summary>False (nothing opened) when the page does not exist; <paramref name="path"/> is where it was looked for.</summary>
    public bool TryOpen(string helpFileName, out string path)
    {
        path = Path.Combine(HelpDirectory, helpFileName);
        if (!File.Exists(path))
        {
            return false;
        }

        (open ?? _OpenWithShell)(path);
        return true;
    }

    private static void _OpenWithShell(string path) => Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
}
