/*
 * Wires the Filter Palette, Filter Chain and Filter Editor view models together and drives them
 * without a window. The palette's add request feeds the chain's AddStep, and the editor follows
 * the chain's selected step. Every ChainChanged event is recorded in _changes, so tests read the
 * latest chain from its last element. Config, presets and defaults live under a temp folder per
 * test, and the class joins the engine's static-state collection because ConfigStore is static.
 */
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.FilterEditors;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Case;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Replace;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Trimming;
using Zenterel.App.Ui.ViewModels.FilterPalette;
using Zenterel.Engine.Config;
using Zenterel.Engine.Presets;
using Zenterel.Filters;
using Zenterel.Filters.Case;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Replace;
using Zenterel.Filters.Trimming;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Ui;

/// <summary>The Filter Palette, Filter Chain and Filter Editor panes, through their view models (no window).</summary>
[Collection(EngineStaticState.Name)]
public sealed class FilterPanesTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, which holds the config file and the presets.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), $"zenterel-panes-{Guid.NewGuid():N}");
    private readonly FilterDefaultsStore _defaults;
    private readonly FilterPaletteViewModel _palette;
    private readonly FilterChainViewModel _chain;
    private readonly FilterEditorViewModel _editor;
    private readonly List<FilterChain> _changes = [];

    public FilterPanesTests()
    {
        ConfigStore.Load(Path.Combine(_dir, "config.json"));
        // Defaults are taken from the freshly loaded config in this test's temp folder.
        _defaults = FilterDefaultsStore.FromConfigStore();
        _palette = new FilterPaletteViewModel(_defaults);
        _chain = new FilterChainViewModel(new PresetManager(Path.Combine(_dir, "presets")), _defaults);
        // The editor pane follows the chain's selection, and its samples are always empty.
        _editor = new FilterEditorViewModel(_chain, new Samples());
        // This subscription is what lets _AddFromPalette append steps to the chain.
        _palette.AddFilterRequested += _chain.AddStep;
        // Each chain change is appended, so _changes[^1] is the chain after the latest edit.
        _chain.ChainChanged += _changes.Add;
    }

    public void Dispose()
    {
        // The folder is only deleted if it was created.
        if (Directory.Exists(_dir))
        {
            Directory.Delete(_dir, recursive: true);
        }
    }

    [Fact]
    public void AddingFromThePaletteAppendsTheFilterAndOpensItsEditor()
    {
        _AddFromPalette("Letters Case");

        Assert.Contains(_palette.Groups, g => g.Group == FilterGroup.Case);
        Assert.IsType<LettersCaseFilter>(Assert.Single(_chain.Steps).Filter);
        Assert.Same(_chain.Steps[0], _chain.SelectedStep);
        Assert.IsType<LettersCaseFilterEditorViewModel>(_editor.Editor);
        // Adding one filter raises exactly one change, and that change holds one step.
        Assert.Single(Assert.Single(_changes).Steps);
    }

    [Fact]
    public void FilterHelpOpensTheSelectedFiltersShippedPageAndEveryPaletteFilterHasOne()
    {
        var opened = new List<string>();
        // The help host gets an opener that records paths instead of opening them.
        _chain.HelpHost = new Zenterel.App.Ui.Services.Help.HelpHost(null, opened.Add);
        _AddFromPalette("Letters Case");

        _chain.OpenSelectedFilterHelpCommand.Execute(null);

        string dir = _chain.HelpHost.HelpDirectory;
        // Help for Letters Case opens its page under filters in the help directory.
        Assert.Equal([Path.Combine(dir, "filters", "LettersCase.html")], opened);
        // Every palette entry's default filter must map, through HelpFileName, to a help file that
        // exists on disk.
        Assert.All(_palette.Groups.SelectMany(g => g.Filters), entry =>
            Assert.True(File.Exists(Path.Combine(dir, FilterChainViewModel.HelpFileName(_defaults.CreateDefault(entry.FilterClass)))), entry.DisplayName));
    }

    [Fact]
    public void EditingAnOptionReplacesTheStepsFilterAndRaisesTheChainChange()
    {
        _AddFromPalette("Letters Case");
        var editor = Assert.IsType<LettersCaseFilterEditorViewModel>(_editor.Editor);

        // Setting the mode replaces the step's filter with one carrying the new options, and it
        // raises a chain change.
        editor.Mode = LettersCaseMode.UpperCase;

        Assert.Equal(LettersCaseMode.UpperCase, ((LettersCaseFilter)_chain.Steps[0].Filter).Options.Mode);
        var item = new RenameItem(new FileMeta(Path.Combine(_dir, "holiday photo.jpg")));
        _changes[^1].ApplyTo([item]);
        // Applying the latest chain to 'holiday photo.jpg' upper-cases the name and leaves the
        // extension as it was.
        Assert.Equal("HOLIDAY PHOTO.jpg", item.Preview.Name);
    }

    [Fact]
    public void StepsAreRemovedMovedDisabledAndCleared()
    {
        _AddFromPalette("Letters Case");
        _AddFromPalette("Trim Left");
        _AddFromPalette("Trim Right");

        // The last added step, Trim Right, is selected, so moving it up swaps it with Trim Left.
        _chain.MoveSelectedUpCommand.Execute(null);
        Assert.Equal(["LettersCase", "TrimRight", "TrimLeft"], _chain.ToChain().Steps.Select(s => s.Filter.Type));

        _chain.Steps[0].Enabled = false;
        // Disabling a step raises a change that keeps the step but marks it disabled.
        Assert.False(_changes[^1].Steps[0].Enabled);

        // Removing indices 0 and 2 from LettersCase, TrimRight, TrimLeft leaves TrimRight.
        _chain.RemoveStepsAtIndicesCommand.Execute([0, 2]);
        Assert.Equal(["TrimRight"], _changes[^1].Steps.Select(s => s.Filter.Type));

        // Clear asks for confirmation through the UI hooks, and this hook always agrees.
        _chain.UiHooks = new FilterChainUiHooks { ConfirmClearAsync = () => Task.FromResult(true) };
        _chain.ClearCommand.Execute(null);
        Assert.Empty(_chain.Steps);
        Assert.Empty(_changes[^1].Steps);
        // With no steps left, no editor is open.
        Assert.Null(_editor.Editor);
    }

    [Fact]
    public void TheChainIsSavedAsAPresetAndLoadedBack()
    {
        _AddFromPalette("Letters Case");
        ((LettersCaseFilterEditorViewModel)_editor.Editor!).Mode = LettersCaseMode.LowerCase;
        _AddFromPalette("Trim Left");
        // The chain is captured before saving, so it can be compared with what loads back.
        FilterChain saved = _chain.ToChain();

        _chain.SaveAsPresetCommand.Execute("Lower and trim");
        _chain.ClearCommand.Execute(null);
        // A second PresetManager over the same folder reads the preset from disk, which shows that
        // the save was written there.
        FilterPreset preset = new PresetManager(Path.Combine(_dir, "presets")).NameToPreset["Lower and trim"];
        _chain.LoadPresetCommand.Execute(preset);

        // Loading restores the same steps, records the preset as last loaded and raises a change
        // with those steps.
        Assert.Equal(saved.Steps, _chain.ToChain().Steps);
        Assert.Equal("Lower and trim", _chain.LastLoaded?.Name);
        Assert.Equal(saved.Steps, _changes[^1].Steps);
    }

    [Fact]
    public void OptionsSavedAsDefaultAreUsedByNewStepsAndByReset()
    {
        _AddFromPalette("Trim Left");
        var editor = Assert.IsType<CountFilterEditorViewModel>(_editor.Editor);
        editor.Count = 3;
        // Saving the selected step's options as default stores Count 3.
        _chain.SaveSelectedAsDefaultCommand.Execute(null);

        editor.Count = 7;
        // Reset goes back to the saved 3, not the built-in default, and the open editor shows it
        // too.
        _chain.ResetSelectedToDefaultsCommand.Execute(null);
        Assert.Equal(3, ((TrimLeftFilter)_chain.Steps[0].Filter).Options.Count);
        Assert.Equal(3, editor.Count);

        _AddFromPalette("Trim Left");
        // A new Trim Left step starts from the saved default.
        Assert.Equal(3, ((TrimLeftFilter)_chain.Steps[1].Filter).Options.Count);
    }

    [Fact]
    public void EveryTextFilterEditorLoadsItsFilterUnchangedAndHasAView()
    {
        FilterGroup[] textGroups = [FilterGroup.Space, FilterGroup.Case, FilterGroup.Trimming, FilterGroup.Replace, FilterGroup.Formatting, FilterGroup.Misc];
        int editors = 0;
        // Adds every palette entry of the text groups in turn; each add selects the new step and
        // may open an editor.
        foreach (FilterPaletteEntry entry in _palette.Groups.Where(g => textGroups.Contains(g.Group)).SelectMany(g => g.Filters))
        {
            _palette.Add(entry);
            BaseFilter added = _chain.Steps[^1].Filter;
            // Entries that open no editor are skipped.
            if (_editor.Editor is { } editor)
            {
                editors++;
                // Loading the editor must leave the step's filter equal to the one just added.
                Assert.Equal(added, _chain.Steps[^1].Filter);
                Assert.NotNull(Zenterel.App.Ui.Views.FilterEditors.FilterEditorViewLocator.ViewTypeFor(editor.GetType()));
            }
        }

        // The lower bound makes sure the loop actually opened editors.
        Assert.True(editors >= 18, $"{editors} editors");
    }

    [Fact]
    public void TheTemplateEditorsWriteTheirOptionsIntoTheStep()
    {
        // These editors are built directly on steps, without the panes.
        var replacer = new FilterChainStepViewModel(new FilterChainStep(true, new ReplacerFilter()));
        var replacerEditor = new ReplacerFilterEditorViewModel(replacer);
        replacerEditor.Find = "a";
        replacerEditor.Replacement = "b";
        // The mode goes through the nested Options editor, whose ToOptions supplies the match part
        // of the filter's options.
        replacerEditor.Options.Mode = ReplacerMode.Regex;
        Assert.Equal(new ReplacerOptions("a", "b", replacerEditor.Options.ToOptions()), ((ReplacerFilter)replacer.Filter).Options);
        Assert.Equal(ReplacerMode.Regex, ((ReplacerFilter)replacer.Filter).Options.Match.Mode);

        var list = new FilterChainStepViewModel(new FilterChainStep(true, new ReplaceListFilter()));
        // Each line becomes an entry: '=>' splits the find text from the replacement, with the
        // spaces around it dropped, and a line without it, like 'x', gets an empty replacement.
        new ReplaceListFilterEditorViewModel(list).EntriesText = "Blue Train => Blue_Train\nx";
        Assert.Equal([new ReplaceListEntry("Blue Train", "Blue_Train"), new ReplaceListEntry("x", "")], ((ReplaceListFilter)list.Filter).Options.Entries);
        // A new editor on the same step writes the entries back as text, one per line, joined with
        // Environment.NewLine.
        Assert.Equal("Blue Train => Blue_Train" + Environment.NewLine + "x", new ReplaceListFilterEditorViewModel(list).EntriesText);

        var formatter = new FilterChainStepViewModel(new FilterChainStep(true, new FormatterFilter()));
        new FormatterFilterEditorViewModel(formatter).Template = "<name>_x";
        Assert.Equal("<name>_x", ((FormatterFilter)formatter.Filter).Options.Template);

        var inserter = new FilterChainStepViewModel(new FilterChainStep(true, new InserterFilter()));
        // Setting properties in the initializer writes the options too, while Overwrite keeps the
        // editor's own default.
        var inserterEditor = new InserterFilterEditorViewModel(inserter) { InsertText = "-", Position = 2, Origin = InserterOrigin.End };
        Assert.Equal(new InserterOptions("-", 2, InserterOrigin.End, inserterEditor.Overwrite), ((InserterFilter)inserter.Filter).Options);
    }

    private void _AddFromPalette(string displayName)
    {
        // Selects the first palette entry with that display name, then runs the add command, whose
        // request the constructor routed to the chain.
        _palette.SelectedItem = _palette.Groups.SelectMany(g => g.Filters).First(f => f.DisplayName == displayName);
        _palette.AddSelectedFilterFromPaletteCommand.Execute(null);
    }

    private sealed class Samples : IRenameListSamples
    {
        /// <summary>
        /// No sample items exist, so no item is found by path.
        /// </summary>
        public IReadOnlyList<RenameItem> GetSampleRenameItems() => [];

        public RenameItem? FindItemByFullPath(string fullPath) => null;
    }
}
