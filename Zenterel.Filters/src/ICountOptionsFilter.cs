using Zenterel.Models.Filters;

namespace Zenterel.Filters;

/// <summary>Runtime access to <see cref="CountFilterOptions"/> for properties UI and JSON tweaks.</summary>
public interface ICountOptionsFilter
{
    /// <summary>
    /// These options are read-only here, and changed options go through WithOptions rather than
    /// mutation.
    /// </summary>
    CountFilterOptions Options { get; }

    /// <summary>Same filter shape and id as <c>this</c>; only <see cref="Options"/> differ (tweaks, mod bar).</summary>
    BaseFilter WithOptions(CountFilterOptions options);
}
