/*
 * Wraps Avalonia's storage-provider open-file dialog so callers get plain local file-system paths
 * instead of storage items. The Visual overloads resolve the window's TopLevel and its
 * StorageProvider, return an empty result (null or an empty list) when there is none, and
 * otherwise defer to the IStorageProvider overloads. Both of those funnel into one private worker
 * that differs only in whether multi-select is allowed. The worker validates the options, builds
 * the type filter, shows the dialog and keeps only items that map to a non-blank local path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace Zenterel.App.Ui.Services;

/// <summary>
/// Native open-file picker for menu commands that import local files.
/// </summary>
public static class FileOpenPicker
{
    /// <summary>Shows the native open-file dialog when a <see cref="TopLevel"/> storage provider is available.</summary>
    public static Task<string?> PickOpenFileAsync(
        Visual visual,
        OpenFilePickOptions options,
        CancellationToken cancellationToken = default
    )
    {
        ArgumentNullException.ThrowIfNull(visual);

        // A visual not attached to a window has no TopLevel, so the null-conditional falls through
        // to the null result instead of throwing.
        var topLevel = TopLevel.GetTopLevel(visual);
        var storage = topLevel?.StorageProvider;
        return storage == null
            ? Task.FromResult<string?>(null)
            : PickOpenFileAsync(storage, options, cancellationToken);
    }

    /// <summary>
    /// Opens the native dialog and returns the selected file's local path, or null when cancelled.
    /// </summary>
    public static async Task<string?> PickOpenFileAsync(
        IStorageProvider storage,
        OpenFilePickOptions options,
        CancellationToken cancellationToken = default
    )
    {
        // Even with multi-select off the dialog returns a list, and items without a local path are
        // filtered out, so the result can be null even though the user picked something.
        IReadOnlyList<string> paths = await _PickLocalPathsAsync(
                storage,
                options,
                allowMultiple: false,
                cancellationToken
            )
            .ConfigureAwait(true);
        return paths.Count == 0 ? null : paths[0];
    }

    /// <summary>Shows the native open-file dialog and returns selected local paths, possibly empty.</summary>
    public static Task<IReadOnlyList<string>> PickOpenFilesAsync(
        Visual visual,
        OpenFilePickOptions options,
        CancellationToken cancellationToken = default
    )
    {
        ArgumentNullException.ThrowIfNull(visual);

        var topLevel = TopLevel.GetTopLevel(visual);
        IStorageProvider? storage = topLevel?.StorageProvider;
        return storage == null
            ? Task.FromResult<IReadOnlyList<string>>(Array.Empty<string>())
            : PickOpenFilesAsync(storage, options, cancellationToken);
    }

    /// <summary>Opens the native dialog supporting multi-select, returning paths in selection order.</summary>
    public static Task<IReadOnlyList<string>> PickOpenFilesAsync(
        IStorageProvider storage,
        OpenFilePickOptions options,
        CancellationToken cancellationToken = default
    )
    {
        return _PickLocalPathsAsync(storage, options, allowMultiple: true, cancellationToken);
    }

    /// <summary>
    /// Shared worker for both entry points, so a blank Title throws ArgumentException before any
    /// dialog appears. A token that is already cancelled returns an empty list without showing the
    /// dialog, but the token is not passed to the dialog, so cancelling after it opens has no
    /// effect here.
    /// </summary>
    private static async Task<IReadOnlyList<string>> _PickLocalPathsAsync(
        IStorageProvider storage,
        OpenFilePickOptions options,
        bool allowMultiple,
        CancellationToken cancellationToken
    )
    {
        ArgumentNullException.ThrowIfNull(storage);
        ArgumentNullException.ThrowIfNull(options);
        ArgumentException.ThrowIfNullOrWhiteSpace(options.Title);

        if (cancellationToken.IsCancellationRequested)
        {
            return Array.Empty<string>();
        }

        // ConfigureAwait(true) resumes on the captured context, normally the UI thread, so code
        // after the await can touch Avalonia objects.
        var picked = await storage
            .OpenFilePickerAsync(
                new FilePickerOpenOptions
                {
                    Title = options.Title,
                    AllowMultiple = allowMultiple,
                    FileTypeFilter = _BuildFileTypeFilter(options),
                }
            )
            .ConfigureAwait(true);

        if (picked.Count == 0)
        {
            return Array.Empty<string>();
        }

        var paths = new List<string>();
        // Items whose TryGetLocalPath gives null or blank are dropped rather than failing, so the
        // list may be shorter than the selection while keeping the picked order.
        foreach (var file in picked)
        {
            var localPath = file.TryGetLocalPath();
            if (!string.IsNullOrWhiteSpace(localPath))
            {
                paths.Add(localPath);
            }
        }

        return paths;
    }

    /// <summary>
    /// Builds the dialog's type dropdown: each custom group in order, then a trailing "All files"
    /// entry matching *.*; with null or empty FileTypes only "All files" is offered. For example,
    /// two groups give a three-element array, with indices 0 and 1 custom and index 2 "All files".
    /// A group with a blank name or no patterns throws ArgumentException, which aborts the pick
    /// before the dialog opens.
    /// </summary>
    private static FilePickerFileType[] _BuildFileTypeFilter(OpenFilePickOptions options)
    {
        var customGroups = options.FileTypes;
        if (customGroups is { Count: > 0 })
        {
            // One extra slot is reserved for the catch-all filter, written at filters[^1] after
            // the loop.
            var filters = new FilePickerFileType[customGroups.Count + 1];
            for (var i = 0; i < customGroups.Count; i++)
            {
                var type = customGroups[i];
                ArgumentException.ThrowIfNullOrWhiteSpace(type.Name);
                if (type.Patterns is not { Count: > 0 })
                {
                    throw new ArgumentException(
                        $"Open file type '{type.Name}' requires at least one pattern.",
                        nameof(options)
                    );
                }

                filters[i] = new FilePickerFileType(type.Name) { Patterns = type.Patterns };
            }

            filters[^1] = new FilePickerFileType("All files") { Patterns = new[] { "*.*" } };
            return filters;
        }

        return
        [
            new FilePickerFileType("All files") { Patterns = new[] { "*.*" } },
        ];
    }
}
