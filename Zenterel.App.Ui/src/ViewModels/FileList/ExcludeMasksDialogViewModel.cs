using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Utils;

namespace Zenterel.App.Ui.ViewModels.FileList;

/// <summary>
/// Exclude-masks dialog body: a multi-line mask editor and the enable checkbox.
/// </summary>
public sealed partial class ExcludeMasksDialogViewModel : ViewModelBase
{
    public ExcludeMasksDialogViewModel(bool enabled, IReadOnlyList<string> masks)
    {
        // Nothing here clears the mask text when the masks are disabled, so switching them off and
        // on again keeps the edited masks.
        IsEnabled = enabled;
        // The list becomes a single editor string; edits change only MasksText, never the list
        // passed in.
        MasksText = WildcardMask.FormatForEditor(masks);
    }

    /// <summary>Whether the exclude masks are enabled.</summary>
    [ObservableProperty]
    private bool _isEnabled;

    /// <summary>The multi-line mask-editor box text.</summary>
    [ObservableProperty]
    private string _masksText = string.Empty;
}
