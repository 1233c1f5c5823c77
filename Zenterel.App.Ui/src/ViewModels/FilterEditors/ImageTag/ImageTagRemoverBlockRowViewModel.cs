/*
 * Holds one block kind choice for the remover editor, copying its kind, name and tip, and calls
 * the callback it was given each time IsSelected takes a new value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;

internal sealed partial class ImageTagRemoverBlockRowViewModel : ObservableObject
{
    private readonly Action _onSelectionChanged;

    [ObservableProperty]
    public partial bool IsSelected { get; set; }

    public ImageTagRemoverBlockRowViewModel(
        ImageTagBlockKindChoice choice,
        Action onSelectionChanged)
    {
        ArgumentNullException.ThrowIfNull(choice);
        ArgumentNullException.ThrowIfNull(onSelectionChanged);
        Kind = choice.Kind;
        DisplayName = choice.DisplayName;
        Tip = choice.Tip;
        _onSelectionChanged = onSelectionChanged;
    }

    public ImageTagBlockKind Kind { get; }
    public string DisplayName { get; }
    public string Tip { get; }

    /// <summary>
    /// Runs for changes made by the owning editor as well as by the user, so the owner's callback
    /// decides whether to act.
    /// </summary>
    partial void OnIsSelectedChanged(bool value)
    {
        _onSelectionChanged();
    }
}
