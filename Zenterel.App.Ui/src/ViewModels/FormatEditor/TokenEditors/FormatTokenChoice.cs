namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>One choice of a token editor's combo box: the argument text it writes and the label it shows.</summary>
internal sealed record FormatTokenChoice(string Value, string Label)
{
    public override string ToString() => Label;
}
