using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>
/// State of RenameListProgressDialog for one long Rename List operation (adding, GO): counts, the current item and
/// the two ways out, Cancel (undo what was added) and Cancel-and-keep. <see cref="Finished"/> closes the dialog.
/// </summary>
public sealed partial class RenameListProgressViewModel : ObservableObject
{
    private readonly CancellationTokenSource _cancellation = new();

    public RenameListProgressViewModel(string title, bool canKeep)
    {
        Title = title;
        IsCancelAndKeepVisible = canKeep;
        CancelCommand = new RelayCommand(() => _Cancel(keep: false));
        CancelAndKeepCommand = new RelayCommand(() => _Cancel(keep: true));
    }

    public string Title { get; }

    public bool IsCancelAndKeepVisible { get; }

    public IRelayCommand CancelCommand { get; }

    public IRelayCommand CancelAndKeepCommand { get; }

    public CancellationToken Token => _cancellation.Token;

    /// <summary>Set by Cancel-and-keep: what was done before the cancel stays.</summary>
    public bool KeepDone { get; private set; }

    [ObservableProperty]
    private bool _isBusy = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasProgressLines))]
    private string _progressLine1 = "";

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasProgressLines))]
    private string _progressLine2 = "";

    public bool HasProgressLines => ProgressLine1.Length > 0 || ProgressLine2.Length > 0;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasCurrentItem))]
    private string _currentItemText = "";

    public bool HasCurrentItem => CurrentItemText.Length > 0;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsProgressVisible))]
    private int _progressMaximum;

    [ObservableProperty]
    private int _progressValue;

    public bool IsProgressVisible => ProgressMaximum > 0;

    [ObservableProperty]
    private string _statusText = "";

    /// <summary>Raised once when the operation is over; the dialog closes on it.</summary>
    public event EventHandler? Finished;

    /// <summary>Counts one more item done (from any thread: the caller marshals through IProgress).</summary>
    public void Report(int done)
    {
        ProgressValue = done;
        ProgressLine1 = ProgressMaximum > 0 ? $"{done} of {ProgressMaximum}" : $"{done} items";
    }

    public void Finish()
    {
        IsBusy = false;
        Finished?.Invoke(this, EventArgs.Empty);
    }

    private void _Cancel(bool keep)
    {
        KeepDone = keep;
        StatusText = "Cancelling…";
        _cancellation.Cancel();
    }
}
