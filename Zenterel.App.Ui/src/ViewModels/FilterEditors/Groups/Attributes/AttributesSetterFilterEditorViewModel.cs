/*
 * Edits an Attributes Setter filter through four tri-state choices. The constructor loads them
 * from the step's filter inside LoadWithoutApplying, so the change handlers, which all lead to
 * _Apply, do not write back during the load. After that, every change of any choice rebuilds the
 * whole options record from all four and hands it to ApplyIfChanged, which replaces the step's
 * filter only when the copy differs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Attributes;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Attributes;

/// <summary>Attributes Setter: Read-only, Hidden, Archive and System, each set, cleared or kept.</summary>
internal sealed partial class AttributesSetterFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private AttributeTriState _readOnly = AttributeTriState.Keep;

    [ObservableProperty]
    private AttributeTriState _hidden = AttributeTriState.Keep;

    [ObservableProperty]
    private AttributeTriState _archive = AttributeTriState.Keep;

    [ObservableProperty]
    private AttributeTriState _system = AttributeTriState.Keep;

    public AttributesSetterFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        // A step holding another filter type leaves the choices as they are, and _Apply then does
        // nothing.
        if (Step.Filter is not AttributesSetterFilter filter)
        {
            return;
        }

        AttributesSetterOptions o = filter.Options;
        LoadWithoutApplying(() =>
        {
            ReadOnly = o.ReadOnly;
            Hidden = o.Hidden;
            Archive = o.Archive;
            System = o.System;
        });
    }

    partial void OnReadOnlyChanged(AttributeTriState value) => _Apply();

    partial void OnHiddenChanged(AttributeTriState value) => _Apply();

    partial void OnArchiveChanged(AttributeTriState value) => _Apply();

    partial void OnSystemChanged(AttributeTriState value) => _Apply();

    private void _Apply()
    {
        if (!IsLoading && Step.Filter is AttributesSetterFilter filter)
        {
            // The options are rebuilt from all four current choices rather than patched, so one
            // changed choice still carries the other three.
            ApplyIfChanged(filter, filter with { Options = new AttributesSetterOptions(ReadOnly, Hidden, Archive, System) });
        }
    }
}
