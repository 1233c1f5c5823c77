/*
 * Imports previous-version preset files into a PresetManager and checks both the stored chain and
 * how it renames a file. The sample holds five filters. Three have counterparts, one has none and
 * is skipped with a warning, and one is a casing list whose file is absent on the test machine, so
 * it is kept with empty words and a warning. A preset name already in the store keeps the store's
 * own preset.
 */
using Zenterel.Engine.Migration;
using Zenterel.Engine.Presets;
using Zenterel.Filters.Case;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Replace;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Engine;

/// <summary>Previous-version presets (<c>*.mps</c>, XML in the shape the mapper reads) imported into the preset store.</summary>
public class PresetImportTests
{
    /// <summary>
    /// The fourth filter is the one with no counterpart, and the last points at a list file that is
    /// not present; together they give the two warnings the first test checks.
    /// </summary>
    private const string OldPreset = """
        <Preset>
          <Filter Type="ReplacerFilter"><State>
            <SearchString>--</SearchString><ReplaceString> </ReplaceString><MatchCase>false</MatchCase>
          </State></Filter>
          <Filter Type="LettersCaseFilter"><State><Style>Capitalize</Style><StringApply Target="Name" /></State></Filter>
          <Filter Type="CounterFilter" Enabled="true"><State>
            <FPString>counter:1,1,2,2,0</FPString><Suffix>_&lt;file-name&gt;</Suffix>
          </State></Filter>
          <Filter Type="FreeDbFilter"><State /></Filter>
          <Filter Type="CasingListFilter"><State><CasingListPath>C:\Old\Lists\Words.txt</CasingListPath></State></Filter>
        </Preset>
        """;

    [Fact]
    public void Old_preset_becomes_a_chain_of_matching_filters_with_notes_for_the_rest()
    {
        using var temp = new TempFolder();
        string mps = temp.File("old/Tidy.mps", OldPreset);
        // The preset takes its name from the file name without .mps, which gives "Tidy".
        var presets = new PresetManager(temp.Path + "/presets");

        Zenterel7MigrationResult result = Zenterel7PresetImporter.ImportPresets(presets, [mps]);

        Assert.Equal(1, result.PresetsAdded);
        Assert.Contains("\"Tidy\": skipped filter FreeDbFilter.", result.Warnings);
        Assert.Contains("\"Tidy\": Casing List file not found; imported with empty words.", result.Warnings);
        // A new manager on the same folder reads from disk, so this checks that the import was
        // saved and not just held in memory.
        FilterPreset preset = new PresetManager(temp.Path + "/presets").NameToPreset["Tidy"];
        BaseFilter[] filters = [.. preset.Chain.Steps.Select(s => s.Filter)];
        Assert.Equal("--", Assert.IsType<ReplacerFilter>(filters[0]).Options.Search);
        Assert.Equal(LettersCaseMode.Capitalize, Assert.IsType<LettersCaseFilter>(filters[1]).Options.Mode);
        CounterOptions counter = Assert.IsType<CounterFilter>(filters[2]).Options;
        Assert.Equal((CounterPosition.Prepend, "_", CounterLeadingZerosMode.Custom, 2), (counter.Position, counter.Separator, counter.LeadingZerosMode, counter.CustomLength));
        Assert.IsType<CasingListFilter>(filters[3]);

        // Traced through the chain, "my--file name.txt" becomes "my file name.txt" after the
        // replacer, "My File Name.txt" after capitalizing, and finally gets the two-digit counter
        // "01_" prepended.
        var item = new RenameItem(new FileMeta(Path.Combine(temp.Path, "my--file name.txt")) { RenameListTotalCount = 1 });
        preset.Chain.ApplyTo([item]);
        Assert.Equal("01_My File Name.txt", item.Preview.Name);
    }

    [Fact]
    public void An_existing_preset_name_is_kept_and_counted_as_skipped()
    {
        using var temp = new TempFolder();
        var presets = new PresetManager(temp.Path + "/presets");
        var mine = new FilterPreset("Tidy", TempFolder.Chain(new UpperNameTestFilter()));
        presets.Upsert(mine);

        Zenterel7MigrationResult result = Zenterel7PresetImporter.ImportPresets(presets, [temp.File("Tidy.mps", OldPreset)]);

        // The tuple is added, skipped, and skipped because the name exists; Assert.Same then
        // proves the existing object was not replaced.
        Assert.Equal((0, 1, 1), (result.PresetsAdded, result.PresetsSkipped, result.PresetsSkippedNameExists));
        Assert.Same(mine, presets.NameToPreset["Tidy"]);
    }
}
