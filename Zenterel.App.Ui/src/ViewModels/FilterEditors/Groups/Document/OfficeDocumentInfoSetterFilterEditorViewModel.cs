/*
 * Builds one editable row per Office document property and keeps those rows and the step's filter
 * options matched in both directions. The constructor creates the rows from
 * OfficeDocumentFields.All, indexes them by field, then fills them from the current filter. Each
 * row receives ApplyOptionChanges as a callback, which rebuilds the whole options record from
 * every row and passes it to ApplyIfChanged. SyncFromFilter writes rows inside
 * LoadWithoutApplying, and ApplyOptionChanges returns early while IsLoading is set.
 */
using Avalonia.Collections;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Document;
using Zenterel.Models.RenameList.Fields.Office;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Document;

/// <summary>
/// Editor VM for document-info setter (Office only).
/// </summary>
internal sealed class OfficeDocumentInfoSetterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    /// <summary>
    /// ToDictionary throws if OfficeDocumentFields.All lists the same field twice, so each field
    /// maps to exactly one row.
    /// </summary>
    private readonly Dictionary<OfficeDocumentField, OfficeDocumentInfoSetterFieldRowViewModel> _fieldToRow;

    public OfficeDocumentInfoSetterFilterEditorViewModel(FilterChainStepViewModel step)
        : base(step)
    {
        var rows = new List<OfficeDocumentInfoSetterFieldRowViewModel>();
        // Date fields get the "yyyy-MM-dd HH:mm:ss" pattern and non-date fields get an empty
        // string. The next flag is true only for Description, and the last flag marks date fields.
        rows.AddRange(
            OfficeDocumentFields.All.Select(field => new OfficeDocumentInfoSetterFieldRowViewModel(
                field.Field,
                field.Label,
                _EditorTip(field.Field),
                field.Key,
                ApplyOptionChanges,
                ApplyDiscreteFill,
                field.IsDate ? "yyyy-MM-dd HH:mm:ss" : string.Empty,
                field.Field == OfficeDocumentField.Description,
                field.IsDate)));
        FieldRows = new AvaloniaList<OfficeDocumentInfoSetterFieldRowViewModel>(rows);
        _fieldToRow = FieldRows.ToDictionary(row => row.Field);
        // This runs after FieldRows and _fieldToRow exist, so row callbacks raised during the fill
        // can resolve rows.
        SyncFromFilter();
    }

    public IReadOnlyList<OfficeDocumentInfoSetterFieldRowViewModel> FieldRows { get; }

    public string FileTypeHint => "Write on Word, Excel, and PowerPoint files.";

    /// <summary>
    /// Any enum value not listed here throws, so a new OfficeDocumentField needs a tip added here.
    /// </summary>
    private static string _EditorTip(OfficeDocumentField field)
        => field switch
        {
            OfficeDocumentField.Title => "The title of the document.",
            OfficeDocumentField.Author => "The person who wrote the document.",
            OfficeDocumentField.Subject => "What the document is about, in a few words.",
            OfficeDocumentField.Keywords => "Words that help you find the document. Separate them with ;.",
            OfficeDocumentField.Category => "A group name for the document, such as Reports.",
            OfficeDocumentField.Description => "A longer note about the document.",
            OfficeDocumentField.LastModifiedBy => "The person who last saved the document.",
            OfficeDocumentField.Created => "When the document was created. Use yyyy-MM-dd HH:mm:ss.",
            OfficeDocumentField.Modified => "When the document was last changed. Use yyyy-MM-dd HH:mm:ss.",
            _ => throw new ArgumentOutOfRangeException(nameof(field), field, null)
        };

    protected override void SyncFromFilter()
    {
        // If the step holds a different filter type, the rows keep their current values.
        if (Step.Filter is not OfficeDocumentInfoSetterFilter filter)
        {
            return;
        }

        OfficeDocumentInfoSetterOptions options = filter.Options;
        LoadWithoutApplying(() =>
        {
            foreach (OfficeDocumentInfoSetterFieldRowViewModel row in FieldRows)
            {
                OfficeDocumentInfoStringFieldOptions? spec = _SpecFor(options, row.Field);
                // The row's active state is derived from whether a spec exists and from its
                // OnlyIfEmpty flag.
                row.IsActive = ThreeStateSetterSpec.Mode(spec, spec => spec.OnlyIfEmpty);
                // A missing spec shows as empty text.
                row.Text = spec?.Text ?? string.Empty;
            }
        });
    }

    private void ApplyOptionChanges()
    {
        if (IsLoading || Step.Filter is not OfficeDocumentInfoSetterFilter filter)
        {
            return;
        }

        // Arguments are positional and must follow the options constructor's parameter order.
        // Swapping two of them would write one field's text into another.
        OfficeDocumentInfoSetterOptions newOptions = new(
            _ToSpec(_Row(OfficeDocumentField.Title)),
            _ToSpec(_Row(OfficeDocumentField.Author)),
            _ToSpec(_Row(OfficeDocumentField.Subject)),
            _ToSpec(_Row(OfficeDocumentField.Keywords)),
            _ToSpec(_Row(OfficeDocumentField.Category)),
            _ToSpec(_Row(OfficeDocumentField.Description)),
            _ToSpec(_Row(OfficeDocumentField.LastModifiedBy)),
            _ToSpec(_Row(OfficeDocumentField.Created)),
            _ToSpec(_Row(OfficeDocumentField.Modified)));

        // The with-expression copies the filter and replaces only Options. ApplyIfChanged receives
        // both the old and the new filter.
        ApplyIfChanged(filter, filter with
        {
            Options = newOptions
        });
    }

    /// <summary>
    /// Converts the row's active state and text back into a spec, which may be null, through the
    /// given factory.
    /// </summary>
    private static OfficeDocumentInfoStringFieldOptions? _ToSpec(OfficeDocumentInfoSetterFieldRowViewModel row)
        => ThreeStateSetterSpec.Create(
            row.IsActive,
            row.Text,
            (text, onlyIfEmpty) => new OfficeDocumentInfoStringFieldOptions(text, onlyIfEmpty));

    /// <summary>
    /// This mirrors the constructor order in ApplyOptionChanges. Adding a field requires updating
    /// this switch, _EditorTip and ApplyOptionChanges together.
    /// </summary>
    private static OfficeDocumentInfoStringFieldOptions? _SpecFor(OfficeDocumentInfoSetterOptions options, OfficeDocumentField field)
        => field switch
        {
            OfficeDocumentField.Title => options.Title,
            OfficeDocumentField.Author => options.Author,
            OfficeDocumentField.Subject => options.Subject,
            OfficeDocumentField.Keywords => options.Keywords,
            OfficeDocumentField.Category => options.Category,
            OfficeDocumentField.Description => options.Description,
            OfficeDocumentField.LastModifiedBy => options.LastModifiedBy,
            OfficeDocumentField.Created => options.Created,
            OfficeDocumentField.Modified => options.Modified,
            _ => throw new ArgumentOutOfRangeException(nameof(field), field, null)
        };

    /// <summary>
    /// Throws KeyNotFoundException for a field that OfficeDocumentFields.All does not include.
    /// </summary>
    private OfficeDocumentInfoSetterFieldRowViewModel _Row(OfficeDocumentField field)
        => _fieldToRow[field];
}
