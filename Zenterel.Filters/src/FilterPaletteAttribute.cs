namespace Zenterel.Filters;

/// <summary>Puts a filter in the Filter Palette under <paramref name="group"/> with <paramref name="displayName"/>.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class FilterPaletteAttribute(FilterGroup group, string displayName) : Attribute
{
    public FilterGroup Group { get; } = group;

    public string DisplayName { get; } = displayName;
}
