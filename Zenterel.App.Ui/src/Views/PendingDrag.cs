using Avalonia;
using Avalonia.Input;

namespace Zenterel.App.Ui.Views;

/// <summary>
/// A left-button press that becomes a drag once the pointer, button still held, has moved <paramref name="threshold"/>
/// pixels (horizontal plus vertical) from it, measured in <paramref name="relativeTo"/>.
/// </summary>
internal sealed class PendingDrag(Visual relativeTo, double threshold)
{
    /// <summary>The press that may start a drag; null when none.</summary>
    public PointerPressedEventArgs? Press { get; set; }

    /// <summary>The press, forgotten, once <paramref name="move"/> has gone past the threshold; else null.</summary>
    public PointerPressedEventArgs? TakeIfMoved(PointerEventArgs move)
    {
        if (Press is not { } press || !move.GetCurrentPoint(relativeTo).Properties.IsLeftButtonPressed)
        {
            return null;
        }

        Point start = press.GetPosition(relativeTo), now = move.GetPosition(relativeTo);
        if (Math.Abs(now.X - start.X) + Math.Abs(now.Y - start.Y) < threshold)
        {
            return null;
        }

        Press = null;
        return press;
    }
}
