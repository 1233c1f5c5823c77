using System;

namespace Zenterel.App.Ui.ViewModels.FilterEditors;

/// <summary>
/// Shared parsing and construction rules for three-state metadata setter filters
/// (office props, image EXIF, ID3v2 per-frame).
/// </summary>
internal static class ThreeStateSetterSpec
{
    /// <summary>
    /// Parses a null-able OnlyIfEmpty flag into the UI three-state mode.
    /// </summary>
    public static bool? Mode<TSpec>(TSpec? spec, Func<TSpec, bool> onlyIfEmpty)
        where TSpec : class
    {
        ArgumentNullException.ThrowIfNull(onlyIfEmpty);

        // A missing spec means the field is off.
        if (spec is null)
        {
            return false;
        }

        // OnlyIfEmpty maps to null and a plain set maps to true.
        return onlyIfEmpty(spec) ? null : true;
    }

    /// <summary>
    /// Builds a setter model from the UI three-state mode. Returns <c>null</c> when Active is off.
    /// </summary>
    public static TSpec? Create<TSpec>(bool? isActive, string text, Func<string, bool, TSpec> create)
        where TSpec : class
    {
        ArgumentNullException.ThrowIfNull(create);

        // Off yields no spec. Null passes onlyIfEmpty as true, which round-trips with Mode.
        if (isActive is false)
        {
            return null;
        }

        return create(text, isActive is null);
    }
}
