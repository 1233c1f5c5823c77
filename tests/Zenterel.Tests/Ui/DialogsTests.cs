/*
 * Drives the application's dialogs in a headless Avalonia session. Most tests point
 * EngineDataPaths.RootOverride at a temp folder, load ConfigStore, start the main window through
 * _StartMainWindow, run a command and pump the UI dispatcher so the dialog opens as an owned
 * window, then act on the dialog and check saved config or model state. Each finally clears the
 * override and resets ConfigStore, because both are static and shared; xUnit runs the tests of one
 * collection one at a time for the same reason. Other tests build a dialog's view model directly,
 * with FakeClipboard, callbacks that answer at once, or a local HttpListener serving the update
 * feed.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;

using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.Services.Shell;
using Zenterel.App.Ui.Services.Update;
using Zenterel.App.Ui.ViewModels.About;
using Zenterel.App.Ui.ViewModels.ConsoleCommand;
using Zenterel.App.Ui.ViewModels.LogDialog;
using Zenterel.App.Ui.ViewModels.MainWindow;
using Zenterel.App.Ui.ViewModels.Migration;
using Zenterel.App.Ui.ViewModels.Options;
using Zenterel.App.Ui.ViewModels.Update;
using Zenterel.App.Ui.Views.About;
using Zenterel.App.Ui.Views.ConsoleCommand;
using Zenterel.App.Ui.Views.Controls;
using Zenterel.App.Ui.Views.LogDialog;
using Zenterel.App.Ui.Views.Migration;
using Zenterel.App.Ui.Views.Options;
using Zenterel.App.Ui.Views.Update;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;
using Zenterel.Engine.Config;
using Zenterel.Engine.License;
using Zenterel.Engine.Migration;
using Zenterel.Engine.Presets;
using Zenterel.Engine.RenameList;
using Zenterel.Tests.Engine;

using UiApp = Zenterel.App.Ui.App;
using MainWindow = Zenterel.App.Ui.Views.MainWindow.MainWindow;

namespace Zenterel.Tests.Ui;

/// <summary>The dialogs: each opens from the main window's command and does what its view promises.</summary>
[Collection(EngineStaticState.Name)]
public class DialogsTests
{
    [AvaloniaFact]
    public void AboutOpensFromHelpAboutWithVersionLicenceStateAndItsLicenceLink()
    {
        using var temp = new TempFolder();
        // The engine now reads and writes config and data under the temp folder; this is static,
        // so finally must set it back to null.
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            ConfigStore.Load(null);
            var window = UiApp.CreateMainWindow([]);
            window.Show();
            var viewModel = (MainWindowViewModel)window.DataContext!;
            // Dialogs take their owner from this callback, which is how they show up in
            // window.OwnedWindows.
            viewModel.DialogOwner = () => window;

            viewModel.ShowAboutCommand.Execute(null);
            // Runs the work the command queued on the dispatcher, such as opening the dialog,
            // before the assertions look for it.
            Dispatcher.UIThread.RunJobs();

            var about = Assert.IsType<AboutDialog>(Assert.Single(window.OwnedWindows));
            var aboutModel = Assert.IsType<AboutDialogViewModel>(about.DataContext);
            // The version must start with two dot-separated numbers, such as "8.1".
            Assert.Matches(@"^\d+\.\d+", aboutModel.Version);
            Assert.Equal(LicenseTierText.GetLicenseStatusNotice(viewModel.LicenseService.Entitlement), aboutModel.LicenseStatusText);
            // The temp folder has no licence, so the action offers to unlock Pro.
            Assert.Equal("Unlock Pro…", aboutModel.LicenseActionText);

            aboutModel.LicenseActionCommand.Execute(null); // opens Unlock Pro on top
            Dispatcher.UIThread.RunJobs();
            // Contains rather than Single, because About is still open beneath it.
            Assert.Contains(window.OwnedWindows, w => w is UnlockProDialog);
            window.Close();
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            // Drops the loaded config so the next test starts from a fresh load.
            ConfigStore.Reset();
        }
    }

    [AvaloniaFact]
    public async Task UnlockProRefusesALicenceFileWithABrokenSealAndCopiesTheMachineCode()
    {
        using var temp = new TempFolder();
        // A service over the temp folder with a fixed machine id; RefreshEntitlement reads its
        // current state before the dialog is built.
        using var service = new LicenseService(temp.Path, MachineCodeProvider.FromHardwareId("test-machine"), LicensePublicKey.CreateVerifier());
        service.RefreshEntitlement();
        string file = temp.File("zenterel8.license.txt.in");
        // A licence file in the expected field layout whose code the test expects verification to
        // refuse.
        File.WriteAllText(file, "Name: Test User\nSeats: 1\nExpires: never\nLicense Code: AQIDBAUGBwgJCgsMDQ4PEBESExQVFhcYGRobHB0eHw==\n---\n");
        var clipboard = new FakeClipboard();
        // The picker callback returns this file, so no file dialog opens.
        var viewModel = new UnlockProDialogViewModel(service, new LinuxFileShellOpener(), clipboard, pickLicenseFileAsync: () => Task.FromResult<string?>(file));
        var dialog = new UnlockProDialog(viewModel);
        dialog.Show();
        // The copy/check icons and the help bulb come from the application's resources.
        var icons = dialog.FindControl<Button>("CopyMachineCodeButton")!.GetVisualDescendants().Where(c => c.GetType() == typeof(TemplatedControl)).ToList();
        Assert.Equal(2, icons.Count);
        Assert.All(icons, icon => Assert.NotNull(((TemplatedControl)icon).Template));
        // The help bulb is the one Path whose parent is a Canvas; its Data must have been set.
        Assert.NotNull(dialog.GetVisualDescendants().OfType<Avalonia.Controls.Shapes.Path>().Single(path => path.Parent is Canvas).Data);

        await viewModel.OpenLicenseFileCommand.ExecuteAsync(null);
        // A refused file leaves the user non-Pro, copies nothing to LicenseFilePath and does not
        // count as accepted.
        Assert.Equal(UnlockProDialogViewModel.NotAcceptedMessage, viewModel.ErrorMessage);
        Assert.False(service.Entitlement.IsPro);
        Assert.False(File.Exists(service.LicenseFilePath));
        Assert.False(dialog.LicenseWasAccepted);

        await viewModel.CopyMachineCodeCommand.ExecuteAsync(null);
        // Copying puts the machine code on the clipboard and sets MachineCodeCopied.
        Assert.Equal(service.MachineCode, clipboard.Text);
        Assert.True(viewModel.MachineCodeCopied);
        dialog.Close();
    }

    [AvaloniaFact]
    public void OptionsOkSavesEveryChangedOptionAndTheyAreReadBackAfterARestart()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            ConfigStore.Load(null);
            // Suppressed beforehand so ResetConfirmations has something to clear.
            ConfigStore.Options.SuppressedConfirmations.Add(ConfirmationKind.DeletePreset);
            var (window, viewModel) = _StartMainWindow();

            viewModel.ShowOptionsCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();
            var dialog = Assert.IsType<OptionsDialog>(Assert.Single(window.OwnedWindows));
            var options = Assert.IsType<OptionsDialogViewModel>(dialog.DataContext);
            Assert.False(Avalonia.LogicalTree.LogicalExtensions.GetLogicalAncestors(dialog.FindControl<TextBlock>("ExplorerContextMenuStatusText")!).OfType<FieldsetGroup>().First().IsVisible); // hidden off Windows
            options.UiScalePercent = 125;
            // Setting 125 brings up the note that the scale takes effect after a restart.
            Assert.True(options.ShowUiScaleRestartNote);
            // Saved trimmed, as the check after the reload shows.
            options.GeoNamesUsername = " someone ";
            options.GeoNamesLanguage = "de";
            options.RenameLogRetentionMode = RenameLogRetentionMode.Limited;
            options.RenameLogLimitedCount = 5;
            options.AddFolderItself = true;
            options.AddFilesInside = false;
            Assert.False(options.CanChangeAddFolderItself); // one of the two stays ticked
            options.ResetConfirmationsCommand.Execute(null);
            // Raises Click on the footer's Accept button as a user would; pressing OK is what
            // saves the options.
            dialog.FindControl<ModalOkCancelFooter>("Footer")!.AcceptButton.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();
            window.Close();

            ConfigStore.Load(null); // what the next start reads
            Assert.Equal(125, ConfigStore.Options.UiScalePercent);
            Assert.Equal("someone", ConfigStore.Options.GeoNamesUsername);
            Assert.Equal("de", ConfigStore.Options.GeoNamesLanguage);
            // The dialog's retention mode and the stored retention are separate enums; Limited
            // maps to Limited, with the count of 5 kept.
            Assert.Equal(RenameLogRetention.Limited, ConfigStore.Options.RenameLogRetention);
            Assert.Equal(5, ConfigStore.Options.RenameLogLimitedCount);
            Assert.Equal(RenameListAddMode.FilesOnly, ConfigStore.Options.AddMode);
            Assert.Empty(ConfigStore.Options.SuppressedConfirmations);
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }

    [AvaloniaFact]
    public async Task RenameLogListsARunShowsItsDetailsAndErasesIt()
    {
        using var temp = new TempFolder();
        string renamed = temp.File("files/new.txt");
        string original = Path.Combine(Path.GetDirectoryName(renamed)!, "old.txt");
        // Log files go under temp/log, with retention read from the callback, here Unlimited.
        var log = new RenameLog(Path.Combine(temp.Path, "log"), () => (RenameLogRetention.Unlimited, 10));
        // One run that renamed files/old.txt to files/new.txt under the preset "My preset".
        log.Write(new RenameRun(DateTime.Now, "My preset", [new RenameRunEntry(original, renamed, false, [])]));
        // The confirm callback answers yes, so Erase goes ahead without a dialog.
        var viewModel = new RenameLogDialogViewModel(log, (_, _) => Task.FromResult(true));
        var dialog = new RenameLogDialog(viewModel);
        dialog.Show();

        var item = Assert.Single(viewModel.Logs);
        // The summary is the entry count, then "item(s) ·", then the preset name.
        Assert.Equal("1 item(s) · My preset", item.Summary);
        Assert.Contains("new.txt", viewModel.DetailsText);

        await viewModel.EraseCommand.ExecuteAsync(null);
        Assert.Empty(viewModel.Logs);
        // Erasing empties both the dialog's list and what the log holds.
        Assert.Empty(log.List());
        dialog.Close();
    }

    [AvaloniaFact]
    public async Task PrepareUndoFromTheFileMenuReplacesTheRenameListClearsTheChainAndGoPutsTheNameBack()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            ConfigStore.Load(null);
            string renamed = temp.File("files/new.txt");
            string original = Path.Combine(Path.GetDirectoryName(renamed)!, "old.txt");
            var (window, main) = _StartMainWindow();
            // Written to the main window's own log, so the dialog opened from the menu lists this
            // run.
            main.RenameListViewModel.Log.Write(new RenameRun(DateTime.Now, null, [new RenameRunEntry(original, renamed, false, [])]));
            main.FilterChainViewModel.AddStep(new UpperNameTestFilter());
            // A filter step and an unrelated file, so the test can see both replaced by the undo.
            await main.RenameListViewModel.AddPathsAsync([temp.File("files/other.txt")]);

            main.ShowRenameLogCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();
            var dialog = Assert.IsType<RenameLogDialog>(Assert.Single(window.OwnedWindows));
            ((RenameLogDialogViewModel)dialog.DataContext!).PrepareUndoCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();
            // A predicate picks the confirm dialog, since the log dialog is also still open.
            var confirm = Assert.IsType<Zenterel.App.Ui.Views.ConfirmDialog>(Assert.Single(window.OwnedWindows, w => w is Zenterel.App.Ui.Views.ConfirmDialog));
            var controls = Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants(confirm).ToList();
            // Unticked before Accept, so the UndoRename confirmation is turned off and saved.
            controls.OfType<CheckBox>().Single(c => c.Name == "KeepShowingCheckBox").IsChecked = false;
            controls.OfType<Button>().First(b => b.Name == "AcceptButton").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();

            ConfigStore.Load(null); // "Keep showing" cleared: saved, and not asked again
            Assert.False(ConfirmationPolicy.ShouldConfirm(ConfirmationKind.UndoRename));
            Assert.Empty(main.FilterChainViewModel.Steps);
            var row = Assert.Single(main.RenameListViewModel.Items);
            // The row reverses the run: the current name new.txt becomes old.txt.
            Assert.Equal(("new.txt", "old.txt"), (row.OriginalName, row.NewName));
            Assert.True(File.Exists(renamed)); // nothing is renamed before GO
            // GO does the rename back on disk.
            await main.RenameListViewModel.GoAsync();
            Assert.True(File.Exists(original));
            window.Close();
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }

    [AvaloniaFact]
    public async Task CommandLineOpensFromFileMenuAndCopiesTheMfrcCommandForAPresetAndAFolder()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            ConfigStore.Load(null);
            var (window, main) = _StartMainWindow();
            // A preset with an empty chain, only so "Tidy" can be chosen.
            main.PresetManager.Upsert(new FilterPreset("Tidy", new FilterChain([])));
            main.ShowConsoleCommandCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();
            // Checks only that the menu opens the dialog; the rest uses a view model built with a
            // fake clipboard and folder picker.
            Assert.IsType<ConsoleCommandDialog>(Assert.Single(window.OwnedWindows));

            var clipboard = new FakeClipboard();
            // Capture takes the current chain and file list from the main window as the dialog's
            // starting state.
            var viewModel = new ConsoleCommandDialogViewModel(ConsoleCommandDialogViewModel.Capture(main.FilterChainViewModel, main.FileListViewModel), clipboard)
            {
                PickFolderAsync = () => Task.FromResult<string?>(temp.Path),
            };
            // Emptied so the folder picked next is the only source.
            viewModel.Sources.Clear();
            await viewModel.AddFolderCommand.ExecuteAsync(null);
            Assert.False(viewModel.CanCopy); // no preset chosen yet
            viewModel.SelectedPresetName = "Tidy";
            Assert.True(viewModel.CanCopy);
            await viewModel.CopyCommand.ExecuteAsync(null);

            // The copied text is the shown command, with the tool name, the preset and the folder
            // in it.
            Assert.Equal(viewModel.CommandText, clipboard.Text);
            Assert.Contains("mfrc", clipboard.Text);
            Assert.Contains("Tidy", clipboard.Text);
            Assert.Contains(temp.Path, clipboard.Text);
            window.Close();
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }

    [AvaloniaFact]
    public async Task CheckForUpdatesAgainstTheStandInFeedSaysAvailableUpToDateOrFailed()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        // A free loopback port for the listener that serves the update feed.
        int port = _FreePort();
        using var feed = new System.Net.HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
        feed.Start();
        string version = "99.0.0";
        // Answers each request with JSON whose latest and latestStable are both the value of
        // version at that moment, so changing version changes the next answer.
        _ = Task.Run(async () =>
        {
            while (feed.IsListening)
            {
                var context = await feed.GetContextAsync();
                byte[] body = System.Text.Encoding.UTF8.GetBytes($"{{\"latest\": \"{version}\", \"latestStable\": \"{version}\"}}");
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        try
        {
            ConfigStore.Load(null);
            // Update checks now go to the local listener.
            ConfigStore.Update.FeedUrl = $"http://127.0.0.1:{port}/update.json";
            var (window, main) = _StartMainWindow();

            // Stops pumping once a dialog opens, since the check may still be waiting on that
            // dialog.
            await _RunUntilDoneAsync(main.CheckForUpdatesCommand.ExecuteAsync(null), () => window.OwnedWindows.Count > 0);
            Assert.Contains("99.0.0 is available", main.StatusHint.ToPlainText());
            // Closing with Skip records 99.0.0 as the skipped version.
            Assert.IsType<UpdateAvailableDialog>(Assert.Single(window.OwnedWindows)).Close(UpdateAvailableDialogResult.Skip);
            Dispatcher.UIThread.RunJobs();
            Assert.Equal("99.0.0", ConfigStore.Update.SkippedVersion);

            // The feed now reports the running version, so the check finds nothing newer.
            version = AboutDialogViewModel.CurrentVersion;
            await _RunUntilDoneAsync(main.CheckForUpdatesCommand.ExecuteAsync(null), () => false);
            Assert.Contains("up to date", main.StatusHint.ToPlainText());

            // With the listener stopped the request fails, and the status says so.
            feed.Stop();
            await _RunUntilDoneAsync(main.CheckForUpdatesCommand.ExecuteAsync(null), () => false);
            Assert.Contains("failed", main.StatusHint.ToPlainText());
            window.Close();
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }

    [AvaloniaFact]
    public async Task ChocolateyUpdateCopyPutsTheCommandOnTheClipboardAndShowsTheTickInPlaceOfTheCopyIcon()
    {
        var clipboard = new FakeClipboard();
        var viewModel = new UpdateAvailableDialogViewModel(InstallBucket.Chocolatey, "1.0.0", "2.0.0", new LinuxFileShellOpener(), clipboard);
        var dialog = new UpdateAvailableDialog(viewModel);
        dialog.Show();

        await viewModel.CopyCommand.ExecuteAsync(null);
        Dispatcher.UIThread.RunJobs();
        // Where is lazy: the icons are collected when the assertion below reads them.
        var icons = dialog.FindControl<Button>("CopyCommandButton")!.GetVisualDescendants().Where(c => c.GetType() == typeof(TemplatedControl));
        Assert.Equal(UpdateAvailableDialogViewModel.ChocolateyUpgradeCommand, clipboard.Text);
        // After copying, the copy icon is hidden and the tick beside it is shown.
        Assert.Equal([false, true], icons.Select(icon => icon.IsVisible));
        dialog.Close();
    }

    private static int _FreePort()
    {
        // Port 0 makes the system pick a free port, which is read back and then released.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Pumps the UI thread until the task ends or <paramref name="stop"/> says a dialog is up.</summary>
    private static async Task _RunUntilDoneAsync(Task task, Func<bool> stop)
    {
        // At most 500 rounds of 10 ms, about five seconds; on timeout it returns without throwing
        // and the caller's assertions decide.
        for (int i = 0; i < 500 && !task.IsCompleted && !stop(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(10);
        }
    }

    [AvaloniaFact]
    public void PreviousVersionImportOfferImportsThePresetsAndTheResultDialogShowsTheSummaryAndNotes()
    {
        using var temp = new TempFolder();
        // A version-7 preset in the folder the probe reads, with a replacer filter and a FreeDb
        // filter.
        temp.File("Zenterel 7/Tidy.mps", """
            <Preset>
              <Filter Type="ReplacerFilter"><State><SearchString>--</SearchString><ReplaceString> </ReplaceString></State></Filter>
              <Filter Type="FreeDbFilter"><State /></Filter>
            </Preset>
            """);
        var presets = new PresetManager(Path.Combine(temp.Path, "presets"));
        // Probe inspects that folder, and the offer view model is built from what it found.
        var offer = new ImportZenterel7MigrationDialogViewModel(Zenterel7UserDataProbe.Probe(Path.Combine(temp.Path, "Zenterel 7")));
        var offerDialog = new ImportZenterel7MigrationDialog(offer);
        // The offer dialog is only shown and closed; the import is then called on its view model
        // directly.
        offerDialog.Show();
        offerDialog.Close();

        Zenterel7MigrationResult result = offer.Import(presets);
        var display = ImportZenterel7ResultDisplay.From(result);
        var resultDialog = new ImportZenterel7ResultDialog(display);
        resultDialog.Show();

        Assert.True(presets.NameToPreset.ContainsKey("Tidy"));
        Assert.NotEmpty(display.SummaryLines);
        Assert.True(display.HasNotes);
        // The notes come in one group, belonging to the imported preset Tidy.
        Assert.Equal("Tidy", Assert.Single(display.NoteGroups).PresetName);
        resultDialog.Close();
    }

    [AvaloniaFact]
    public void PresetsOpensFromTheFiltersMenuAndLoadsTheSelectedPresetIntoTheChain()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            ConfigStore.Load(null);
            var (window, main) = _StartMainWindow();
            var preset = new FilterPreset("Tidy", TempFolder.Chain(new UpperNameTestFilter()));
            main.PresetManager.Upsert(preset);

            main.ShowPresetsCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();
            var dialog = Assert.IsType<Zenterel.App.Ui.Views.Presets.PresetsDialog>(Assert.Single(window.OwnedWindows));
            // Loads the dialog's selected preset into the chain; the dialog closes, as the empty
            // OwnedWindows below shows.
            dialog.LoadSelected();
            Dispatcher.UIThread.RunJobs();

            // The chain remembers the very preset instance it loaded.
            Assert.Same(preset, main.FilterChainViewModel.LastLoaded);
            Assert.Single(main.FilterChainViewModel.Steps);
            Assert.Empty(window.OwnedWindows);
            window.Close();
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }

    [AvaloniaFact]
    public void ResetConfigurationAsksFirstThenSavesTheDefaults()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            ConfigStore.Load(null);
            // A non-default value, so the reset has something to overwrite.
            ConfigStore.Options.GeoNamesUsername = "someone";
            var (window, main) = _StartMainWindow();

            main.ResetConfigurationCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();
            var confirm = Assert.IsType<Zenterel.App.Ui.Views.ConfirmDialog>(Assert.Single(window.OwnedWindows));
            Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants(confirm).OfType<Button>().First(b => b.Name == "AcceptButton")
                .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();

            ConfigStore.Load(null);
            // After the reload the username is back to its default, empty.
            Assert.Equal("", ConfigStore.Options.GeoNamesUsername);
            window.Close();
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }

    [Fact]
    public void GeneratedRenameScriptRenamesWhenRunByTheShell()
    {
        using var temp = new TempFolder();
        // An apostrophe in the source and a $ in the target check that the script quotes names so
        // the shell neither ends a string early nor expands a variable.
        string from = temp.File("it's a.txt");
        string to = Path.Combine(temp.Path, "b $x.txt");
        string script = Path.Combine(temp.Path, "rename.sh");
        File.WriteAllLines(script, MainWindowViewModel.BuildRenameScript([(from, to)], windows: false));

        // Runs the script with /bin/sh, so this test needs a POSIX shell.
        using var shell = System.Diagnostics.Process.Start("/bin/sh", [script])!;
        shell.WaitForExit();

        Assert.True(File.Exists(to));
        Assert.False(File.Exists(from));
    }

    [AvaloniaFact]
    public async Task GenerateRenameScriptPastTheFreeCapShowsTheCapDialogAndWritesNothing()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            ConfigStore.Load(null);
            var (window, main) = _StartMainWindow();
            main.FilterChainViewModel.AddStep(new UpperNameTestFilter());
            // Twenty-one files in the list with a filter step, enough to pass the free cap.
            await main.RenameListViewModel.AddPathsAsync([.. Enumerable.Range(1, 21).Select(i => temp.File($"files/f{i}.txt"))]);
            int capShown = 0;
            // Counts how often the cap dialog is asked for and dismisses it, so no real dialog
            // opens.
            main.RenameListViewModel.ShowFreeGoCapAsync = () =>
            {
                capShown++;
                return Task.FromResult(FreeGoCapChoice.Dismiss);
            };

            await main.GenerateRenameScriptCommand.ExecuteAsync(null);

            // The cap was shown once, the status names the 21 requested, and no other dialog such
            // as a save picker opened.
            Assert.Equal(1, capShown);
            Assert.Contains("21 were asked", main.RenameListViewModel.StatusText);
            Assert.Empty(window.OwnedWindows);
            window.Close();
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }

    [AvaloniaFact]
    public void ImportSamplesFromThePresetsDialogAddsTheChosenSampleAndKeepsAnExistingName()
    {
        using var temp = new TempFolder();
        EngineDataPaths.RootOverride = temp.Path;
        try
        {
            ConfigStore.Load(null);
            var (window, main) = _StartMainWindow();
            // Same name as a sample but a different chain, to show the import keeps the existing
            // preset.
            var existing = new FilterPreset("Sample - Capitalize words", TempFolder.Chain(new UpperNameTestFilter()));
            main.PresetManager.Upsert(existing);
            main.ShowPresetsCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();
            var presets = Assert.IsType<Zenterel.App.Ui.Views.Presets.PresetsDialog>(Assert.Single(window.OwnedWindows));

            Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants(presets).OfType<Button>().Single(b => b.Name == "ImportSamplesButton").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();
            // The import dialog is owned by the presets dialog, not by the main window.
            var dialog = Assert.IsType<Zenterel.App.Ui.Views.Presets.ImportSamplePresetsDialog>(Assert.Single(presets.OwnedWindows));
            var samples = Assert.IsType<Zenterel.App.Ui.ViewModels.Presets.ImportSamplePresetsDialogViewModel>(dialog.DataContext);
            samples.Samples.Single(s => s.Name == "Sample - Capitalize words").IsSelected = true;
            samples.Samples.Single(s => s.Name == "Sample - Lower-case names").IsSelected = true;
            dialog.FindControl<ModalOkCancelFooter>("Footer")!.AcceptButton.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();

            // The same instance as before, so the existing preset was not replaced.
            Assert.Same(existing, main.PresetManager.NameToPreset["Sample - Capitalize words"]);
            var imported = main.PresetManager.NameToPreset["Sample - Lower-case names"];
            // The imported sample has a single LettersCase step and is saved to its preset file.
            Assert.Equal("LettersCase", Assert.Single(imported.Chain.Steps).Filter.Type);
            Assert.True(File.Exists(main.PresetManager.FilePathFor(imported.Name)));
            // A sample that was not ticked is not imported.
            Assert.False(main.PresetManager.NameToPreset.ContainsKey("Sample - Tidy names"));
            presets.Close();
            window.Close();
        }
        finally
        {
            EngineDataPaths.RootOverride = null;
            ConfigStore.Reset();
        }
    }

    private static (MainWindow Window, MainWindowViewModel ViewModel) _StartMainWindow()
    {
        // Starts the main window with no arguments and sets DialogOwner so dialogs open owned by
        // it.
        var window = UiApp.CreateMainWindow([]);
        window.Show();
        var viewModel = (MainWindowViewModel)window.DataContext!;
        viewModel.DialogOwner = () => window;
        return (window, viewModel);
    }

    /// <summary>
    /// Keeps the last text set so tests can read what would have been copied.
    /// </summary>
    private sealed class FakeClipboard : ITextClipboard
    {
        public string? Text { get; private set; }

        public Task SetTextAsync(string text)
        {
            Text = text;
            return Task.CompletedTask;
        }
    }
}
