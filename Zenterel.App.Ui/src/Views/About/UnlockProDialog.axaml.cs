/*
 * Modal window that shows a free-versus-pro summary and records, as flags read after closing,
 * whether its view model reported a license being accepted or cleared.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Zenterel.App.Ui.ViewModels.About;

namespace Zenterel.App.Ui.Views.About;

public partial class UnlockProDialog : Window
{
    public UnlockProDialog()
    {
        InitializeComponent();
        ModalDialogKeyboard.Attach(this);
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the components exist before the summary text is
    /// applied to FreeVsProSummaryText.
    /// </summary>
    public UnlockProDialog(UnlockProDialogViewModel viewModel)
        : this()
    {
        DataContext = viewModel;
        StyledTextInlines.Apply(this, FreeVsProSummaryText, viewModel.FreeVsProSummary);

        viewModel.LicenseAccepted += _OnLicenseAccepted;
        viewModel.LicenseCleared += _OnLicenseCleared;
        // Unsubscribing on close stops the view model from keeping this window referenced.
        Closed += (_, _) =>
        {
            viewModel.LicenseAccepted -= _OnLicenseAccepted;
            viewModel.LicenseCleared -= _OnLicenseCleared;
        };
    }

    public bool LicenseWasAccepted { get; private set; }

    public bool LicenseWasCleared { get; private set; }

    private void _OnLicenseAccepted(object? sender, EventArgs e) => LicenseWasAccepted = true;

    private void _OnLicenseCleared(object? sender, EventArgs e) => LicenseWasCleared = true;

    /// <summary>
    /// Cancel closes the window with a dialog result of false.
    /// </summary>
    private void _OnCancelClick(object? sender, RoutedEventArgs e) => Close(false);
}
