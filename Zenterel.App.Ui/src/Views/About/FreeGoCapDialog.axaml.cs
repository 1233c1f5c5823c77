/*
 * Modal window showing the cap-exceeded message, which reports the pressed button through Choice
 * and as the result passed to Close.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Zenterel.App.Ui.ViewModels.About;

namespace Zenterel.App.Ui.Views.About;

/// <summary>Branded Pro upsell when a Free install hits the license cap.</summary>
public partial class FreeGoCapDialog : Window
{
    /// <summary>
    /// Keeps its default value unless a button handler runs, for example when the window is closed
    /// another way.
    /// </summary>
    public FreeGoCapChoice Choice { get; private set; }

    public FreeGoCapDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
        Title = "Free license limit";
        StyledTextInlines.Apply(this, MessageText, LicenseTierText.FormatCapExceeded(null));
    }

    private void _OnUnlockProClick(object? sender, RoutedEventArgs e)
    {
        // Set before Close so callers reading the property afterwards see it.
        Choice = FreeGoCapChoice.UnlockPro;
        Close(Choice);
    }

    private void _OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Choice = FreeGoCapChoice.Dismiss;
        Close(Choice);
    }
}
