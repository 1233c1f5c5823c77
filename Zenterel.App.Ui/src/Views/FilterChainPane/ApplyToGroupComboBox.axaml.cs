/*
 * Selection attempts, from routed events or pointer input, are ignored when their source visual is
 * a TreeView or lies inside one; all other input keeps the stock ComboBox behaviour.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace Zenterel.App.Ui.Views.FilterChainPane
{
    public sealed class ApplyToGroupComboBox : ComboBox
    {
        /// <summary>
        /// Reuses the stock ComboBox theme, since the derived type would otherwise match no control
        /// theme.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(ComboBox);

        // Skip selection updates whose origin is inside a TreeView.
        public override bool UpdateSelectionFromEvent(Control container, Avalonia.Interactivity.RoutedEventArgs eventArgs)
            => _IsInsideGroupTree(eventArgs.Source) ? false : base.UpdateSelectionFromEvent(container, eventArgs);

        // Skip ShouldTriggerSelection to cover the same case.
        protected override bool ShouldTriggerSelection(Visual selectable, PointerEventArgs eventArgs)
            => _IsInsideGroupTree(eventArgs.Source) ? false : base.ShouldTriggerSelection(selectable, eventArgs);

        /// <summary>
        /// includeSelf counts the TreeView itself; a null or non-Visual source yields false, so
        /// base handling runs.
        /// </summary>
        private static bool _IsInsideGroupTree(object? source)
            => source is Visual v && v.FindAncestorOfType<TreeView>(includeSelf: true) is not null;
    }
}
