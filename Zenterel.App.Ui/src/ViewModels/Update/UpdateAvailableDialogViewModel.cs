using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.Services.Shell;
using Zenterel.App.Ui.Services.Update;
using Zenterel.App.Ui.ViewModels;
namespace Zenterel.App.Ui.ViewModels.Update;
/// <summary>
///     Dialog when the app is outdated on a non-Store install build (website or Chocolatey).
/// </summary>
public sealed partial class UpdateAvailableDialogViewModel : ViewModelBase {
	/// <summary>Command to upgrade via Chocolatey; used for Copy and <see cref="ChocolateyCommand"/>.</summary>
	public const string ChocolateyUpgradeCommand = "choco upgrade magic-file-renamer";
	/// <summary>Normal Copy tooltip on the code box.</summary>
	public const string CopyTip = "Copy";
	/// <summary>Transient feedback after a successful copy; auto-reverts.</summary>
	public const string CopiedTip = "Copied!";
	private readonly IFileShellOpener _shellOpener;
	private readonly ITextClipboard _clipboard;
	private readonly InstallBucket _bucket;
	private CancellationTokenSource? _copiedResetCts;
	private static readonly TimeSpan s_CopiedFeedbackDuration = TimeSpan.FromMilliseconds(1500);
	public UpdateAvailableDialogViewModel(InstallBucket bucket, string localVersion, string remoteVersion, IFileShellOpener? shellOpener = null, ITextClipboard? clipboard = null) {
		// Only website and Chocolatey installs get this dialog; any other bucket throws.
		if(bucket != InstallBucket.Chocolatey && bucket != InstallBucket.Other) {
			throw new ArgumentOutOfRangeException("bucket", bucket, "Update available is only for website or Chocolatey installs.");
		}
		ArgumentException.ThrowIfNullOrWhiteSpace(localVersion, "localVersion");
		ArgumentException.ThrowIfNullOrWhiteSpace(remoteVersion, "remoteVersion");
		_bucket = bucket;
		_shellOpener = shellOpener ?? FileShellOpener.CreateDefault();
		_clipboard = clipboard ?? new DesktopTextClipboard();
		// Trimming comes after the whitespace checks, so both versions are never empty here.
		LocalVersion = localVersion.Trim();
		RemoteVersion = remoteVersion.Trim();
		IsChocolatey = bucket == InstallBucket.Chocolatey;
		PrimaryButtonText = IsChocolatey ? "Open Chocolatey page" : "Open download page";
		Message = IsChocolatey ? $"Magic File Renamer {RemoteVersion} is available. You have {LocalVersion}.{Environment.NewLine}{Environment.NewLine}This PC looks like a Chocolatey install. Run this in an admin terminal:" : $"Magic File Renamer {RemoteVersion} is available. You have {LocalVersion}.";
	}
	/// <summary>Local app version.</summary>
	public string LocalVersion {
		get;
	}
	/// <summary>Version from the latest package release.</summary>
	public string RemoteVersion {
		get;
	}
	/// <summary>Dialog message body.</summary>
	public string Message {
		get;
	}
	/// <summary>Command to install or upgrade via Chocolatey.</summary>
	public string ChocolateyCommand => "choco upgrade magic-file-renamer";
	/// <summary>Whether this is a Chocolatey install.</summary>
	public bool IsChocolatey {
		get;
	}
	/// <summary>Primary button label according to <see cref="IsChocolatey"/>.</summary>
	public string PrimaryButtonText {
		get;
	}
	/// <summary>Tooltip text for the copy box.</summary>
	public string CopyCommandTip => CommandCopied ? "Copied!" : "Copy";
	/// <summary>Whether the command was just copied.</summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(CopyCommandTip))]
	private bool _commandCopied;
	/// <summary>Later has been requested by the user.</summary>
	public event EventHandler? LaterRequested;
	/// <summary>Skip has been requested by the user.</summary>
	public event EventHandler? SkipRequested;
	/// <summary>Copies the Chocolatey command to the clipboard.</summary>
	[RelayCommand]
	public async Task CopyAsync() {
		// Feedback starts only after the clipboard write completes; if the write throws, the
		// tooltip stays "Copy".
		await _clipboard.SetTextAsync("choco upgrade magic-file-renamer").ConfigureAwait(continueOnCapturedContext: true);
		_BeginCopiedFeedback();
	}
	/// <summary>Opens the Chocolatey page or the download page.</summary>
	[RelayCommand]
	public void Primary() {
		// The target is chosen from the bucket, which matches IsChocolatey and PrimaryButtonText.
		if(_bucket == InstallBucket.Chocolatey) {
			_shellOpener.OpenWithDefaultApp("https://community.chocolatey.org/packages/magic-file-renamer");
		} else {
			_shellOpener.OpenWithDefaultApp("https://www.vendor.example/zenterel/download8");
		}
	}
	/// <summary>Later has been requested by the user.</summary>
	[RelayCommand]
	public void Later() {
		LaterRequested?.Invoke(this, EventArgs.Empty);
	}
	/// <summary>Skip has been requested by the user.</summary>
	[RelayCommand]
	public void Skip() {
		SkipRequested?.Invoke(this, EventArgs.Empty);
	}
	/// <summary>Re-arms the copied hint and schedules the revert task.</summary>
	private void _BeginCopiedFeedback() {
		// A quick second copy cancels the pending revert, so the tooltip stays "Copied!" for a
		// full 1500 ms after the latest copy.
		_copiedResetCts?.Cancel();
		_copiedResetCts?.Dispose();
		var cts = new CancellationTokenSource();
		_copiedResetCts = cts;
		CommandCopied = true;
		// Not awaited, so the command returns at once while the revert runs in the background.
		_ClearCopiedAfterDelayAsync(cts);
	}
	/// <summary>Sets <see cref="CommandCopied"/> to false when the delay completes, or on cancellation.</summary>
	private async Task _ClearCopiedAfterDelayAsync(CancellationTokenSource cts) {
		try {
			// Resumes on the captured context, so the CommandCopied change is raised on the thread
			// that started the copy.
			await Task.Delay(s_CopiedFeedbackDuration, cts.Token).ConfigureAwait(continueOnCapturedContext: true);
			CommandCopied = false;
		} catch(OperationCanceledException) {
		} finally {
			// A cancelled older task must not clear the field that now holds the newer source.
			if(_copiedResetCts == cts) {
				_copiedResetCts = null;
			}
			cts.Dispose();
		}
	}
}
/// <summary>
///     Dialog when the app is outdated on a Store build; Store updates the app.
/// </summary>
public sealed partial class UpdateStoreManagedDialogViewModel : ViewModelBase {
	/// <summary>Body text for the Store-managed prompt.</summary>
	public const string MessageText = "Microsoft Store keeps Magic File Renamer up to date.";
	private readonly IFileShellOpener _shellOpener;
	/// <summary>Raised to close the dialog after user action.</summary>
	public event EventHandler? CloseRequested;
	public UpdateStoreManagedDialogViewModel(IFileShellOpener? shellOpener = null) {
		_shellOpener = shellOpener ?? FileShellOpener.CreateDefault();
		Message = "Microsoft Store keeps Magic File Renamer up to date.";
	}
	/// <summary>Dialog message body.</summary>
	public string Message {
		get;
	}
	/// <summary>Open Store listing in the browser.</summary>
	[RelayCommand]
	public void OpenStore() {
		_shellOpener.OpenWithDefaultApp("https://apps.microsoft.com/detail/STORE_PRODUCT_ID");
	}
	/// <summary>Close dialog.</summary>
	[RelayCommand]
	public void Close() {
		CloseRequested?.Invoke(this, EventArgs.Empty);
	}
}
