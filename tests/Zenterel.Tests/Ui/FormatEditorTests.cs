/*
 * Runs the format-string editor control, its token picker pane and the token editor dialogs on
 * Avalonia's headless platform. Each test shows its control in a window, drives it through its
 * properties and closes the window at the end. Two tests replace static hooks, the token editor
 * host and the help host, and put the old ones back in a finally block so later tests see the
 * originals.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;

using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;
using Zenterel.App.Ui.ViewModels.FormatEditor;
using Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;
using Zenterel.App.Ui.Views.FormatEditor;
using Zenterel.App.Ui.Views.FilterEditors;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Ui;

/// <summary>The format-string box, its token picker and the token editors, on the headless platform.</summary>
[Collection(nameof(FormatEditorTests))]
public class FormatEditorTests
{
    /// <summary>
    /// Strict flags the stray '&lt;' that Lenient accepts, and Lenient still flags a counter with
    /// initial=x. None flags nothing, and a well-formed string passes Strict.
    /// </summary>
    [AvaloniaTheory]
    [InlineData(FormatStringValidationMode.Strict, "a < b", true)]
    [InlineData(FormatStringValidationMode.Lenient, "a < b", false)]
    [InlineData(FormatStringValidationMode.Lenient, "<counter:initial=x>", true)]
    [InlineData(FormatStringValidationMode.None, "<counter:initial=x>", false)]
    [InlineData(FormatStringValidationMode.Strict, "<file-name>_<counter:initial=1>", false)]
    public void ABadFormatStringIsFlaggedAsItsModeSays(FormatStringValidationMode mode, string text, bool flagged)
    {
        var editor = new FormatEditor { ValidationMode = mode };
        var window = new Window { Content = editor };
        window.Show();

        // Setting Text validates it at once.
        editor.Text = text;

        // The message and the control's data validation error state must agree.
        Assert.Equal(flagged, editor.ValidationMessage is not null);
        Assert.Equal(flagged, DataValidationErrors.GetHasErrors(editor));
        window.Close();
    }

    [AvaloniaFact]
    public void TypingAFormatStringInTheFormatterEditorChangesThePreview()
    {
        var step = new FilterChainStepViewModel(new FilterChainStep(true, new FormatterFilter()));
        // The view is built for one editor instance and bound to a second one over the same step,
        // and the bound one writes into that step.
        var view = (Control)new FilterEditorViewLocator().Build(new FormatterFilterEditorViewModel(step))!;
        view.DataContext = new FormatterFilterEditorViewModel(step);
        var window = new Window { Content = view };
        window.Show();
        // The template box is found in the view by its name.
        var editor = view.FindControl<FormatEditor>("TemplateEditor")!;

        // Typing into the box reaches the step's filter through the binding.
        editor.Text = "<file-name>_<counter:initial=7>";
        var item = new RenameItem(new FileMeta(Path.Combine(Path.GetTempPath(), "holiday.jpg")));
        new FilterChain([new FilterChainStep(true, step.Filter)]).ApplyTo([item]);
        // file-name gives 'holiday' without its extension, the counter starts at 7 and the
        // extension is kept, which makes holiday_7.jpg.
        Assert.Equal("holiday_7.jpg", item.Preview.Name);

        // An unclosed token is flagged.
        editor.Text = "<file-name";
        Assert.NotNull(editor.ValidationMessage);
        window.Close();
    }

    [AvaloniaFact]
    public void PickingATokenInsertsItAtTheCaretOfTheEditorItServes()
    {
        var editor = new FormatEditor { Text = "ab" };
        // The editor sits two levels below the pane, so the pane must find it among its
        // descendants.
        var pane = new FormatTokenPickerPane { IsExpanded = true };
        pane.Children.Add(new StackPanel { Children = { editor } });
        var window = new Window { Content = pane };
        window.Show();
        // Caret 1 sits between 'a' and 'b'.
        editor.CaretIndex = 1;

        // The catalog tree is flattened to its leaves to find the file-name entry.
        var fileName = FormatTokenPickerNode.BuildCatalogTree()
            .SelectMany(_Leaves).Single(node => node.Entry!.CanonicalName == "file-name");
        Assert.True(pane.InsertToken(fileName.Entry!));

        Assert.Equal("a<file-name>b", editor.Text);
        // The caret ends just after the inserted token, at 12.
        Assert.Equal("a<file-name>".Length, editor.CaretIndex);
        window.Close();
    }

    [AvaloniaTheory]
    [InlineData("x<counter:initial=1,step=1,padding=none,length=2,resetScope=global>y", "x<counter:initial=1,step=5,padding=none,length=2,resetScope=global>y")]
    [InlineData("x<exif-date:yyyy>y", "x<exif-date:yyyyMMdd>y")]
    [InlineData("x<file-size:unit=kb,decimals=0>y", "x<file-size:unit=kb,decimals=2>y")]
    [InlineData("x<checksum>y", "x<checksum:sha1>y")]
    [InlineData("x<random-char:low=0,high=9>y", "x<random-char:low=A,high=Z>y")]
    [InlineData("x<id3v2:frame=TIT2>y", "x<id3v2:frame=TXXX,description=\"a,b\">y")]
    [InlineData("x<if:cond=<file-name>,then=a,else=b>y", "x<if:cond=<file-name>,then=c,else=b>y")]
    [InlineData("x<equals:a=<file-extension>,b=jpg>y", "x<equals:a=<file-extension>,b=\"png, gif\">y")]
    [InlineData("x<geo-nearby>y", "x<geo-nearby:de>y")]
    public async Task ATokenEditorsResultReplacesTheTokenUnderTheCaret(string before, string after)
    {
        var editor = new FormatEditor { Text = before };
        var window = new Window { Content = editor };
        window.Show();
        // The static host is saved so the finally block can restore it for other tests.
        var host = FormatEditor.TokenEditorHost;
        // The replacement builds and shows the dialog's real view, changes one field for each
        // editor type and returns true, as if OK was pressed.
        FormatEditor.TokenEditorHost = (_, tokenEditor) =>
        {
            // The editor's own view loads with it, then the user changes one field and presses OK.
            var view = FormatTokenEditorDialog.CreateView(tokenEditor)!;
            view.DataContext = tokenEditor;
            new Window { Content = view }.Show();
            switch (tokenEditor)
            {
                case CounterFormatTokenEditorViewModel counter: counter.Step = 5; break;
                case DateFormatTokenEditorViewModel date: date.Format = "yyyyMMdd"; break;
                case FileSizeFormatTokenEditorViewModel size: size.Decimals = 2; break;
                case FileHashFormatTokenEditorViewModel hash: hash.Algorithm = FileHashFormatTokenEditorViewModel.AlgorithmChoices[1]; break;
                case RandomCharFormatTokenEditorViewModel random: random.SetUpperLettersCommand.Execute(null); break;
                case Id3v2FormatTokenEditorViewModel id3: id3.SelectedFrame = "TXXX"; id3.Description = "a,b"; break;
                case IfFormatTokenEditorViewModel ifEditor: ifEditor.Then = "c"; break;
                case EqualsFormatTokenEditorViewModel equals: equals.Right = "png, gif"; break;
                case GeoNearbyFormatTokenEditorViewModel geo: geo.Language = "de"; break;
            }

            return Task.FromResult(true);
        };
        try
        {
            // Index 3 falls inside the token that starts after the leading 'x', so that token is
            // the one edited.
            Assert.True(await editor.EditTokenAtAsync(3));
        }
        finally
        {
            FormatEditor.TokenEditorHost = host;
        }

        // Running the queued UI jobs lets the replacement text land before it is read.
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(after, editor.Text);
        // Each result must still pass Strict validation; for example, the values containing commas
        // come back quoted.
        Assert.Null(FormatStringCompiler.Validate(editor.Text, FormatStringValidationMode.Strict));
        window.Close();
    }

    [Fact]
    public void HelpFromThePickerOpensTheShippedTokensPageItsGroupsPageOrItsAnchor()
    {
        var opened = new List<string>();
        var host = FormatTokenHelp.HelpHost;
        FormatTokenHelp.HelpHost = new Zenterel.App.Ui.Services.Help.HelpHost(null, opened.Add);
        try
        {
            string dir = FormatTokenHelp.HelpHost.HelpDirectory;
            // Every help page the picker can open must exist in the help directory.
            Assert.All(FormatTokenHelp.AllHelpFileNames, page => Assert.True(File.Exists(Path.Combine(dir, page)), page));
            var fileProperties = FormatTokenPickerNode.BuildCatalogTree().Single(node => node.Label == "File Properties");

            // A group node opens its group page, and a token with its own page opens that page.
            // file-name opens its group page at its anchor.
            FormatTokenHelp.Open(fileProperties);
            FormatTokenHelp.Open("counter");
            FormatTokenHelp.Open("file-name");

            string groupPage = Path.Combine(dir, "formatting-tokens-file-properties.html");
            // The anchor case is passed on as an absolute URI with a fragment, not as a path.
            Assert.Equal([groupPage, Path.Combine(dir, "formatting-token-counter.html"), new Uri(groupPage).AbsoluteUri + "#file-name"], opened);
            // The group page must contain the anchor that the link targets.
            Assert.Contains("id=\"file-name\"", File.ReadAllText(groupPage));
        }
        finally
        {
            FormatTokenHelp.HelpHost = host;
        }
    }

    /// <summary>
    /// Leaves are the nodes that have an Entry; any other node is walked through its children.
    /// </summary>
    private static IEnumerable<FormatTokenPickerNode> _Leaves(FormatTokenPickerNode node) =>
        node.Entry is not null ? [node] : node.Children.SelectMany(_Leaves);
}
