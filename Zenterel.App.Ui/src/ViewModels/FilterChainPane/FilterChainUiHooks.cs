using System;
using System.Threading.Tasks;

namespace Zenterel.App.Ui.ViewModels.FilterChainPane;

/// <summary>
/// Test-only UI hook surface on
/// <see cref="FilterChainViewModel"/> for the FilterEditor's modal-preset
/// confirm path.
/// </summary>
public sealed class FilterChainUiHooks
{
    /// <summary>
    /// Optional async predicate run before
    /// <see cref="FilterChainViewModel.ClearCommand"/>
    /// defaults to "discard without checking" when null.
    /// </summary>
    public Func<Task<bool>>? ConfirmClearAsync { get; init; }
}
