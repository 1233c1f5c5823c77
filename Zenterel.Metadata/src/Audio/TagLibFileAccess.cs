using Zenterel.Metadata.Audio.Tags;
using Zenterel.Utils;

namespace Zenterel.Metadata.Audio;

/// <summary>
/// The single point for opening media/audio files through TagLib#'s
/// <see cref="TagLib.File.Create(TagLib.File.IFileAbstraction)"/> factory.
/// </summary>
public static class TagLibFileAccess
{
    /// <summary>
    /// Opens an existing local audio/media file for metadata reading or writing
    /// through <see cref="TagLib.File.Create(TagLib.File.IFileAbstraction)"/>
    /// over a <see cref="TagLib.File.LocalFileAbstraction"/>.
    /// </summary>
    /// <remarks>
    /// The caller owns disposal.
    /// </remarks>
    /// <param name="absolutePath">A rooted path to an existing local regular file.</param>
    /// <returns>A freshly created <see cref="TagLib.File"/>; the caller must dispose it.</returns>
    /// <exception cref="FileNotFoundException">The file does not exist.</exception>
    /// <exception cref="IOException">Any I/O failure from the underlying stream.</exception>
    internal static TagLib.File OpenExisting(string absolutePath)
    {
        // The path is checked before TagLib# sees it.
        absolutePath.RequireExistingRegularFile();

        // Ownership of the returned file passes to the caller, and it is not disposed here.
        return TagLib.File.Create(new TagLib.File.LocalFileAbstraction(absolutePath));
    }

    /// <summary>
    /// Reads the tag overlay and media properties from one
    /// <see cref="TagLib.File"/> open rather than opening the file separately per projection.
    /// </summary>
    /// <param name="absolutePath">A rooted path to an existing local regular file.</param>
    /// <returns>The snapshot.</returns>
    public static TagLibFileSnapshot Read(string absolutePath)
    {
        using TagLib.File file = OpenExisting(absolutePath);

        // Both projections read the same open handle before disposal, so the snapshot reflects one
        // state of the file.
        return new TagLibFileSnapshot(
            AudioTagPersistence.ReadFrom(file),
            MediaPropertiesReader.ReadFrom(file));
    }
}
