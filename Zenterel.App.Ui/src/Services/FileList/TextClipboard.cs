using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input.Platform;

namespace Zenterel.App.Ui.Services.FileList;

/// <summary>Text to the system clipboard (a seam so view models can be tested).</summary>
public interface ITextClipboard
{
    Task SetTextAsync(string text);
}

/// <summary>The clipboard of the desktop app's main window; without one (no desktop lifetime) it throws.</summary>
public sealed class DesktopTextClipboard : ITextClipboard
{
    public Task SetTextAsync(string text)
    {
        IClipboard clipboard = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow?.Clipboard
            ?? throw new InvalidOperationException("No clipboard is available.");
        return clipboard.SetTextAsync(text);
    }
}
