/*
 * Computes a file hash for a rename item at most once per algorithm, caching either the hex string
 * or the failure in a load record on the item.
 */
using Zenterel.Metadata.Hash;
using Zenterel.Models.Rename;
using Zenterel.Utils;

namespace Zenterel.Filters;

internal static class RenameItemFileHashExtensions
{
    internal static string EnsureFileHashLoaded(this RenameItem item, FileHashAlgorithm algorithm)
    {
        System.ArgumentNullException.ThrowIfNull(item);

        // The record is keyed by the algorithm's keyword, so each algorithm has its own cache
        // slot.
        var load = item.GetFileHashLoad(FileHashAlgorithms.ToKeyword(algorithm));

        // Later calls replay the first outcome, rethrowing a recorded error with its original
        // stack trace or returning the cached hex.
        if (load.Attempted)
        {
            if (load.Error is { } previous)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(previous).Throw();
            }

            return load.Hex ?? throw new System.Diagnostics.UnreachableException();
        }

        // Marked before computing, so a failed hash is not retried.
        load.Attempted = true;

        try
        {
            // Rejected inside the try, so the directory error is recorded and replayed like a read
            // failure.
            if (FilesystemAttributes.IsDirectory(item.Original.Attributes))
            {
                throw new System.InvalidOperationException(
                    "Cannot compute a file hash for a directory.");
            }

            string hex = FileHashReader.Compute(item.Original.FullPath, algorithm);
            load.Hex = hex;
            return hex;
        }
        catch (System.Exception error)
            when (error is System.InvalidOperationException
                or System.ArgumentException
                or System.IO.IOException
                or System.UnauthorizedAccessException)
        {
            // Only the four filtered exception types are stored; any other exception leaves Error
            // unset.
            load.Error = error;
            throw;
        }
    }
}
