/*
 * Backs the Unlock Pro dialog with bindable properties for either the unlicensed choices or the
 * licensed summary. Each state change goes through LicenseService: the constructor, a successful
 * file unlock and a confirmed clear all end in _RefreshLicensedState, which recomputes the bound
 * properties from the service's Entitlement. Confirmation, clipboard, shell opening and file
 * picking are injected, and the defaults make confirm answer false and picking return null, so
 * those commands do nothing without real UI. Errors are held as a message plus an optional reject
 * reason, and that reason drives the machine-mismatch state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.Services.Shell;
using Zenterel.Engine.License;
using Zenterel.Utils;
using Serilog;

namespace Zenterel.App.Ui.ViewModels.About;

/// <summary>
/// View model for Help ▸ Unlock Pro. Serves both states: Free (license choices shown)
/// and Pro (licensed summary shown).
/// </summary>
public sealed partial class UnlockProDialogViewModel : ViewModelBase
{
    public const string IncompleteLicenseFileMessage =
        "This file is not a complete ZENTEREL 8 license. It needs Name, Seats, License Code, and a valid Expires line.";

    public const string UnreadableLicenseFileMessage = "Could not read this license file.";

    public const string MachineMismatchMessage = "This license file is for another PC.";

    public const string MachineMismatchLinkText = "Get a license file for this computer";

    public const string NotAcceptedMessage =
        "This license file could not be accepted. Open a valid ZENTEREL 8 license file for this computer.";

    public const string ExpiredLicenseFileMessage = "This license file has expired.";

    public const string CopyTip = "Copy";

    public const string CopiedTip = "Copied!";

    /// <summary>
    /// How long CopyMachineCodeTip reads CopiedTip after a copy before it reverts to CopyTip.
    /// </summary>
    private static readonly TimeSpan CopiedFeedbackDuration = TimeSpan.FromMilliseconds(1500);

    private readonly LicenseService _licenseService;
    private readonly IFileShellOpener _shellOpener;
    private readonly ITextClipboard _clipboard;
    private readonly Func<string, string, Task<bool>> _confirmClearAsync;
    private readonly Func<Task<string?>> _pickLicenseFileAsync;
    private LicenseFileRejectReason? _rejectReason;
    /// <summary>
    /// Source for the pending "Copied!" reset; it is replaced on each copy and set back to null
    /// only by the reset task that still owns it.
    /// </summary>
    private CancellationTokenSource? _copiedResetCts;

    public string MachineCode { get; }

    public StyledTextDisplay FreeVsProSummary { get; } = LicenseTierText.FormatFreeVsProSummary();

    [ObservableProperty]
    private string _dialogTitle = "Unlock Pro";

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsChoicesVisible))]
    private bool _isPro;

    [ObservableProperty]
    private bool _isClearVisible;

    [ObservableProperty]
    private string _licensedSummary = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasLicensedIssueDate))]
    private string _licensedIssueDate = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasLicensedExpiresDate))]
    private string _licensedExpiresDate = string.Empty;

    public bool HasLicensedIssueDate => !string.IsNullOrEmpty(LicensedIssueDate);

    public bool HasLicensedExpiresDate => !string.IsNullOrEmpty(LicensedExpiresDate);

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMachineMismatchError))]
    private string _errorMessage = string.Empty;

    /// <summary>True while no valid license is accepted — shows the license choices.</summary>
    public bool IsChoicesVisible => !IsPro;

    /// <summary>
    /// Computed from a plain field rather than an observable property, so bindings see it change
    /// only when ErrorMessage raises its notification.
    /// </summary>
    public bool IsMachineMismatchError => _rejectReason == LicenseFileRejectReason.MachineMismatch;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CopyMachineCodeTip))]
    private bool _machineCodeCopied;

    public string CopyMachineCodeTip => MachineCodeCopied ? CopiedTip : CopyTip;

    /// <summary>Raised after a valid license file is accepted and unlock state is refreshed.</summary>
    public event EventHandler? LicenseAccepted;

    /// <summary>Raised after the stored license is cleared and unlock state is refreshed.</summary>
    public event EventHandler? LicenseCleared;

    /// <param name="confirmClearAsync">
    /// Destructive confirm dialog (title, message) → true when the user confirms.
    /// </param>
    /// <param name="pickLicenseFileAsync">Native open-file picker; null when cancelled.</param>
    public UnlockProDialogViewModel(
        LicenseService licenseService,
        IFileShellOpener? shellOpener = null,
        ITextClipboard? clipboard = null,
        Func<string, string, Task<bool>>? confirmClearAsync = null,
        Func<Task<string?>>? pickLicenseFileAsync = null
    )
    {
        ArgumentNullException.ThrowIfNull(licenseService);
        _licenseService = licenseService;
        _shellOpener = shellOpener ?? FileShellOpener.CreateDefault();
        _clipboard = clipboard ?? new DesktopTextClipboard();
        // With no injected dialog, confirmation always answers false, so ClearLicenseAsync never
        // clears.
        _confirmClearAsync = confirmClearAsync ?? ((_, _) => Task.FromResult(false));
        // The default picker reports cancellation, which makes OpenLicenseFileAsync return at
        // once.
        _pickLicenseFileAsync = pickLicenseFileAsync ?? (() => Task.FromResult<string?>(null));
        // Captured once at construction; the property has no setter and is never reassigned.
        MachineCode = _licenseService.MachineCode;
        // Sets up the bound state so the dialog opens showing the current tier.
        _RefreshLicensedState();
    }

    [RelayCommand]
    public async Task CopyMachineCodeAsync()
    {
        await _clipboard.SetTextAsync(MachineCode).ConfigureAwait(true);
        // Feedback starts only after the clipboard write completes; if SetTextAsync throws, the
        // tip stays "Copy".
        _BeginCopiedFeedback();
    }

    [RelayCommand]
    public void BuyNow()
    {
        _shellOpener.OpenWithDefaultApp("https://www.seldavio.example/zenterel/unlockpro");
    }

    [RelayCommand]
    public void OpenActivate()
    {
        _shellOpener.OpenWithDefaultApp(ProductUrls.BuildActivateUrl(MachineCode));
    }

    /// <summary>Opens a .zenterel license file from disk, validates, and unlocks on success.</summary>
    [RelayCommand]
    public async Task OpenLicenseFileAsync()
    {
        var path = await _pickLicenseFileAsync().ConfigureAwait(true);
        // A cancelled or blank pick keeps any earlier error message, because the error is cleared
        // only once a path is chosen.
        if (string.IsNullOrWhiteSpace(path))
        {
            return;
        }

        _ClearError();
        string text;
        try
        {
            // Only I/O and permission failures map to the unreadable message; any other exception
            // propagates out of the command.
            text = System.IO.File.ReadAllText(path);
        }
        catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException)
        {
            Log.Warning(ex, "Unlock Pro: license file unreadable for {Path}.", path);
            _SetError(UnreadableLicenseFileMessage);
            return;
        }

        try
        {
            // A rejection surfaces as LicenseFileRejectException, whose Reason selects the
            // message. On that path state is not refreshed and no event fires, so the previous
            // tier stays on screen.
            _licenseService.Unlock(text);
        }
        catch (LicenseFileRejectException ex)
        {
            Log.Warning(
                ex,
                "Unlock Pro: license file rejected ({Reason}) for {Path}.",
                ex.Reason,
                path
            );
            _SetError(_MessageFor(ex.Reason), ex.Reason);
            return;
        }

        // The refresh runs before LicenseAccepted, so handlers see the updated IsPro and summary.
        _RefreshLicensedState();
        LicenseAccepted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Confirms, then clears the stored license and refreshes unlock state.</summary>
    [RelayCommand]
    public async Task ClearLicenseAsync()
    {
        // The error is cleared before the confirm prompt, so even a declined clear removes an
        // earlier message.
        _ClearError();
        var confirmed = await _confirmClearAsync(
                "Clear Pro License",
                LicenseTierText.FormatClearConfirmMessage()
            )
            .ConfigureAwait(true);
        if (!confirmed)
        {
            return;
        }

        // Clear, then refresh, then raise LicenseCleared, so subscribers see the refreshed
        // unlicensed state.
        _licenseService.Clear();
        _RefreshLicensedState();
        LicenseCleared?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Maps the known reasons to their texts; any other reason value falls back to the generic
    /// not-accepted message.
    /// </summary>
    private static string _MessageFor(LicenseFileRejectReason reason) =>
        reason switch
        {
            LicenseFileRejectReason.Incomplete => IncompleteLicenseFileMessage,
            LicenseFileRejectReason.MachineMismatch => MachineMismatchMessage,
            LicenseFileRejectReason.Expired => ExpiredLicenseFileMessage,
            _ => NotAcceptedMessage,
        };

    /// <summary>Sets the validation error message and its <see cref="LicenseFileRejectReason"/>.</summary>
    private void _SetError(string message, LicenseFileRejectReason? reason = null)
    {
        // The reason is stored before ErrorMessage is set, because ErrorMessage's change
        // notification also re-reads IsMachineMismatchError, which must already see the new
        // reason.
        _rejectReason = reason;
        ErrorMessage = message;
    }

    private void _ClearError()
    {
        _rejectReason = null;
        ErrorMessage = string.Empty;
    }

    /// <summary>Syncs summary properties from the active license entitlement.</summary>
    private void _RefreshLicensedState()
    {
        var entitlement = _licenseService.Entitlement;
        IsPro = entitlement.IsPro;
        // Clear stays available and the status notice is shown for an expired license as well as
        // an active one, so a stale file can be removed even though IsPro is false; with neither,
        // the summary is blank.
        IsClearVisible = entitlement.IsPro || entitlement.IsExpired;
        LicensedSummary =
            entitlement.IsPro || entitlement.IsExpired
                ? LicenseTierText.GetLicenseStatusNotice(entitlement)
                : string.Empty;
        // The issue date is shown only for an active Pro license that has an IssueDate; otherwise
        // it is empty, which hides it through HasLicensedIssueDate.
        LicensedIssueDate =
            entitlement.IsPro && entitlement.IssueDate is { } issue
                ? LicenseTierText.FormatIssueDate(issue)
                : string.Empty;
        // The expiry text comes entirely from the formatter; an empty result hides the row through
        // HasLicensedExpiresDate.
        LicensedExpiresDate = LicenseTierText.FormatExpiresNotice(entitlement);
        DialogTitle = LicenseTierText.FormatLicenseDialogTitle(entitlement.IsPro);
    }

    /// <summary>
    /// Starts (or extends) ~1.5 s of “Copied!” feedback, cancelling any pending reset.
    /// </summary>
    private void _BeginCopiedFeedback()
    {
        // Cancelling the previous source makes its pending delay throw, so it skips resetting the
        // flag; a second copy within 1.5 s therefore extends the window instead of being cut
        // short.
        _copiedResetCts?.Cancel();
        _copiedResetCts?.Dispose();

        var cts = new CancellationTokenSource();
        _copiedResetCts = cts;
        MachineCodeCopied = true;
        // Not awaited; the task's own catch absorbs cancellation, and its finally handles cleanup.
        _ = _ClearCopiedAfterDelayAsync(cts);
    }

    private async Task _ClearCopiedAfterDelayAsync(CancellationTokenSource cts)
    {
        try
        {
            // Resumes on the captured context, so the property change is raised there.
            await Task.Delay(CopiedFeedbackDuration, cts.Token).ConfigureAwait(true);
            MachineCodeCopied = false;
        }
        catch (OperationCanceledException)
        {
            // Replaced by another copy — a newer feedback window owns MachineCodeCopied.
        }
        finally
        {
            // Only the task whose source is still current clears the field and disposes it; a
            // superseded source was already disposed in _BeginCopiedFeedback, so it is not
            // disposed twice.
            if (ReferenceEquals(_copiedResetCts, cts))
            {
                _copiedResetCts = null;
                cts.Dispose();
            }
        }
    }
}
