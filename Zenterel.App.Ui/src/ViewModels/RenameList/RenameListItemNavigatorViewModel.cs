using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.Models.Rename;

namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>
/// Steps through the Rename List's items (▲/▼) for a card that shows one of them; <see cref="ItemIndex"/> is -1 when
/// the card shows no list item.
/// </summary>
public abstract partial class RenameListItemNavigatorViewModel : ObservableObject
{
    [ObservableProperty]
    private string _itemIndexText = string.Empty;

    public IReadOnlyList<RenameItem> RenameItems { get; private set; } = [];

    public int RenameItemCount => RenameItems.Count;

    public int ItemIndex { get; private set; } = -1;

    public bool CanGoPrevious => RenameItemCount > 0 && ItemIndex != 0;

    public bool CanGoNext => RenameItemCount > 0 && ItemIndex < RenameItemCount - 1;

    [RelayCommand]
    private void PreviousItem() => _Step(-1);

    [RelayCommand]
    private void NextItem() => _Step(+1);

    protected void SetItemIndex(int index) => ItemIndex = index;

    protected void ReplaceRenameItems(IReadOnlyList<RenameItem> items) => RenameItems = items;

    protected void SyncItemIndexLabel() =>
        ItemIndexText = ItemIndex >= 0 ? $"{ItemIndex + 1} / {RenameItemCount}" : RenameItemCount > 0 ? $"– / {RenameItemCount}" : string.Empty;

    protected void NotifyNavigationChanged()
    {
        OnPropertyChanged(nameof(CanGoPrevious));
        OnPropertyChanged(nameof(CanGoNext));
    }

    /// <summary>Called before a step, to reload the items.</summary>
    protected virtual void PrepareNavigation()
    {
    }

    /// <summary>Shows the item at <see cref="ItemIndex"/>.</summary>
    protected abstract void ApplyCurrentItem();

    private void _Step(int delta)
    {
        PrepareNavigation();
        if (RenameItemCount == 0)
        {
            SetItemIndex(-1);
            SyncItemIndexLabel();
            NotifyNavigationChanged();
            return;
        }

        int from = ItemIndex < 0 ? (delta > 0 ? -1 : RenameItemCount) : Math.Min(ItemIndex, RenameItemCount);
        SetItemIndex(Math.Clamp(from + delta, 0, RenameItemCount - 1));
        ApplyCurrentItem();
    }
}
