/*
 * Row view model for one Office document info field: it hands the label, tip, callbacks and
 * display flags to ThreeStateSetterFieldRowViewModel, and also keeps the targeted
 * OfficeDocumentField and a key string.
 */
using Zenterel.Models.RenameList.Fields;
using Zenterel.Models.RenameList.Fields.Office;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Document;

internal sealed class OfficeDocumentInfoSetterFieldRowViewModel : ThreeStateSetterFieldRowViewModel
{
    public OfficeDocumentInfoSetterFieldRowViewModel(
        OfficeDocumentField field,
        string label,
        string tip,
        string fieldKey,
        Action onChanged,
        Action<Action> applyDiscreteFill,
        string watermark = "",
        bool multiline = false,
        bool usesDateNowButton = false)
        : base(label, tip, onChanged, applyDiscreteFill, watermark, multiline, usesDateNowButton)
    {
        // The base constructor has already run by this point. A null key throws
        // ArgumentNullException, and an empty or whitespace-only key throws ArgumentException.
        ArgumentException.ThrowIfNullOrWhiteSpace(fieldKey);
        Field = field;
        FieldKey = fieldKey;
    }

    public OfficeDocumentField Field { get; }

    public string FieldKey { get; }
}
