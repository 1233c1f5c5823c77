/*
 * Builds in code the visual for one thumbnail entry. A DockPanel shows a caption of up to two
 * wrapped lines, bound to the item's Name, along the bottom. The rest of the panel holds a clipped
 * square panel with an image bound to Thumbnail. The square's width and height both follow
 * ThumbnailSize on the data context of the enclosing FileListView, so every entry built here
 * resizes together when that value changes.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Zenterel.App.Ui.Views.FileList;

/// <summary>
/// Code-behind for <see cref="FileListView"/>.
/// </summary>
public partial class FileListView : UserControl
{
    private static Control _BuildThumbnailItem(INameScope nameScope)
    {
        var root = new DockPanel
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
        };

        var caption = new TextBlock
        {
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxLines = 2,
        };
        // The caption is added before the square, so the square is the DockPanel's last child and
        // takes the space left above the caption.
        DockPanel.SetDock(caption, Dock.Bottom);
        caption.Bind(TextBlock.TextProperty, new Binding("Name"));
        root.Children.Add(caption);

        var square = new Panel
        {
            Name = "ThumbnailSquare",
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            ClipToBounds = true,
        };
        // Setting Name alone does not enter the panel into the given scope. Registering it makes
        // the panel findable under this name through nameScope.
        nameScope.Register("ThumbnailSquare", square);
        // Width and height read the same source, which keeps the panel square. Each property gets
        // its own Binding instance from a separate call.
        square.Bind(Layoutable.WidthProperty, _ThumbnailSizeBinding());
        square.Bind(Layoutable.HeightProperty, _ThumbnailSizeBinding());

        var image = new Image
        {
            Stretch = Stretch.Uniform,
        };
        // Uniform stretch keeps the image's aspect ratio inside the square, and ClipToBounds on
        // the square crops anything drawn past its edges.
        RenderOptions.SetBitmapInterpolationMode(image, BitmapInterpolationMode.HighQuality);
        image.Bind(Image.SourceProperty, new Binding("Thumbnail"));
        square.Children.Add(image);

        root.Children.Add(square);
        return root;
    }

    /// <summary>
    /// Walks up from the bound control to the nearest FileListView ancestor and reads ThumbnailSize
    /// from that view's DataContext. Until the item sits under such a view, the binding has no
    /// source.
    /// </summary>
    private static Binding _ThumbnailSizeBinding()
    {
        return new Binding("DataContext.ThumbnailSize")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(FileListView),
            },
        };
    }
}
