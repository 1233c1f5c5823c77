/*
 * Sets up the shared compare-token editor for the Contains token: it labels the two fields, then
 * loads the given argument string.
 */
namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

internal sealed class ContainsFormatTokenEditorViewModel : LogicCompareFormatTokenEditorViewModelBase
{
    public ContainsFormatTokenEditorViewModel(string args) : base("Contains", "contains", "text", "value", "<file-name>", "test")
    {
        LeftFieldLabel = "Text:";
        RightFieldLabel = "Value:";
        // Runs after the base constructor and both label assignments.
        LoadCompareArgs(args);
    }
}
