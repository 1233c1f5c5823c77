using System.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>
/// Base of the token editors: a form for one token whose <see cref="BuildInnerText"/> gives the new inner text
/// (<c>name:args</c>); <see cref="ResultingFormatString"/> is the whole token that replaces the edited one.
/// </summary>
internal abstract class FormatTokenEditorViewModelBase : ViewModelBase
{
    protected FormatTokenEditorViewModelBase(string title, string canonicalName)
    {
        Title = title;
        CanonicalName = canonicalName;
    }

    public string Title { get; }

    public string CanonicalName { get; }

    /// <summary>The token text, angle brackets included.</summary>
    public string ResultingFormatString => "<" + BuildInnerText() + ">";

    public abstract string BuildInnerText();

    /// <summary>Every own property change also changes the resulting token.</summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName != nameof(ResultingFormatString))
            base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(ResultingFormatString)));
    }
}
