using Avalonia.Controls;
using Avalonia.Interactivity;
using Zenterel.App.Ui.ViewModels.About;

namespace Zenterel.App.Ui.Views.About;

/// <summary>
/// Free-tier GO cap message card: <b>Unlock Pro…</b> or close.
/// </summary>
public partial class FreeGoCapDialog : Window
{
    public FreeGoCapDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
        Title = "Free license limit";
        StyledTextInlines.Apply(this, MessageText, LicenseTierText.FormatCapExceeded(null));
    }

    /// <summary>User selection when the window closes.</summary>
    public FreeGoCapChoice Choice { get; private set; }

    private void OnUnlockProClick(object? sender, RoutedEventArgs e)
    {
        Choice = FreeGoCapChoice.UnlockPro;
        Close(Choice);
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Choice = FreeGoCapChoice.Dismiss;
        Close(Choice);
    }
}
