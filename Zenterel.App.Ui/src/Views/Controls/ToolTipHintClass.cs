using Avalonia;
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.Controls;

/// <summary>
/// Keeps the <c>has-tip</c> class on a control in sync with Avalonia's attached
/// <see cref="ToolTip.TipProperty"/> and <see cref="ToolTip.ServiceEnabledProperty"/>.
/// </summary>
/// <remarks>
/// This class registers a single global class handler on <see cref="ToolTip"/>'s TipProperty and
/// ServiceEnabledProperty that mirrors the (Tip != null &amp;&amp; ServiceEnabled) predicate onto a
/// <c>has-tip</c> class on the same control. Styles can then select any control that has a tip
/// by class — no per-control wiring required.
///
/// Call <see cref="Register"/> once during application startup, before the first window opens.
/// </remarks>
public static class ToolTipHintClass
{
    public const string Name = "has-tip";

    private static bool _registered;

    public static void Register()
    {
        if (_registered) return;
        _registered = true;

        ToolTip.TipProperty.Changed.AddClassHandler<Control>(_OnTipOrServiceChanged);
        ToolTip.ServiceEnabledProperty.Changed.AddClassHandler<Control>(_OnTipOrServiceChanged);
    }

    private static void _OnTipOrServiceChanged(Control control, AvaloniaPropertyChangedEventArgs _)
    {
        object? tip = ToolTip.GetTip(control);
        bool enabled = ToolTip.GetServiceEnabled(control);
        control.Classes.Set(Name, tip is not null && enabled);
    }
}
