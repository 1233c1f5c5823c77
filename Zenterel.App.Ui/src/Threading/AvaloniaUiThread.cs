using System;
using Avalonia;
using Avalonia.Threading;

namespace Zenterel.App.Ui.Threading;

/// <summary>
/// Runs an action on the Avalonia UI thread. Background work (manifest fetch,
/// filters finalize) must not touch Avalonia objects directly — route UI updates
/// through a single shared path.
/// </summary>
internal static class AvaloniaUiThread
{
    /// <summary>
    /// Invokes <paramref name="action"/> on the UI thread: synchronously when
    /// already on it, otherwise by posting it to the UI dispatcher.
    /// When Avalonia is not running (unit tests), invokes synchronously.
    /// </summary>
    public static void Post(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);

        if (Application.Current == null)
        {
            action();
            return;
        }

        // On the UI thread the action runs inline and finishes before Post returns. Otherwise it
        // is queued and runs later.
        if (Dispatcher.UIThread.CheckAccess())
        {
            action();
            return;
        }

        Dispatcher.UIThread.Post(action);
    }
}
