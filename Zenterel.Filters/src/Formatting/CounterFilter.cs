using System.Globalization;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Filters.Formatting.Tokens.Generators;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting;

/// <summary>
/// The counter is <see cref="Start"/> + index × <see cref="Step"/>; the index is the item's place in the Rename List, or
/// in its folder with <see cref="ResetPerFolder"/>. Automatic zeros pad to the widest value of the list (or folder),
/// Custom ones to <see cref="CustomLength"/>. <see cref="Separator"/> goes between the counter and the text (not for
/// <see cref="CounterPosition.Replace"/>).
/// </summary>
public sealed record CounterOptions(
    int Start,
    int Step,
    CounterLeadingZerosMode LeadingZerosMode,
    int CustomLength,
    bool ResetPerFolder,
    CounterPosition Position,
    string Separator);

/// <summary>Puts a counter before, after or in place of the target's text.</summary>
[FilterPalette(FilterGroup.Formatting, "Counter")]
public sealed record CounterFilter(FilterTarget Target, CounterOptions Options, StringApplyScope Scope) : StringFilter(Target, Scope)
{
    private Formatter _counter = FormatStringCompiler.EmptyFormatter;

    public CounterFilter()
        : this(
            new FileNameTarget(),
            new CounterOptions(Start: 1, Step: 1, CounterLeadingZerosMode.Automatic, CustomLength: 3, ResetPerFolder: false, CounterPosition.Prepend, Separator: " "),
            StringApplyScope.Whole)
    {
    }

    public override string Type => "Counter";

    /// <summary>The counting is the &lt;counter&gt; token's, given these options.</summary>
    protected override void _Setup()
    {
        string padding = Options.LeadingZerosMode switch
        {
            CounterLeadingZerosMode.Automatic => "auto",
            CounterLeadingZerosMode.Custom => "custom",
            _ => "none",
        };
        _counter = new CounterToken().Compile(string.Create(
            CultureInfo.InvariantCulture,
            $"initial={Options.Start},step={Options.Step},padding={padding},length={Math.Clamp(Options.CustomLength, 0, 32)},resetScope={(Options.ResetPerFolder ? "folder" : "global")}"));
    }

    protected override string Transform(string text, RenameItem item)
    {
        string counter = _counter(item);
        string separator = Options.Separator ?? "";
        return Options.Position switch
        {
            CounterPosition.Append => text + separator + counter,
            CounterPosition.Replace => counter,
            _ => counter + separator + text,
        };
    }
}
