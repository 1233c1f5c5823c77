using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.Controls;

/// <summary>A tooltip body of several lines (title, body and bullet TextBlocks, styled by their classes).</summary>
public class RichToolTip : StackPanel
{
    public RichToolTip()
    {
        Spacing = 2;
        MaxWidth = 380;
    }
}

/// <summary>A label beside its field: the first child is docked left, the last one fills the rest.</summary>
public class LabelBesideFieldPanel : DockPanel
{
    public LabelBesideFieldPanel()
    {
        LastChildFill = true;
        HorizontalSpacing = 6;
    }
}

/// <summary>A muted, wrapped hint line under an editor's fields.</summary>
public class FilterEditorHint : TextBlock
{
    protected override Type StyleKeyOverride => typeof(TextBlock);

    public FilterEditorHint()
    {
        TextWrapping = Avalonia.Media.TextWrapping.Wrap;
        Opacity = 0.7;
    }
}
