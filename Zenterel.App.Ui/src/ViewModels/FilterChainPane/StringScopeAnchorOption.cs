using System.Collections.Generic;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterChainPane;

/// <summary>One Stage/Field anchor option (left/right) with its label.</summary>
public sealed record StringScopeAnchorOption(string Label, StringScopeAnchor Anchor)
{
    /// <summary>
    /// FromAnchor picks options by index, so left must stay first and right second; reordering this
    /// list would swap the option shown for each anchor.
    /// </summary>
    public static IReadOnlyList<StringScopeAnchorOption> All { get; } =
    [
        new("left", StringScopeAnchor.Left),
        new("right", StringScopeAnchor.Right),
    ];

    /// <summary>The option carrying <paramref name="anchor"/> (left for any
    /// anchor other than right).</summary>
    public static StringScopeAnchorOption FromAnchor(StringScopeAnchor anchor) =>
        anchor == StringScopeAnchor.Right ? All[1] : All[0];
}
