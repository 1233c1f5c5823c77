/*
 * Edits an ImageTagRemoverFilter's options through a RemoveAll switch and one selectable row for
 * each entry of ImageTagBlockKindChoice.All. The constructor builds the rows with _OnBlockChanged
 * as their callback and then fills the switch and rows from the filter through SyncFromFilter.
 * User edits go through _ApplyOptions, which builds new options and passes a copy of the filter
 * carrying them to ApplyIfChanged. The change handlers and _ApplyOptions return early while
 * IsLoading is true.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Filters.ImageTag;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;

internal sealed partial class ImageTagRemoverFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AreBlockTypesEnabled))]
    public partial bool RemoveAll { get; set; } = true;

    public bool AreBlockTypesEnabled => !RemoveAll;

    public ImageTagRemoverFilterEditorViewModel(FilterChainStepViewModel step)
        : base(step)
    {
        var rows = new List<ImageTagRemoverBlockRowViewModel>();
        rows.AddRange(ImageTagBlockKindChoice.All.Select(choice =>
            new ImageTagRemoverBlockRowViewModel(choice, _OnBlockChanged)));
        BlockRows = new Zenterel.Settings.Avalonia.Data.BulkObservableCollection<ImageTagRemoverBlockRowViewModel>(rows);
        // BlockRows must already exist here because SyncFromFilter writes into every row.
        SyncFromFilter();
    }

    public IReadOnlyList<ImageTagRemoverBlockRowViewModel> BlockRows { get; }

    partial void OnRemoveAllChanged(bool value)
    {
        if (IsLoading)
        {
            return;
        }

        // Turning RemoveAll on unselects every row, so the list starts empty when it is switched
        // off again. Example: with RemoveAll off and no row selected, the options become All false
        // with an empty block list.
        if (value)
        {
            LoadWithoutApplying(_ClearBlockSelections);
        }

        _ApplyOptions();
    }

    private void _OnBlockChanged()
    {
        if (IsLoading)
        {
            return;
        }

        _ApplyOptions();
    }

    protected override void SyncFromFilter()
    {
        if (Step.Filter is not ImageTagRemoverFilter filter)
        {
            return;
        }

        LoadWithoutApplying(() =>
        {
            var all = filter.Options.All;
            // A null block list is read as empty.
            var blocks = filter.Options.Blocks ?? [];
            RemoveAll = all;
            if (all)
            {
                _ClearBlockSelections();
                return;
            }

            // Duplicate kinds in the options collapse in the set, and kinds that have no row are
            // ignored.
            var selected = blocks.ToHashSet();
            foreach (var row in BlockRows)
            {
                row.IsSelected = selected.Contains(row.Kind);
            }
        });
    }

    private void _ApplyOptions()
    {
        // If the step does not hold an ImageTagRemoverFilter, edits are not written back.
        if (IsLoading || Step.Filter is not ImageTagRemoverFilter filter)
        {
            return;
        }

        ImageTagRemoverOptions options;
        if (RemoveAll)
        {
            options = new(All: true);
        }
        else
        {
            options = new(All: false, Blocks: _SelectedBlocks());
        }

        ApplyIfChanged(filter, filter with { Options = options });
    }

    private void _ClearBlockSelections()
    {
        foreach (var row in BlockRows)
        {
            row.IsSelected = false;
        }
    }

    /// <summary>
    /// Kinds come out in BlockRows order, which is the order of ImageTagBlockKindChoice.All, not
    /// the order in which they were selected.
    /// </summary>
    private List<ImageTagBlockKind> _SelectedBlocks() =>
        BlockRows.Where(row => row.IsSelected).Select(row => row.Kind).ToList();
}
