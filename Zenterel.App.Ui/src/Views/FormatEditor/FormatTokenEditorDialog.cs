using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;
using Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

namespace Zenterel.App.Ui.Views.FormatEditor;

/// <summary>The window that hosts one token editor: its form, the resulting token text, OK and Cancel.</summary>
internal static class FormatTokenEditorDialog
{
    /// <summary>True when the user confirmed with OK.</summary>
    public static async Task<bool> ShowAsync(FormatEditor source, FormatTokenEditorViewModelBase editor)
    {
        if (CreateView(editor) is not { } view)
            return false;
        view.DataContext = editor;
        var result = new TextBlock { Text = editor.ResultingFormatString, TextWrapping = Avalonia.Media.TextWrapping.Wrap };
        editor.PropertyChanged += (_, _) => result.Text = editor.ResultingFormatString;
        bool confirmed = false;
        var window = new Window
        {
            Title = editor.Title,
            SizeToContent = SizeToContent.WidthAndHeight,
            MinWidth = 380,
            CanResize = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
        };
        var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80 };
        ok.Click += (_, _) =>
        {
            confirmed = true;
            window.Close();
        };
        var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80 };
        cancel.Click += (_, _) => window.Close();
        window.Content = new StackPanel
        {
            Margin = new Thickness(12),
            Spacing = 10,
            Children =
            {
                view,
                result,
                new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8, Children = { ok, cancel } },
            },
        };
        if (TopLevel.GetTopLevel(source) is Window owner)
        {
            await window.ShowDialog(owner);
        }
        else
        {
            var closed = new TaskCompletionSource();
            window.Closed += (_, _) => closed.TrySetResult();
            window.Show();
            await closed.Task;
        }

        return confirmed;
    }

    /// <summary>The view for a token editor's view model; null when none is built.</summary>
    internal static Control? CreateView(FormatTokenEditorViewModelBase editor) => editor switch
    {
        CounterFormatTokenEditorViewModel => new CounterFormatTokenEditorView(),
        NowFormatTokenEditorViewModel => new NowFormatTokenEditorView(),
        FileSizeFormatTokenEditorViewModel => new FileSizeFormatTokenEditorView(),
        FileDateFormatTokenEditorViewModel => new FileDateFormatTokenEditorView(),
        ParentFolderFormatTokenEditorViewModel => new ParentFolderFormatTokenEditorView(),
        GeoNearbyFormatTokenEditorViewModel => new GeoNearbyFormatTokenEditorView(),
        FileHashFormatTokenEditorViewModel => new FileHashFormatTokenEditorView(),
        DateFormatTokenEditorViewModel => new DateFormatTokenEditorView(),
        TrackPadFormatTokenEditorViewModel => new TrackPadFormatTokenEditorView(),
        IfFormatTokenEditorViewModel => new IfFormatTokenEditorView(),
        SubstrFormatTokenEditorViewModel => new SubstrFormatTokenEditorView(),
        TokenFormatTokenEditorViewModel => new TokenFormatTokenEditorView(),
        RandomCharFormatTokenEditorViewModel => new RandomCharFormatTokenEditorView(),
        Id3v2FormatTokenEditorViewModel => new Id3v2FormatTokenEditorView(),
        DefaultFormatTokenEditorViewModel => new DefaultFormatTokenEditorView(),
        IsEmptyFormatTokenEditorViewModel => new IsEmptyFormatTokenEditorView(),
        LogicCompareFormatTokenEditorViewModelBase => new LogicCompareFormatTokenEditorView(),
        _ => null,
    };
}
