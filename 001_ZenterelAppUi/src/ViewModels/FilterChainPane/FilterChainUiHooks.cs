using System;
using System.Threading.Tasks;

namespace Zenterel.App.Ui.ViewModels.FilterChainPane;

/// <summary>
/// Test-only UI hook surface on
/// <see cref="FilterChainPaneViewModel"/>; mirror of the
/// AttributesPane pattern for the FilterEditor's modal-preset
/// confirm path.
/// </summary>
public sealed class FilterChainUiHooks
{
    /// <summary>
    /// Optional async predicate run before
    /// <see cref="FilterChainPaneViewModel.OnClearAsync"/>
    /// defaults to "discard without checking" when null.
    /// </summary>
    public Func<Task<bool>>? ConfirmClearAsync { get; init; }
}
