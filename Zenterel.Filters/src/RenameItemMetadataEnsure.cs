using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;
using Zenterel.Utils;

namespace Zenterel.Filters;

/// <summary>
/// Loads one metadata bucket of a rename item at most once: a later call returns at once, or rethrows the error
/// the first attempt stored. Directories are refused with <c>directoryMessage</c>.
/// </summary>
internal static class RenameItemMetadataEnsure
{
    internal static void EnsureLoaded(RenameItem item, RenameListMetadataRequirement bucket, string directoryMessage, Action load)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(load);
        RenameListMetadataBuckets.RequireSingle(bucket);

        if (item.WasMetadataLoadAttempted(bucket))
        {
            if (item.GetMetadataLoadError(bucket) is { } previous)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(previous).Throw();
            }

            return;
        }

        // Marked before loading, so a failing read is not repeated for every filter and token.
        item.MarkMetadataLoadAttempted(bucket);
        try
        {
            if (FilesystemAttributes.IsDirectory(item.Original.Attributes))
            {
                throw new InvalidOperationException(directoryMessage);
            }

            load();
        }
        catch (Exception error)
        {
            item.SetMetadataLoadError(bucket, error);
            throw;
        }
    }

    /// <summary>
    /// Refuses a directory or an extension <paramref name="family"/> does not cover before loading; those checks
    /// are not remembered, since they cost nothing.
    /// </summary>
    internal static void EnsureSupportedThenLoaded(
        RenameItem item,
        RenameListMetadataRequirement bucket,
        MediaExtensionFamily family,
        string directoryMessage,
        Action load)
    {
        ArgumentNullException.ThrowIfNull(item);
        if (FilesystemAttributes.IsDirectory(item.Original.Attributes))
        {
            throw new InvalidOperationException(directoryMessage);
        }

        MediaExtensionPolicy.EnsureSupported(family, item.Original.Extension.TrimStart('.'));
        EnsureLoaded(item, bucket, directoryMessage, load);
    }
}
