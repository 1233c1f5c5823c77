using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.Services.FileList;
using Zenterel.App.Ui.ViewModels.FileList;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Engine.Config;
using Zenterel.Engine.ConsoleCommand;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;
using Zenterel.Utils;

namespace Zenterel.App.Ui.ViewModels.ConsoleCommand;

/// <summary>Console-command dialog VM: sources list, Add-mode, caller options, live command preview, live Copy.</summary>
public sealed partial class ConsoleCommandDialogViewModel : ViewModelBase
{
  public const string DirtyChainNote = "Filter Chain has changes that are not in this preset.";
  public const string EmptySourcesPlaceholder = "Add a folder or files.";
  public const string CopyLabel = "Copy";
  public const string CopiedLabel = "Copied";
  public const string CopyTip = "Copy the command";
  public const string CopiedTip = "Copied!";

  /// <summary>Display name → stored chain for dirty-vs-preset detection.</summary>
  private Dictionary<string, FilterChain> _nameToChain;

  private readonly ITextClipboard _clipboard;
  private readonly string _exePath;
  private FilterChain _liveChain;
  private CancellationTokenSource _copiedResetCts;

  public ConsoleCommandDialogViewModel(ConsoleCommandDialogSnapshot snapshot, ITextClipboard clipboard = null)
  {
    ArgumentNullException.ThrowIfNull(snapshot);
    ArgumentNullException.ThrowIfNull(snapshot.Sources);
    ArgumentNullException.ThrowIfNull(snapshot.PresetNames);
    ArgumentNullException.ThrowIfNull(snapshot.PresetNameToChain);
    ArgumentNullException.ThrowIfNull(snapshot.LiveChain);
    ArgumentException.ThrowIfNullOrWhiteSpace(snapshot.ExePath);

    _clipboard = clipboard ?? new DesktopTextClipboard();
    _exePath = snapshot.ExePath.Trim();
    _liveChain = snapshot.LiveChain;
    _nameToChain = new(snapshot.PresetNameToChain, StringComparer.Ordinal);
    PresetNames = [.. snapshot.PresetNames];

    _selectedPresetName = _ResolveSelectedPreset(snapshot.SelectedPresetName, PresetNames);
    _addMode = snapshot.AddMode;
    _includeSubdirs = snapshot.IncludeSubdirs;
    _dryRun = false;
    _confirmEachItem = false;
    _continueOnRenameError = false;
    CanSaveCurrentChain = snapshot.CanSaveCurrentChain;
    FileListSource = snapshot.FileListSource.TrimmedOrNull();
    Sources = [];

    foreach (var src in snapshot.Sources)
      _TryAddSource(src);

    Sources.CollectionChanged += _OnSourcesChanged;
    _Rebuild();
  }

  /// <summary>Capture current shell state into a snapshot. <paramref name="exePath"/> defaults to the sibling <c>mfrc</c> path.</summary>
  public static ConsoleCommandDialogSnapshot Capture(FilterChainViewModel filterChain, FileListViewModel fileList, string? exePath = null)
  {
    ArgumentNullException.ThrowIfNull(filterChain);
    ArgumentNullException.ThrowIfNull(fileList);

    IReadOnlyList<FilterPreset> presets = filterChain.PresetManager.Presets;
    Dictionary<string, FilterChain> nameToChain = presets.ToDictionary(
      preset => preset.Name, preset => preset.Chain, StringComparer.Ordinal);
    string? source = ConsoleCommandSources.FromFileList(
      FileListPath.IsFilesystemFolderPath(fileList.CurrentPath) ? fileList.CurrentPath : null, fileList.Mask);

    return new(
      [.. presets.Select(preset => preset.Name)],
      filterChain.LastLoaded?.Name,
      source == null ? [] : [source],
      ConfigStore.Options.AddMode,
      ConfigStore.Options.AddFolderContents,
      exePath ?? _SiblingMfrcPath(),
      filterChain.ToChain(),
      nameToChain,
      filterChain.Steps.Count > 0,
      source);
  }

  public IReadOnlyList<string> PresetNames { get; private set; }

  public ObservableCollection<string> Sources { get; }

  public bool HasSources => Sources.Count > 0;

  /// <summary>True only when a preset is selected.</summary>
  public bool CanCopy { get; private set; }

  /// <summary>True when the Filter Chain differs from the named preset (whether or not the note is visible).</summary>
  public bool IsChainDirty { get; private set; }

  public string DirtyNote
  {
    get
    {
      if (!IsChainDirty)
        return string.Empty;
      return DirtyChainNote;
    }
  }

  /// <summary>Whether the current chain can be saved as a preset; false disables the command.</summary>
  public bool CanSaveCurrentChain { get; }

  public bool CanRemove => SelectedSource != null;

  /// <summary>FileList source when it is a filesystem path; null for 7z://, file://, and blanks.</summary>
  public string? FileListSource { get; }

  public bool CanUseFileListSource => FileListSource != null;

  /// <summary>Render the Copy button's current label — "Copy" until Copy is clicked, then "Copied" for a short confirmation window, then back to "Copy".</summary>
  public string CopyButtonLabel
  {
    get
    {
      if (!CommandCopied)
        return CopyLabel;
      return CopiedLabel;
    }
  }

  /// <summary>Tooltip paired with <see cref="CopyButtonLabel"/>.</summary>
  public string CopyButtonTip
  {
    get
    {
      if (!CommandCopied)
        return CopyTip;
      return CopiedTip;
    }
  }

  /// <summary>Injected: OS folder picker; returns null when cancelled.</summary>
  public Func<Task<string?>>? PickFolderAsync { get; set; }

  /// <summary>Injected: OS file picker; returns null when cancelled.</summary>
  public Func<Task<IReadOnlyList<string>?>>? PickFilesAsync { get; set; }

  /// <summary>Injected: host handles modal snap + chain-select; returns null when user cancels.</summary>
  public Func<Task<ConsoleCommandSaveResult?>>? SaveCurrentChainAsync { get; set; }

  [ObservableProperty]
  private string? _selectedPresetName;

  [ObservableProperty, NotifyCanExecuteChangedFor(nameof(RemoveSelectedCommand)), NotifyPropertyChangedFor(nameof(CanRemove))]
  private string? _selectedSource;

  [ObservableProperty, NotifyPropertyChangedFor(nameof(AddFilesInside)), NotifyPropertyChangedFor(nameof(AddFolderItself)), NotifyPropertyChangedFor(nameof(CanChangeAddFilesInside)), NotifyPropertyChangedFor(nameof(CanChangeAddFolderItself))]
  private RenameListAddMode _addMode;

  [ObservableProperty]
  private bool _includeSubdirs;

  /// <summary>Preview-only; not a DialogResult field.</summary>
  [ObservableProperty]
  private bool _dryRun;

  /// <summary>Preview-only Run-Mode flag.</summary>
  [ObservableProperty]
  private bool _confirmEachItem;

  /// <summary>Preview-only Run-Mode flag.</summary>
  [ObservableProperty]
  private bool _continueOnRenameError;

  /// <summary>True once Copy has been clicked; drives the bound <see cref="CopyButtonLabel"/>/<see cref="CopyButtonTip"/> until the reset timer clears it.</summary>
  [ObservableProperty, NotifyPropertyChangedFor(nameof(CopyButtonLabel)), NotifyPropertyChangedFor(nameof(CopyButtonTip))]
  private bool _commandCopied;

  /// <summary>Fixed "Copied" feedback window after Copy — short enough to feel immediate, long enough to read without watching the button.</summary>
  private static readonly TimeSpan CopiedFeedbackDuration = TimeSpan.FromMilliseconds(1500);

  partial void OnSelectedPresetNameChanged(string? value) => _Rebuild();

  partial void OnAddModeChanged(RenameListAddMode value) => _Rebuild();

  partial void OnIncludeSubdirsChanged(bool value) => _Rebuild();

  partial void OnDryRunChanged(bool value) => _Rebuild();

  partial void OnConfirmEachItemChanged(bool value) => _Rebuild();

  partial void OnContinueOnRenameErrorChanged(bool value) => _Rebuild();

  private static string _SiblingMfrcPath()
  {
    string? dir = Path.GetDirectoryName(Environment.ProcessPath);
    if (dir.IsBlank())
      dir = AppContext.BaseDirectory;
    return Path.Combine(dir, OperatingSystem.IsWindows() ? "mfrc.exe" : "mfrc");
  }

  /// <summary>Projection of the AddMode files flag; setting it updates AddMode only when the resulting combination is valid.</summary>
  public bool AddFilesInside
  {
    get => AddMode.IncludesFiles();
    set
    {
      RenameListAddMode? next = AddMode.WithIncludes(includesFiles: value);
      if (!next.HasValue)
        return;
      AddMode = next.Value;
    }
  }

  public bool AddFolderItself
  {
    get => AddMode.IncludesFolders();
    set
    {
      RenameListAddMode? next = AddMode.WithIncludes(includesFolders: value);
      if (!next.HasValue)
        return;
      AddMode = next.Value;
    }
  }

  public bool CanChangeAddFilesInside => AddMode.IncludesFolders();

  public bool CanChangeAddFolderItself => AddMode.IncludesFiles();

  [RelayCommand]
  public async Task AddFolderAsync()
  {
    if (PickFolderAsync == null)
      return;
    string? path = await PickFolderAsync().ConfigureAwait(true);
    AddSource(path);
  }

  [RelayCommand]
  public async Task AddFilesAsync()
  {
    if (PickFilesAsync == null)
      return;
    IReadOnlyList<string>? paths = await PickFilesAsync().ConfigureAwait(true);
    if (paths == null)
      return;
    foreach (string path in paths)
      AddSource(path);
  }

  /// <summary>Append <paramref name="path"/> when non-blank and not a case-insensitive duplicate; selects the added item.</summary>
  public bool AddSource(string? path)
  {
    if (!_TryAddSource(path))
      return false;
    SelectedSource = Sources[^1];
    return true;
  }

  /// <summary>Validate save, rebind preset list / our chain snapshot, then select the saved name (assign to notify the host picker).</summary>
  public void ApplySaveResult(ConsoleCommandSaveResult result)
  {
    ArgumentNullException.ThrowIfNull(result);
    ArgumentException.ThrowIfNullOrWhiteSpace(result.Name);
    ArgumentNullException.ThrowIfNull(result.PresetNames);
    ArgumentNullException.ThrowIfNull(result.SavedChain);

    Dictionary<string, FilterChain> oldMap = _nameToChain;
    _liveChain = result.SavedChain;
    _nameToChain = new(StringComparer.Ordinal);

    foreach (string name in result.PresetNames)
    {
      if (string.Equals(name, result.Name, StringComparison.Ordinal))
      {
        _nameToChain[name] = result.SavedChain;
        continue;
      }
      if (oldMap.TryGetValue(name, out FilterChain? prior))
        _nameToChain[name] = prior;
    }

    PresetNames = [.. result.PresetNames];
    OnPropertyChanged(nameof(PresetNames));
    // Assign (not raw field) so the generated -Changed hook rebuilds preview and raises PropertyChanged for the caller.
    SelectedPresetName = result.Name;
    _Rebuild();
  }

  /// <summary>Remove the selected row, then select the last remaining item.</summary>
  [RelayCommand(CanExecute = nameof(CanRemove))]
  public void RemoveSelected()
  {
    if (SelectedSource == null)
      return;

    Sources.Remove(SelectedSource);
    SelectedSource = Sources.Count > 0 ? Sources[^1] : null;
  }

  [RelayCommand(CanExecute = nameof(CanUseFileListSource))]
  public void UseFileListSource()
  {
    if (AddSource(FileListSource))
      return;
    SelectedSource = Sources.FirstOrDefault(existing => string.Equals(existing, FileListSource, StringComparison.OrdinalIgnoreCase));
  }

  [RelayCommand(CanExecute = nameof(CanSaveCurrentChain))]
  public async Task SaveCurrentChain()
  {
    if (SaveCurrentChainAsync == null)
      return;

    ConsoleCommandSaveResult? result = await SaveCurrentChainAsync().ConfigureAwait(true);
    if (result == null)
      return;

    ApplySaveResult(result);
  }

  /// <summary>Write the visible command text to the clipboard; OS only, no execution.</summary>
  [RelayCommand(CanExecute = nameof(CanCopy))]
  public async Task CopyAsync()
  {
    if (!CanCopy)
      return;
    await _clipboard.SetTextAsync(CommandText).ConfigureAwait(true);
    _BeginCopiedFeedback();
  }

  public string CommandText { get; private set; } = string.Empty;

  private void _Rebuild()
  {
    string presetName = SelectedPresetName.TrimmedOrNull() ?? string.Empty;
    CommandText = ConsoleCommandBuilder.Build(new(
      _exePath,
      presetName,
      [.. Sources],
      AddMode,
      IncludeSubdirs,
      DryRun,
      ConfirmEachItem,
      ContinueOnRenameError));
    OnPropertyChanged(nameof(CommandText));

    bool nextCanCopy = presetName.Length > 0;
    if (CanCopy != nextCanCopy)
    {
      CanCopy = nextCanCopy;
      OnPropertyChanged(nameof(CanCopy));
    }
    CopyCommand.NotifyCanExecuteChanged();

    bool nextDirty = _ComputeIsChainDirty(presetName);
    if (IsChainDirty == nextDirty)
      return;
    IsChainDirty = nextDirty;
    OnPropertyChanged(nameof(IsChainDirty));
    OnPropertyChanged(nameof(DirtyNote));
  }

  private bool _ComputeIsChainDirty(string presetName)
  {
    if (presetName.Length == 0)
      return _liveChain.Steps.Count > 0;
    if (!_nameToChain.TryGetValue(presetName, out FilterChain? stored))
      return _liveChain.Steps.Count > 0;
    return !_RunnableStepsMatch(_liveChain, stored);
  }

  /// <summary>Run-relevant equality: same Steps, same order, Enabled + Filter equal.</summary>
  private static bool _RunnableStepsMatch(FilterChain live, FilterChain stored)
  {
    if (live.Steps.Count != stored.Steps.Count)
      return false;
    for (int index = 0; index < live.Steps.Count; index++)
    {
      FilterChainStep a = live.Steps[index];
      FilterChainStep b = stored.Steps[index];
      if (a.Enabled != b.Enabled || !Equals(a.Filter, b.Filter))
        return false;
    }
    return true;
  }

  private static string? _ResolveSelectedPreset(string? preferredName, IReadOnlyList<string> names)
  {
    string? trimmed = preferredName.TrimmedOrNull();
    if (trimmed == null)
      return null;
    if (!names.Contains(trimmed))
      return null;
    return trimmed;
  }

  private bool _TryAddSource(string? path)
  {
    string? trimmed = path.TrimmedOrNull();
    if (trimmed == null)
      return false;
    if (Sources.Any(existing => string.Equals(existing, trimmed, StringComparison.OrdinalIgnoreCase)))
      return false;

    // _OnSourcesChanged raises HasSources and rebuilds the preview.
    Sources.Add(trimmed);
    return true;
  }

  /// <summary>Raise HasSources and rebuild the preview whenever the sources change.</summary>
  private void _OnSourcesChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    OnPropertyChanged(nameof(HasSources));
    _Rebuild();
  }

  private void _BeginCopiedFeedback()
  {
    _copiedResetCts?.Cancel();
    _copiedResetCts?.Dispose();
    CancellationTokenSource cts = new();
    _copiedResetCts = cts;
    CommandCopied = true;
    _ClearCopiedAfterDelayAsync(cts);
  }

  private async Task _ClearCopiedAfterDelayAsync(CancellationTokenSource cts)
  {
    try
    {
      await Task.Delay(CopiedFeedbackDuration, cts.Token).ConfigureAwait(true);
      CommandCopied = false;
    }
    catch (OperationCanceledException)
    {
      // A newer Copy restarted the timer — leave the flag where that newer copy set it.
    }
    finally
    {
      if (_copiedResetCts == cts)
      {
        _copiedResetCts = null;
        cts.Dispose();
      }
    }
  }
}
