using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.Services.FileList;

namespace Zenterel.App.Ui.ViewModels.FileList;

/// <summary>
/// Row VM for one quick-filter button (<see cref="FileListQuickFilterCategory"/>).
/// <see cref="IsPressed"/> reflects whether the current file-list mask matches
/// this item's category mask.
/// </summary>
public sealed class FileListQuickFilterItem : ObservableObject
{
    private bool _isPressed;

    public FileListQuickFilterItem(FileListQuickFilterCategory category)
    {
        Category = category;
    }

    /// <summary>The canonical button metadata — row identity, tooltip, icon key.</summary>
    public FileListQuickFilterCategory Category { get; }

    public string Mask => Category.Mask;
    public string Tooltip => Category.Tooltip;
    public string AutomationId => Category.AutomationId;
    public string IconTemplateKey => Category.IconTemplateKey;

    /// <summary>
    /// Whether this item's mask matches the current file-list mask.
    /// </summary>
    public bool IsPressed
    {
        get => _isPressed;
        // Private so that only SyncPressed sets the pressed state, keeping it tied to the current
        // list mask.
        private set => SetProperty(ref _isPressed, value);
    }

    /// <summary>
    /// Recomputes <see cref="IsPressed"/> against <paramref name="currentMask"/>.
    /// </summary>
    public void SyncPressed(string? currentMask)
    {
        var onCategory = FileListMaskPresets.MatchesCategory(currentMask, Mask);
        // Setting a new value through SetProperty already raises the notification, so the manual
        // raise below is needed only when the value stays true.
        if (IsPressed != onCategory)
        {
            IsPressed = onCategory;
        }
        else if (onCategory)
        {
            // Still matching while the mask text changed: notify again so
            // bindings refresh.
            OnPropertyChanged(nameof(IsPressed));
        }
    }
}
