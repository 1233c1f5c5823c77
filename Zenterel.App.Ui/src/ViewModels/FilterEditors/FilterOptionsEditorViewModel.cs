using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterEditors;

/// <summary>
/// Base of every filter options editor: it edits <see cref="Step"/>'s filter by replacing it with an updated copy
/// (<see cref="ApplyIfChanged"/>), which the chain reports as a change (and the Rename List re-runs its preview).
/// </summary>
public abstract partial class FilterOptionsEditorViewModel : ViewModelBase
{
    private int _fillDepth;
    private BaseFilter? _pendingFill;

    protected FilterOptionsEditorViewModel(FilterChainStepViewModel step)
    {
        Step = step ?? throw new ArgumentNullException(nameof(step));
    }

    public FilterChainStepViewModel Step { get; }

    /// <summary>True while the editor loads values from the filter: option setters must not write back then.</summary>
    protected bool IsLoading { get; private set; }

    /// <summary>True while this editor writes the step's filter (the host does not reload the editor then).</summary>
    internal bool IsApplying { get; private set; }

    /// <summary>Whether the format-token picker beside a template box is open.</summary>
    [ObservableProperty]
    private bool _isTokenPickerExpanded;

    /// <summary>Loads the editor's values from <see cref="Step"/>'s filter.</summary>
    protected virtual void SyncFromFilter()
    {
    }

    /// <summary>Reloads the editor after the step's filter was replaced from outside (reset to defaults).</summary>
    internal void Reload() => SyncFromFilter();

    /// <summary>Runs <paramref name="load"/> with <see cref="IsLoading"/> set.</summary>
    protected void LoadWithoutApplying(Action load)
    {
        ArgumentNullException.ThrowIfNull(load);
        bool wasLoading = IsLoading;
        IsLoading = true;
        try
        {
            load();
        }
        finally
        {
            IsLoading = wasLoading;
        }
    }

    /// <summary>Puts <paramref name="updated"/> in the step when it differs from <paramref name="current"/>.</summary>
    protected void ApplyIfChanged(BaseFilter current, BaseFilter updated)
    {
        ArgumentNullException.ThrowIfNull(updated);
        if (IsLoading || Equals(current, updated))
        {
            return;
        }

        if (_fillDepth > 0)
        {
            _pendingFill = updated;
            return;
        }

        IsApplying = true;
        try
        {
            Step.Filter = updated;
        }
        finally
        {
            IsApplying = false;
        }
    }

    /// <summary>
    /// Runs a fill that changes several values at once (a "Now" button, "Use this shift"): the step's filter is
    /// replaced once, with the last state, when it is done.
    /// </summary>
    protected void ApplyDiscreteFill(Action fill)
    {
        ArgumentNullException.ThrowIfNull(fill);
        _fillDepth++;
        try
        {
            fill();
        }
        finally
        {
            _fillDepth--;
        }

        if (_fillDepth == 0 && _pendingFill is { } pending)
        {
            _pendingFill = null;
            ApplyIfChanged(Step.Filter, pending);
        }
    }

    /// <summary><paramref name="value"/> rounded and clamped into [<paramref name="min"/>, <paramref name="max"/>].</summary>
    protected static int ClampToInt(decimal value, int min, int max) =>
        (int)Math.Clamp(Math.Round(value, MidpointRounding.AwayFromZero), min, max);
}
