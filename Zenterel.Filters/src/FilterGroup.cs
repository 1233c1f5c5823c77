namespace Zenterel.Filters;

/// <summary>
/// This is the palette category passed to FilterPaletteAttribute, for example Attributes for
/// Date/Time Setter.
/// </summary>
public enum FilterGroup
{
    Case, //    Filters for changing the case
    Space, //   Filters for changing spaces
    Trimming, //Filters for changing or removing something
    Replace, // Replace or insert text
    Formatting,//  Advanced formatting
    Audio,
    ImageTag,
    Attributes,
    Document,
    Misc
}
