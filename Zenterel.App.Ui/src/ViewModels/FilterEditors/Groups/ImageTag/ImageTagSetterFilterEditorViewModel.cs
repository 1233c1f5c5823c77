using System.Collections.Generic;

using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.ImageTag;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;

/// <summary>
/// Describes one settable image tag field for the setter editor.
/// </summary>
/// <param name="FieldKey">Stable field identifier.</param>
/// <param name="Label">Display label.</param>
/// <param name="Tip">Tooltip text.</param>
/// <param name="Watermark">Placeholder text for the value editor.</param>
/// <param name="Multiline">Whether the value editor accepts multiple lines.</param>
/// <param name="UsesRatingCombo">Whether the value editor is the rating dropdown.</param>
/// <param name="UsesDateNowButton">Whether a button fills in the current date.</param>
internal sealed record ImageTagSetterEditorField(
	string FieldKey,
	string Label,
	string Tip,
	string Watermark = "",
	bool Multiline = false,
	bool UsesRatingCombo = false,
	bool UsesDateNowButton = false);

/// <summary>
/// Per-field editor model for an image tag setter.
/// </summary>
internal sealed class ImageTagSetterFieldRowViewModel : ThreeStateSetterFieldRowViewModel
{
	/// <summary>
	/// Fixed rating choices 0 to 5, shared by every rating row.
	/// </summary>
	private static readonly IReadOnlyList<string> _RatingSuggestions =
		[
			"0",
			"1",
			"2",
			"3",
			"4",
			"5",
		];

	/// <summary>
	/// Creates a row for one image tag field.
	/// </summary>
	public ImageTagSetterFieldRowViewModel(
		string fieldKey,
		string label,
		string tip,
		Action onChanged,
		Action<Action> applyDiscreteFill,
		string watermark = "",
		bool multiline = false,
		bool usesRatingCombo = false,
		bool usesDateNowButton = false)
		: base(label, tip, onChanged, applyDiscreteFill, watermark, multiline, usesDateNowButton)
	{
		// The key indexes the editor's row lookup, so a blank key is rejected.
		ArgumentException.ThrowIfNullOrWhiteSpace(fieldKey);

		FieldKey = fieldKey;
		UsesRatingCombo = usesRatingCombo;
	}

	/// <summary>
	/// Gets the stable field identifier.
	/// </summary>
	public string FieldKey { get; }

	/// <summary>
	/// Gets whether the value editor is the rating dropdown.
	/// </summary>
	public bool UsesRatingCombo { get; }

	/// <summary>
	/// Gets rating combo suggestions when applicable.
	/// </summary>
	public IReadOnlyList<string> RatingSuggestions =>
		UsesRatingCombo ? _RatingSuggestions : [];
}

/// <summary>
/// Editor state for the image tag setter filter.
/// </summary>
internal sealed class ImageTagSetterFilterEditorViewModel : FilterOptionsEditorViewModel
{
	private readonly ImageTagSetterPacketAdapter _packet;
	private readonly Dictionary<string, ImageTagSetterFieldRowViewModel> _keyToRow;

	/// <summary>
	/// Gets the read-only tag format overview.
	/// </summary>
	public string FileTypeHint { get; }

	/// <summary>
	/// Gets format-specific helper copy, when applicable.
	/// </summary>
	public string ExtraHint { get; }

	/// <summary>
	/// Gets whether <see cref="ExtraHint"/> should be shown.
	/// </summary>
	public bool HasExtraHint => !string.IsNullOrWhiteSpace(ExtraHint);

	/// <summary>
	/// Gets one row per settable field.
	/// </summary>
	public IReadOnlyList<ImageTagSetterFieldRowViewModel> FieldRows { get; }

	/// <summary>
	/// Initializes the editor from a setter step.
	/// </summary>
	/// <param name="step">Owning chain row.</param>
	public ImageTagSetterFilterEditorViewModel(FilterChainStepViewModel step)
		: base(step)
	{
		// The adapter is chosen once from the step's filter when the editor is built, and it
		// supplies the hints and field list.
		_packet = ImageTagSetterPacketAdapter.For(step.Filter);

		FileTypeHint = _packet.FileTypeHint;
		ExtraHint = _packet.ExtraHint;

		// Rows follow the adapter's field order. Each edit re-applies every field, and discrete
		// fills go through the base editor.
		List<ImageTagSetterFieldRowViewModel> fieldRows = [.. _packet.Fields.Select(field => new ImageTagSetterFieldRowViewModel(
			fieldKey: field.FieldKey,
			label: field.Label,
			tip: field.Tip,
			onChanged: _ApplyOptions,
			applyDiscreteFill: ApplyDiscreteFill,
			watermark: field.Watermark,
			multiline: field.Multiline,
			usesRatingCombo: field.UsesRatingCombo,
			usesDateNowButton: field.UsesDateNowButton))];
		FieldRows = fieldRows;
		// ToDictionary throws on a duplicate FieldKey. Keys match case-sensitively.
		_keyToRow = fieldRows.ToDictionary(row => row.FieldKey, StringComparer.Ordinal);

		// Must run after _keyToRow is built, because each loaded field looks up its row.
		SyncFromFilter();
	}

	/// <inheritdoc />
	protected override void SyncFromFilter()
	{
		LoadWithoutApplying(() =>
		{
			// The adapter calls _LoadRow once per field with that field's spec, which may be null.
			_packet.Load(Step.Filter, _LoadRow);
		});
	}

	private void _ApplyOptions()
	{
		// Row edits made while loading are ignored, so loading never writes back to the filter.
		if (IsLoading)
		{
			return;
		}

		// The adapter asks _ToSpec for each field key and builds the replacement filter from the
		// answers.
		BaseFilter updated = _packet.WithOptions(Step.Filter, _ToSpec);
		ApplyIfChanged(Step.Filter, updated);
	}

	private void _LoadRow(string fieldKey, ImageTagStringFieldOptions? spec)
	{
		ImageTagSetterFieldRowViewModel row = _Row(fieldKey);
		row.IsActive = ThreeStateSetterSpec.Mode(spec, b => b.OnlyIfEmpty);
		// A missing spec or missing text loads as an empty box.
		row.Text = spec?.Text ?? string.Empty;
	}

	private ImageTagStringFieldOptions? _ToSpec(string fieldKey)
	{
		ImageTagSetterFieldRowViewModel row = _Row(fieldKey);
		// The result may be null, so a field can end up with no spec at all.
		return ThreeStateSetterSpec.Create(row.IsActive, row.Text, (text, onlyIfEmpty) => new ImageTagStringFieldOptions(text, onlyIfEmpty));
	}

	/// <summary>
	/// A key with no row throws KeyNotFoundException.
	/// </summary>
	private ImageTagSetterFieldRowViewModel _Row(string fieldKey) => _keyToRow[fieldKey];
}
