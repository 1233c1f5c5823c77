/*
 * Configures the shared compare editor for an equals token with operand keys a and b, labels the
 * fields "A:" and "B:", then loads the args.
 */
namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>
/// Equals token: compares A and B.
/// </summary>
internal sealed class EqualsFormatTokenEditorViewModel : LogicCompareFormatTokenEditorViewModelBase
{
    public EqualsFormatTokenEditorViewModel(string args)
        : base(
            "Equals",
            "equals",
            "a",
            "b",
            "<file-extension>",
            "jpg")
    {
        LeftFieldLabel = "A:";
        RightFieldLabel = "B:";
        LoadCompareArgs(args);
    }
}
