/*
 * Lays out exactly four children by position: label, combo, filters and exclude. They go on one
 * line when they fit and on two lines otherwise. MeasureOverride decides between the two layouts
 * and stores the decision in _isWrapped, and ArrangeOverride then reads that flag, so arrange
 * depends on the preceding measure pass. With fewer than four children, both passes fall back to
 * stacking the children vertically at full width. On one line the combo absorbs all leftover
 * width. When wrapped, the combo fills the first line after the label, and the two buttons sit at
 * the left of the second line.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using System;

namespace Zenterel.App.Ui.Views.MaskListView;

/// <summary>
/// A bespoke panel that places Label and Combo on line 1, and Filters and exclude on
/// line 2 when all four parts cannot share the first line.
/// </summary>
public sealed class MaskBarPanel : Panel
{
    /// <summary>
    /// Gets or sets the horizontal spacing between label, combo and button group.
    /// </summary>
    public double Spacing
    {
        get => GetValue(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }

    /// <summary>
    /// Gets or sets the horizontal spacing between the filters and exclude buttons.
    /// </summary>
    public double ButtonSpacing
    {
        get => GetValue(ButtonSpacingProperty);
        set => SetValue(ButtonSpacingProperty, value);
    }

    /// <summary>
    /// Gets or sets the vertical spacing between the wrapped lines.
    /// </summary>
    public double LineSpacing
    {
        get => GetValue(LineSpacingProperty);
        set => SetValue(LineSpacingProperty, value);
    }

    /// <summary>
    /// Backing property for <see cref="Spacing"/>.
    /// </summary>
    public static readonly StyledProperty<double> SpacingProperty =
        AvaloniaProperty.Register<MaskBarPanel, double>(nameof(Spacing), defaultValue: 6);

    /// <summary>
    /// Backing property for <see cref="ButtonSpacing"/>.
    /// </summary>
    public static readonly StyledProperty<double> ButtonSpacingProperty =
        AvaloniaProperty.Register<MaskBarPanel, double>(nameof(ButtonSpacing), defaultValue: 2);

    /// <summary>
    /// Backing property for <see cref="LineSpacing"/>.
    /// </summary>
    public static readonly StyledProperty<double> LineSpacingProperty =
        AvaloniaProperty.Register<MaskBarPanel, double>(nameof(LineSpacing), defaultValue: 4);

    /// <summary>
    /// Written only by MeasureOverride and read by ArrangeOverride to pick the same layout that
    /// measure sized for.
    /// </summary>
    private bool _isWrapped;

    static MaskBarPanel()
    {
        // Changing any spacing value invalidates measure, which recomputes _isWrapped before the
        // next arrange.
        AffectsMeasure<MaskBarPanel>(SpacingProperty, ButtonSpacingProperty, LineSpacingProperty);
    }

    /// <inheritdoc />
    protected override Size MeasureOverride(Size availableSize)
    {
        // The four parts are identified only by child index, so children must be added in the
        // order label, combo, filters, exclude.
        if (!_TryGetParts(out var label, out var combo, out var filters, out var exclude))
        {
            return _MeasureAll(availableSize);
        }

        var spacing = Spacing;
        var buttonSpacing = ButtonSpacing;
        var lineSpacing = LineSpacing;
        var width = availableSize.Width;
        var height = availableSize.Height;

        label.Measure(availableSize);
        // The buttons are measured unconstrained in width to get their natural width, which
        // decides whether everything fits on one line.
        filters.Measure(new Size(double.PositiveInfinity, height));
        exclude.Measure(new Size(double.PositiveInfinity, height));

        var labelWidth = label.DesiredSize.Width;
        var filtersWidth = filters.DesiredSize.Width;
        var excludeWidth = exclude.DesiredSize.Width;
        var rightWidth = filtersWidth + buttonSpacing + excludeWidth;
        var comboMinWidth = _ComboMinWidth(combo);

        // With unbounded width nothing can overflow, so the panel reports the sum of natural
        // widths plus two spacings and stays on one line.
        if (double.IsInfinity(width))
        {
            combo.Measure(availableSize);
            _isWrapped = false;
            return new Size(labelWidth + spacing + combo.DesiredSize.Width + spacing + rightWidth, _MaxHeight(label, combo, filters, exclude));
        }

        // Example: width 400, label 50, spacing 6, combo min 100, filters 30, button spacing 2,
        // exclude 30. The right group is 62, the total 224 ≤ 400, so one line, and the combo gets
        // 400 − 50 − 12 − 62 = 276.
        if (labelWidth + spacing + comboMinWidth + spacing + rightWidth <= width)
        {
            _isWrapped = false;
            var comboWidth = Math.Max(comboMinWidth, width - labelWidth - spacing - spacing - rightWidth);
            combo.Measure(new Size(comboWidth, height));
            return new Size(width, _MaxHeight(label, combo, filters, exclude));
        }

        _isWrapped = true;
        // With the same sizes but width 200, the total of 224 exceeds 200, so the layout wraps and
        // the combo may use 200 − 50 − 6 = 144. It never goes below its MinWidth, even if that
        // overflows.
        var firstLineComboAvailable = Math.Max(0, width - labelWidth - spacing);
        combo.Measure(new Size(Math.Max(comboMinWidth, firstLineComboAvailable), height));

        // Filters are re-measured within what is left after exclude and the button spacing, and
        // exclude keeps its natural width.
        var secondLineFiltersAvailable = Math.Max(0, width - excludeWidth - buttonSpacing);
        filters.Measure(new Size(secondLineFiltersAvailable, height));
        exclude.Measure(new Size(excludeWidth, height));

        var firstLineHeight = Math.Max(label.DesiredSize.Height, combo.DesiredSize.Height);
        var secondLineHeight = Math.Max(filters.DesiredSize.Height, exclude.DesiredSize.Height);
        return new Size(width, firstLineHeight + lineSpacing + secondLineHeight);
    }

    /// <inheritdoc />
    protected override Size ArrangeOverride(Size finalSize)
    {
        if (!_TryGetParts(out var label, out var combo, out var filters, out var exclude))
        {
            return _ArrangeAll(finalSize);
        }

        var spacing = Spacing;
        var buttonSpacing = ButtonSpacing;
        var lineSpacing = LineSpacing;

        if (!_isWrapped)
        {
            var height = finalSize.Height;
            var x = 0.0;
            x += _ArrangeChild(label, x, 0, label.DesiredSize.Width, height);
            x += spacing;
            var rightWidth = filters.DesiredSize.Width + buttonSpacing + exclude.DesiredSize.Width;
            // The combo's width is recomputed from the final width rather than from its measured
            // size, so it stretches to the gap before the buttons and is clamped at zero.
            var comboWidth = Math.Max(0, finalSize.Width - x - spacing - rightWidth);
            x += _ArrangeChild(combo, x, 0, comboWidth, height);
            x += spacing;
            x += _ArrangeChild(filters, x, 0, filters.DesiredSize.Width, height);
            x += buttonSpacing;
            _ArrangeChild(exclude, x, 0, exclude.DesiredSize.Width, height);
            return finalSize;
        }

        var firstLineHeight = Math.Max(label.DesiredSize.Height, combo.DesiredSize.Height);
        var firstLineX = 0.0;

        firstLineX += _ArrangeChild(label, firstLineX, 0, label.DesiredSize.Width, firstLineHeight);
        firstLineX += spacing;
        // On the wrapped first line, the combo takes all width to the right of the label.
        _ArrangeChild(combo, firstLineX, 0, Math.Max(0, finalSize.Width - firstLineX), firstLineHeight);

        var secondLineY = firstLineHeight + lineSpacing;
        var secondLineHeight = Math.Max(filters.DesiredSize.Height, exclude.DesiredSize.Height);
        var leftWidth = filters.DesiredSize.Width;
        // Second line: filters at the left edge, exclude right after it plus ButtonSpacing, both
        // as tall as the taller of the two.
        _ArrangeChild(filters, 0, secondLineY, leftWidth, secondLineHeight);
        _ArrangeChild(exclude, leftWidth + buttonSpacing, secondLineY, exclude.DesiredSize.Width, secondLineHeight);

        return finalSize;
    }

    private bool _TryGetParts(out Control label, out Control combo, out Control filters, out Control exclude)
    {
        if (Children.Count < 4)
        {
            label = combo = filters = exclude = null!;
            return false;
        }

        label = Children[0];
        combo = Children[1];
        filters = Children[2];
        exclude = Children[3];
        return true;
    }

    /// <summary>
    /// Fallback layout: each child gets the full available size. The result is as wide as the
    /// widest child and as tall as all child heights added together.
    /// </summary>
    private Size _MeasureAll(Size availableSize)
    {
        var width = 0.0;
        var height = 0.0;
        foreach (var child in Children)
        {
            child.Measure(availableSize);
            width = Math.Max(width, child.DesiredSize.Width);
            height += child.DesiredSize.Height;
        }

        return new Size(width, height);
    }

    private Size _ArrangeAll(Size finalSize)
    {
        var y = 0.0;
        foreach (var child in Children)
        {
            var h = child.DesiredSize.Height;
            child.Arrange(new Rect(0, y, finalSize.Width, h));
            y += h;
        }

        return finalSize;
    }

    /// <summary>
    /// Returns the combo's MinWidth when it is a positive number and 0 otherwise, so an unset or
    /// NaN value does not enter the fit test.
    /// </summary>
    private static double _ComboMinWidth(Control combo)
    {
        if (combo is Layoutable l && !double.IsNaN(l.MinWidth) && l.MinWidth > 0)
        {
            return l.MinWidth;
        }

        return 0;
    }

    private static double _MaxHeight(params Control[] controls)
    {
        var max = 0.0;
        foreach (var c in controls)
        {
            max = Math.Max(max, c.DesiredSize.Height);
        }

        return max;
    }

    /// <summary>
    /// Returns the width given, so callers can add it straight onto their running x position.
    /// </summary>
    private static double _ArrangeChild(Control child, double x, double y, double width, double height)
    {
        child.Arrange(new Rect(x, y, width, height));
        return width;
    }
}
