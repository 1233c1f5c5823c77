using CommunityToolkit.Mvvm.ComponentModel;

using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.ImageTag;
using Zenterel.Models.Filters;
using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;

/// <summary>
/// One selectable block category in the remover editor.
/// </summary>
internal sealed partial class ImageTagRemoverBlockRowViewModel : ObservableObject
{
	private readonly Action _onSelectionChanged;

	/// <summary>
	/// Whether this category is selected for removal.
	/// </summary>
	[ObservableProperty]
	private bool _isSelected;

	/// <summary>
	/// Initializes a row from a catalog choice.
	/// </summary>
	/// <param name="choice">Block kind metadata.</param>
	/// <param name="onSelectionChanged">Invoked after selection changes.</param>
	public ImageTagRemoverBlockRowViewModel(ImageTagBlockKindChoice choice, Action onSelectionChanged)
	{
		ArgumentNullException.ThrowIfNull(choice);
		ArgumentNullException.ThrowIfNull(onSelectionChanged);

		Kind = choice.Kind;
		DisplayName = choice.DisplayName;
		Tip = choice.Tip;
		_onSelectionChanged = onSelectionChanged;
	}

	/// <summary>
	/// Gets the block kind.
	/// </summary>
	public ImageTagBlockKind Kind { get; }

	/// <summary>
	/// Gets the human-readable category label.
	/// </summary>
	public string DisplayName { get; }

	/// <summary>
	/// Gets the tooltip for this row.
	/// </summary>
	public string Tip { get; }

	/// <summary>
	/// Propagates selection changes to the filter editor.
	/// </summary>
	/// <param name="value">Updated selection state.</param>
	partial void OnIsSelectedChanged(bool value) => _onSelectionChanged();
}

/// <summary>
/// Editor UI state for image tag remover filters.
/// </summary>
internal sealed partial class ImageTagRemoverFilterEditorViewModel : FilterOptionsEditorViewModel
{
	/// <summary>
	/// Whether every tag block in the image is removed.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(AreBlockTypesEnabled))]
	private bool _removeAll = true;

	/// <summary>
	/// Gets selectable block categories when not removing all.
	/// </summary>
	public IReadOnlyList<ImageTagRemoverBlockRowViewModel> BlockRows { get; }

	/// <summary>
	/// Gets whether selecting specific block categories is allowed.
	/// </summary>
	public bool AreBlockTypesEnabled => !RemoveAll;

	/// <summary>
	/// Initializes the editor from a remover step.
	/// </summary>
	/// <param name="step">Owning chain row.</param>
	public ImageTagRemoverFilterEditorViewModel(FilterChainStepViewModel step)
		: base(step)
	{
		// One row per catalog choice, in catalog order; every row reports selection changes back
		// through _OnBlockChanged.
		BlockRows = [.. ImageTagBlockKindChoice.All.Select(
			choice => new ImageTagRemoverBlockRowViewModel(choice, _OnBlockChanged))];

		// Must run after BlockRows is assigned, because loading walks the rows.
		SyncFromFilter();
	}

	/// <summary>
	/// Clears specific selections when switching to remove-all and applies the options.
	/// </summary>
	/// <param name="value">Updated remove-all state.</param>
	partial void OnRemoveAllChanged(bool value)
	{
		// Setting RemoveAll while loading from the filter lands here; returning keeps a load from
		// writing options back.
		if (IsLoading)
		{
			return;
		}

		if (value)
		{
			// Each cleared row raises _OnBlockChanged, so clearing runs without applying and the
			// single apply below writes the result once.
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

	/// <inheritdoc />
	protected override void SyncFromFilter()
	{
		if (Step.Filter is not ImageTagRemoverFilter remover)
		{
			return;
		}

		LoadWithoutApplying(() =>
		{
			bool all = remover.Options.All;
			// A null block list is read as no blocks selected.
			IReadOnlyList<ImageTagBlockKind> blocks = remover.Options.Blocks ?? [];

			RemoveAll = all;
			if (all)
			{
				_ClearBlockSelections();
				return;
			}

			// Duplicate kinds collapse, and kinds with no matching row are ignored.
			HashSet<ImageTagBlockKind> selected = [.. blocks];
			foreach (ImageTagRemoverBlockRowViewModel row in BlockRows)
			{
				row.IsSelected = selected.Contains(row.Kind);
			}
		});
	}

	private void _ApplyOptions()
	{
		// A step holding some other filter type is left untouched.
		if (IsLoading || Step.Filter is not ImageTagRemoverFilter remover)
		{
			return;
		}

		// Remove-all carries a null block list. Otherwise the list can be empty when no row is
		// selected.
		ImageTagRemoverOptions options = RemoveAll
			? new ImageTagRemoverOptions(true, null)
			: new ImageTagRemoverOptions(false, _SelectedBlocks());

		ApplyIfChanged(remover, remover with { Options = options });
	}

	private void _ClearBlockSelections()
	{
		foreach (ImageTagRemoverBlockRowViewModel row in BlockRows)
		{
			row.IsSelected = false;
		}
	}

	/// <summary>
	/// Order follows BlockRows, not the order in which rows were ticked.
	/// </summary>
	private List<ImageTagBlockKind> _SelectedBlocks() =>
		BlockRows
			.Where(row => row.IsSelected)
			.Select(row => row.Kind)
			.ToList();
}
