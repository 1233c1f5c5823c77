/*
 * Maps a filter chain step to the view model that edits that step's filter options, choosing it by
 * the runtime type of the step's filter. Callers pass the step plus two optional lookup delegates
 * for sample rename items. Only a few editors receive those delegates, and a filter type with no
 * arm gets no editor at all.
 */
using System;
using System.Collections.Generic;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters;
using Zenterel.Filters.Trimming;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Trimming;
using Zenterel.Filters.Space;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Space;
using Zenterel.Filters.Case;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Case;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Misc;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Replace;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Misc;
using Zenterel.Filters.Replace;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Attributes;
using Zenterel.Filters.Attributes;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;
using Zenterel.Filters.ImageTag;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Audio;
using Zenterel.Filters.Audio;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Document;
using Zenterel.Filters.Document;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.ViewModels.FilterEditors;

/// <summary>
/// Stateless; every call builds a fresh editor, and nothing is cached between calls.
/// </summary>
internal static class FilterOptionsEditorFactory
{
    /// <summary>
    /// Returns null when the step's filter has no dedicated editor, so callers must handle a
    /// missing editor. Either resolver delegate may be null and is forwarded unchanged to the
    /// count, trim-between, audio tag and date-taken editors. The count and trim-between editors
    /// also receive a null source folder resolver.
    /// </summary>
    internal static FilterOptionsEditorViewModel? Create(
        FilterChainStepViewModel step,
        Func<IReadOnlyList<Zenterel.Models.Rename.RenameItem>>? resolveSampleRenameItems = null,
        Func<string, Zenterel.Models.Rename.RenameItem?>? resolveRenameItemByFullPath = null)
    {
        // Only the step itself is required; checking it first makes a null step fail here rather
        // than at step.Filter below.
        ArgumentNullException.ThrowIfNull(step);

        // Arms are tested top to bottom and the first match wins, so order matters. Interface and
        // base type patterns such as ICountOptionsFilter and ImageTagSetterFilterBase claim every
        // filter that implements or derives from them, ahead of any later arm that filter would
        // also match. A null Filter matches no type pattern and falls to the discard arm, which
        // returns null.
        return step.Filter switch
        {
            SpaceCharacterFilter => new SpaceCharacterFilterEditorViewModel(step),
            SpaceAfterFilter or SpaceAroundFilter => new SpaceTriggerFilterEditorViewModel(step),
            LettersCaseFilter => new LettersCaseFilterEditorViewModel(step),
            CapitalizeAfterFilter or SentenceEndCharactersFilter => new CharacterListFilterEditorViewModel(step),
            CasingListFilter => new CasingListFilterEditorViewModel(step),
            ICountOptionsFilter => new CountFilterEditorViewModel(step, resolveSampleSourceFolderPath: null, resolveRenameItemByFullPath: resolveRenameItemByFullPath, resolveSampleRenameItems: resolveSampleRenameItems),
            ShrinkDuplicateCharactersFilter => new ShrinkDuplicateCharactersFilterEditorViewModel(step),
            TrimBetweenFilter => new TrimBetweenFilterEditorViewModel(step, resolveSampleSourceFolderPath: null, resolveRenameItemByFullPath: resolveRenameItemByFullPath, resolveSampleRenameItems: resolveSampleRenameItems),
            FixLeadingZerosFilter => new FixLeadingZerosFilterEditorViewModel(step),
            StripParenthesesFilter => new StripParenthesesFilterEditorViewModel(step),
            PathMoverFilter => new PathMoverFilterEditorViewModel(step),
            CleanerFilter => new CleanerFilterEditorViewModel(step),
            ReplacerFilter => new ReplacerFilterEditorViewModel(step),
            Zenterel.Filters.Replace.ReplaceListFilter => new ReplaceListFilterEditorViewModel(step),
            CounterFilter => new CounterFilterEditorViewModel(step),
            InserterFilter => new InserterFilterEditorViewModel(step),
            NameListFilter => new NameListFilterEditorViewModel(step),
            TokenMoverFilter => new TokenMoverFilterEditorViewModel(step),
            FormatterFilter => new FormatterFilterEditorViewModel(step),
            IfElseFilter => new IfElseFilterEditorViewModel(step),
            DateTimeSetterFilter => new DateTimeSetterFilterEditorViewModel(step),
            TimeShifterFilter => new TimeShifterFilterEditorViewModel(step),
            AttributesSetterFilter => new AttributesSetterFilterEditorViewModel(step),
            ImageTagRemoverFilter => new ImageTagRemoverFilterEditorViewModel(step),
            TagRemoverFilter => new TagRemoverFilterEditorViewModel(step),
            ImageTagSetterFilterBase => new ImageTagSetterFilterEditorViewModel(step),
            OfficeDocumentInfoSetterFilter => new OfficeDocumentInfoSetterFilterEditorViewModel(step),
            Id3v2FieldSetterFilter => new Id3v2FieldSetterFilterEditorViewModel(step),
            AudioTagSetterFilter => new AudioTagSetterFilterEditorViewModel(step, resolveSampleRenameItems, resolveRenameItemByFullPath),
            DateTakenShifterFilter => new DateTakenShifterFilterEditorViewModel(step, resolveSampleRenameItems, resolveRenameItemByFullPath),
            _ => null,
        };
    }
}
