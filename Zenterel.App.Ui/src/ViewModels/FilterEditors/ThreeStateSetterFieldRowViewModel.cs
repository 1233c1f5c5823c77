/*
 * Holds one editable field row of a three-state metadata setter. IsActive false leaves the field
 * off and true sets it; null, as ThreeStateSetterSpec.Create reads it, sets the field only if it
 * is empty. Every change to IsActive or Text ends in the owner's onChanged callback.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.FilterEditors;

/// <summary>Shared base for editor rows backed by <see cref="ThreeStateSetterSpec" />.</summary>
internal abstract partial class ThreeStateSetterFieldRowViewModel : ObservableObject
{
    private readonly Action _onChanged;
    /// <summary>
    /// Optional; without it SetNow does nothing.
    /// </summary>
    private readonly Action<Action>? _applyDiscreteFill;

    [ObservableProperty]
    private bool? _isActive = false;

    [ObservableProperty]
    private string _text = string.Empty;

    protected ThreeStateSetterFieldRowViewModel(
        string label,
        string tip,
        Action onChanged,
        Action<Action>? applyDiscreteFill,
        string watermark = "",
        bool multiline = false,
        bool usesDateNowButton = false)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(label);
        ArgumentNullException.ThrowIfNull(tip);
        ArgumentNullException.ThrowIfNull(onChanged);

        Label = label;
        Tip = tip;
        Watermark = watermark;
        Multiline = multiline;
        UsesDateNowButton = usesDateNowButton;
        _onChanged = onChanged;
        _applyDiscreteFill = applyDiscreteFill;
    }

    public string Label { get; }

    public string Tip { get; }

    public bool HasTip => !string.IsNullOrWhiteSpace(Tip);

    public string Watermark { get; }

    public bool Multiline { get; }

    public bool UsesDateNowButton { get; }

    [RelayCommand]
    public void SetNow()
    {
        if (!UsesDateNowButton || _applyDiscreteFill is null)
        {
            return;
        }

        // The update is handed to the owner's fill callback instead of being applied directly.
        _applyDiscreteFill(delegate
        {
            Text = ImageTagFieldText.FormatDateTaken(DateTime.Now);
            // Only a row that is off gets turned on; a null only-if-empty row keeps its mode.
            if (IsActive.HasValue && !IsActive.GetValueOrDefault())
            {
                IsActive = true;
            }
        });
    }

    protected void _NotifyChanged() => _onChanged();

    partial void OnIsActiveChanged(bool? value) => _NotifyChanged();

    partial void OnTextChanged(string value)
    {
        // Typing into an inactive row switches it on; clearing the text never switches it off.
        if (IsActive is false && !string.IsNullOrEmpty(value))
        {
            IsActive = true;
            // Setting IsActive already notified through OnIsActiveChanged, so returning here
            // avoids a second callback.
            return;
        }

        _NotifyChanged();
    }
}
