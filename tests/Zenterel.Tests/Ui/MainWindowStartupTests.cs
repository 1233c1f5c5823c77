/*
 * Runs the desktop start-up chain, UiApp.CreateMainWindow, on the Avalonia headless platform and
 * checks the window it builds. Each test first makes a DataRoot, which points
 * EngineDataPaths.RootOverride at a fresh temp folder, so config and session files are read and
 * written there. Disposing the DataRoot clears the override and resets ConfigStore. Most tests
 * start through _Start, which loads config, builds the window, shows it and drains the UI queue.
 * The EngineStaticState collection runs these tests one after another, because they all change the
 * same static state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;

using Zenterel.App.Ui;
using UiApp = Zenterel.App.Ui.App;
using Zenterel.App.Ui.ViewModels.FilterPalette;
using Zenterel.App.Ui.ViewModels.MainWindow;
using Zenterel.Engine.Config;
using Zenterel.Tests.Engine;

using MainWindow = Zenterel.App.Ui.Views.MainWindow.MainWindow;

namespace Zenterel.Tests.Ui;

/// <summary>The start-up chain App runs (UiApp.CreateMainWindow), on the headless platform with its own data folder.</summary>
[Collection(EngineStaticState.Name)]
public class MainWindowStartupTests
{
    /// <summary>
    /// Names of the five pane host controls; after start-up each host's Content must be a Control.
    /// </summary>
    private static readonly string[] s_paneHosts =
        ["FileListHost", "RenameListHost", "FilterPaletteHost", "FilterChainHost", "FilterEditorHost"];

    [AvaloniaFact]
    public async Task StartUpShowsTheWindowWithItsPanesTheFolderAndTheFreeHint()
    {
        // The DataRoot has to exist before _Start, because ConfigStore.Load reads from the
        // overridden root.
        using var temp = new DataRoot();
        // The folder is taken from the file's path, so it holds that one file; the item count of 1
        // asserted below relies on this.
        string folder = Path.GetDirectoryName(temp.File("pics/a.jpg"))!;
        // A folder passed as a start-up argument becomes the File List's current path.
        var window = _Start(temp, [folder]);

        var viewModel = Assert.IsType<MainWindowViewModel>(window.DataContext);
        Assert.All(s_paneHosts, host => Assert.IsAssignableFrom<Control>(window.FindControl<ContentControl>(host)!.Content));
        Assert.Equal(folder, viewModel.FileListViewModel.CurrentPath);
        Assert.Contains("Free", viewModel.StatusHint.ToPlainText());

        // The panes are joined: File List "Add all" fills the Rename List and the status bar count.
        await viewModel.FileListViewModel.AddAllCommand.ExecuteAsync(null);
        // The folder holds one file, so Add all gives one Rename List row and a count of 1.
        Assert.Equal(1, viewModel.ItemCount);
        window.Close();
    }

    [AvaloniaFact]
    public void ABadStartUpArgumentIsAStatusBarWarning()
    {
        using var temp = new DataRoot();
        // An unknown option still yields a window; the option only shows up in the status hint.
        var window = _Start(temp, ["--no-such-option"]);

        Assert.Contains("--no-such-option", ((MainWindowViewModel)window.DataContext!).StatusHint.ToPlainText());
        window.Close();
    }

    [AvaloniaFact]
    public void WindowPaneLayoutAndTheLastFolderComeBackOnTheNextStart()
    {
        using var temp = new DataRoot();
        string folder = Path.GetDirectoryName(temp.File("pics/a.jpg"))!;
        // The first start opens the folder, so the second start, which has no arguments, can only
        // get it back from the saved session.
        var first = _Start(temp, [folder]);
        first.Width = 1000;
        first.GetPaneGrids()[1].ColumnDefinitions[0].Width = new GridLength(3, GridUnitType.Star);
        // Layout and queued jobs run before Close, so the new width and star column are in place
        // when the window closes.
        first.UpdateLayout();
        Dispatcher.UIThread.RunJobs();
        first.Close();

        // No arguments are passed, so the folder asserted below must come from what the first
        // window left in the data root.
        var second = _Start(temp, []);
        Assert.Equal(1000, second.Width);
        Assert.Equal(new GridLength(3, GridUnitType.Star), second.GetPaneGrids()[1].ColumnDefinitions[0].Width);
        Assert.Equal(folder, ((MainWindowViewModel)second.DataContext!).FileListViewModel.CurrentPath);
        second.Close();
    }

    [AvaloniaFact]
    public async Task TheGeoNamesLookupAsksTheAddressWithTheUserNameAndLanguageOfTheSettings()
    {
        using var temp = new DataRoot();
        // A local HttpListener on a free port stands in for the GeoNames service and records the
        // request the lookup sends.
        int port = Metadata.GeoNamesClientTests.FreePort();
        using var listener = new System.Net.HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
        listener.Start();
        // The options are set after Load, because a later Load would replace them;
        // CreateMainWindow then builds the lookup from these values.
        ConfigStore.Load(null);
        (ConfigStore.Options.GeoNamesBaseUrl, ConfigStore.Options.GeoNamesUsername, ConfigStore.Options.GeoNamesLanguage) = ($"http://127.0.0.1:{port}", "tester", "de");
        // CreateMainWindow is called directly, without Show, because only the view model is used.
        var window = UiApp.CreateMainWindow([]);
        var viewModel = (MainWindowViewModel)window.DataContext!;
        await viewModel.RenameListViewModel.AddPathsAsync([temp.File("a.jpg")]);

        // Task.Run keeps the lookup off this thread, which has to stay free to accept the request
        // on the listener.
        var lookup = Task.Run(() => viewModel.RenameListViewModel.List.Items[0].AttachedGeoNamesLookup.FindNearby(48.8584, 2.2945, null, null));
        // The 20-second timeout makes a lookup that never sends a request fail the test instead of
        // hanging it.
        var request = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(20));
        // Closing the response with no body gives the lookup an empty answer, which it reports by
        // throwing; that is awaited below.
        request.Response.Close();

        Assert.Equal("/findNearbyPlaceNameJSON", request.Request.Url!.AbsolutePath);
        Assert.Contains("username=tester&lang=de", request.Request.Url.Query);
        await Assert.ThrowsAnyAsync<Exception>(() => lookup); // the empty answer is no place
        window.Close();
    }

    [AvaloniaFact]
    public void AFilterDraggedFromThePaletteOntoTheChainIsAdded()
    {
        using var temp = new DataRoot();
        var window = _Start(temp, []);
        // The first TreeViewItem is a palette group; expanding it and running jobs creates its
        // entry items.
        var group = window.GetVisualDescendants().OfType<TreeViewItem>().First();
        group.IsExpanded = true;
        Dispatcher.UIThread.RunJobs();
        var entry = group.GetVisualDescendants().OfType<TreeViewItem>().First();
        var steps = window.GetVisualDescendants().OfType<ListBox>().First(list => list.Name == "StepsList");
        // Both points are turned into window coordinates, because the headless mouse events below
        // take positions relative to the window.
        Point from = entry.TranslatePoint(new Point(20, 8), window)!.Value, to = steps.TranslatePoint(new Point(40, 40), window)!.Value;

        window.MouseDown(from, MouseButton.Left);
        // The drag is made of ten moves with the left button held, so step 5 lands halfway, at
        // from + (to - from) * 0.5.
        for (var step = 1; step <= 10; step++)
            window.MouseMove(from + (to - from) * (step / 10.0), RawInputModifiers.LeftMouseButton);
        window.MouseUp(to, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();

        var chain = ((MainWindowViewModel)window.DataContext!).FilterChainViewModel;
        // Assert.Single also checks that the drop added exactly one step.
        Assert.Equal(((FilterPaletteEntry)entry.DataContext!).FilterClass, Assert.Single(chain.Steps).Filter.GetType());
        window.Close();
    }

    /// <summary>
    /// A plain Fact: Program.Run is called directly, and --config with no value after it returns
    /// exit code 1.
    /// </summary>
    [Fact]
    public void ConfigWithoutAValueIsReportedAndExitsWithOne()
    {
        Assert.Equal(1, Program.Run(["--config"]));
    }

    private static MainWindow _Start(DataRoot temp, string[] args)
    {
        // Load(null) reads config from the current data root, so each caller must create its
        // DataRoot first.
        ConfigStore.Load(null);
        // Fails the test before any window is built if the loaded config has update checks on.
        Assert.False(ConfigStore.Update.AutoCheck); // no update check (network) in tests
        var window = UiApp.CreateMainWindow(args);
        window.Show();
        // Draining the queue lets the work queued by Show finish before the test inspects the
        // window.
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    /// <summary>A temporary engine data folder (config, presets, ui-session.json) for one test.</summary>
    private sealed class DataRoot : IDisposable
    {
        private readonly TempFolder _folder = new();

        /// <summary>
        /// The override lasts from construction until Dispose, so all config and session files of
        /// one test go into this folder.
        /// </summary>
        public DataRoot() => EngineDataPaths.RootOverride = _folder.Path;

        public string File(string relative) => _folder.File(relative);

        public void Dispose()
        {
            // The override and ConfigStore are reset before the folder is deleted, so the next
            // test starts with neither.
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
            _folder.Dispose();
        }
    }
}

/// <summary>Tests that set the engine's static data root or ConfigStore run one after another.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class EngineStaticState
{
    /// <summary>
    /// Both UI test classes use this name in their Collection attribute.
    /// </summary>
    public const string Name = "Engine static state";
}
