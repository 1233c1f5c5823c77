using Zenterel.Models.Media;
using Zenterel.Models.RenameList;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Image;
using System.Diagnostics;

namespace Zenterel.Models.Rename;

/// <summary>
/// Domain model for one row in the <c>Rename</c> tab: <see cref="Original"/> mirrors disk,
/// <see cref="Preview"/> reflects pending grid edits, and overrides carry per-property text.
/// </summary>
public sealed class RenameItem
{
    private readonly Dictionary<(string GroupId, string PropertyKey), string> _originalOverrides;

    private readonly Dictionary<(string GroupId, string PropertyKey), string> _previewOverrides;

    /// <summary>
    /// Caches GeoNames side files per culture; parallel to <see cref="FileMeta.GeoNames"/>.
    /// </summary>
    private readonly Dictionary<string, GeoNamesLanguageLoad> _languageToGeoNamesLoad;

    /// <summary>
    /// Caches each path's whole-file hash after the first attempt for a given algorithm.
    /// </summary>
    private readonly Dictionary<string, FileHashLoad> _algorithmToFileHashLoad;

    /// <summary>
    /// Initializes a fresh item whose preview matches the supplied disk snapshot.
    /// </summary>
    public RenameItem(FileMeta original)
    {
        _originalOverrides = [];

        _previewOverrides = [];

        Original = original;

        Preview = original.Clone();

        ClipboardText = "";

        WordSeparator = ' ';

        SentenceEndChars = ".!?";
        _languageToGeoNamesLoad = new(StringComparer.Ordinal);
        _algorithmToFileHashLoad = new(StringComparer.Ordinal);
    }

    internal IReadOnlyList<RenamePropertyChange>? StickyUndoChanges
    {
        get;
        private set;
    }

    /// <summary>
    /// Snapshot of on-disk metadata treated as immutable after file load.
    /// </summary>
    public FileMeta Original
    {
        get;
        internal set;
    }

    /// <summary>
    /// Editable projection that accumulates paths and metadata choices before commit.
    /// </summary>
    public FileMeta Preview
    {
        get;
        private set;
    }

    /// <summary>
    /// When <see langword="true"/>, commit calls TagLib to strip every embedded tag on the file.
    /// </summary>
    public bool StripAllEmbeddedTagsOnCommit
    {
        get;
        set;
    }

    /// <summary>
    /// When <see langword="true"/>, commit clears every image metadata container the format can carry.
    /// </summary>
    public bool StripAllImageTagsOnCommit
    {
        get;
        set;
    }

    /// <summary>
    /// Error raised while rebuilding <see cref="Preview"/> for the current grid state.
    /// </summary>
    public RenameItemError PreviewError
    {
        get;
        set;
    }

    /// <summary>
    /// Error raised while attempting to apply renames and metadata to disk.
    /// </summary>
    public RenameItemError CommitError
    {
        get;
        set;
    }

    /// <summary>
    /// High-level UI lifecycle state for this row (init, preview, committed, and so on).
    /// </summary>
    public RenameStatus Status
    {
        get;
        set;
    }

    /// <summary>
    /// Plain-text buffer for the Grid "Clipboard" column (never synced to the OS clipboard).
    /// </summary>
    public string ClipboardText
    {
        get; set;
    }

    /// <summary>
    /// Optional Zenterel.Models.Media.IGeoNamesLookup attached to this row. Transient (never persisted); cleared by
    /// <see cref="ResetState"/>.
    /// </summary>
    public IGeoNamesLookup AttachedGeoNamesLookup
    {
        get; set;
    }

    /// <summary>
    /// Hidden phrase-template state: the staged word separator, kept across successive steps and reset by
    /// <see cref="ResetState"/> and <see cref="ClearPreview"/>.
    /// </summary>
    internal char WordSeparator
    {
        get; set;
    }

    internal string SentenceEndChars
    {
        get; set;
    }

    internal bool IsMissingFromDisk
    {
        get;
        private set;
    }

    internal void SetMissingFromDisk(bool isMissing)
    {
        // Kept out of ResetState() so the flag survives a state reset.
        IsMissingFromDisk = isMissing;
    }

    internal bool TagLibLoadAttempted
    {
        get;
        private set;
    }

    internal bool ImagePropertiesLoadAttempted
    {
        get;
        private set;
    }

    internal bool ImageTagsLoadAttempted
    {
        get;
        private set;
    }

    internal bool PdfLoadAttempted
    {
        get;
        private set;
    }

    internal bool EpubLoadAttempted
    {
        get;
        private set;
    }

    internal bool OfficeLoadAttempted
    {
        get;
        private set;
    }

    internal bool GeoNamesLoadAttempted
    {
        get;
        private set;
    }

    internal Exception? TagLibMetadataLoadError
    {
        get;
        private set;
    }

    internal Exception? ImagePropertiesLoadError
    {
        get;
        private set;
    }

    internal Exception? ImageTagsLoadError
    {
        get;
        private set;
    }

    internal Exception? PdfLoadError
    {
        get;
        private set;
    }

    internal Exception? EpubLoadError
    {
        get;
        private set;
    }

    internal Exception? OfficeLoadError
    {
        get;
        private set;
    }

    internal Exception? GeoNamesLoadError
    {
        get;
        private set;
    }

    internal void SetTagLibMetadataLoadError(Exception ex)
    {
        SetMetadataLoadError(RenameListMetadataRequirement.TagLib, ex);
    }

    internal void SetImagePropertiesLoadError(Exception ex)
    {
        SetMetadataLoadError(RenameListMetadataRequirement.ImageProperties, ex);
    }

    internal void SetImageTagsLoadError(Exception ex)
    {
        SetMetadataLoadError(RenameListMetadataRequirement.ImageTags, ex);
    }

    internal void SetPdfLoadError(Exception ex)
    {
        SetMetadataLoadError(RenameListMetadataRequirement.Pdf, ex);
    }

    internal void SetEpubLoadError(Exception ex)
    {
        SetMetadataLoadError(RenameListMetadataRequirement.Epub, ex);
    }

    internal void SetOfficeLoadError(Exception ex)
    {
        SetMetadataLoadError(RenameListMetadataRequirement.Office, ex);
    }

    internal void SetGeoNamesLoadError(Exception ex)
    {
        SetMetadataLoadError(RenameListMetadataRequirement.GeoNames, ex);
    }

    internal void MarkTagLibLoadAttempted()
    {
        MarkMetadataLoadAttempted(RenameListMetadataRequirement.TagLib);
    }

    internal void MarkImagePropertiesLoadAttempted()
    {
        MarkMetadataLoadAttempted(RenameListMetadataRequirement.ImageProperties);
    }

    internal void MarkImageTagsLoadAttempted()
    {
        MarkMetadataLoadAttempted(RenameListMetadataRequirement.ImageTags);
    }

    internal void MarkPdfLoadAttempted()
    {
        MarkMetadataLoadAttempted(RenameListMetadataRequirement.Pdf);
    }

    internal void MarkEpubLoadAttempted()
    {
        MarkMetadataLoadAttempted(RenameListMetadataRequirement.Epub);
    }

    internal void MarkOfficeLoadAttempted()
    {
        MarkMetadataLoadAttempted(RenameListMetadataRequirement.Office);
    }

    internal void MarkGeoNamesLoadAttempted()
    {
        MarkMetadataLoadAttempted(RenameListMetadataRequirement.GeoNames);
    }

    /// <summary>
    /// Replaces both audio overlays with deep copies of <paramref name="overlay"/>.
    /// </summary>
    internal void SetEmbeddedTagOverlay(AudioTagOverlay overlay)
    {
        ArgumentNullException.ThrowIfNull(overlay);

        Original.AudioTagOverlay = overlay.Clone();

        Preview.AudioTagOverlay = overlay.Clone();
    }

    /// <summary>
    /// Replaces both image overlays with deep copies of <paramref name="overlay"/>.
    /// </summary>
    internal void SetImageTagOverlay(ImageTagOverlay overlay)
    {
        ArgumentNullException.ThrowIfNull(overlay);

        Original.ImageTagOverlay = overlay.Clone();

        Preview.ImageTagOverlay = overlay.Clone();
    }

    /// <summary>
    /// Replaces cached media properties on both revisions (shared immutable instance).
    /// </summary>
    internal void SetMediaProperties(MediaProperties media)
    {
        ArgumentNullException.ThrowIfNull(media);

        Original.Media = media;

        Preview.Media = media;
    }

    /// <summary>
    /// Replaces cached image-format properties on both revisions (shared immutable instance).
    /// </summary>
    internal void SetImageProperties(ImageProperties image)
    {
        ArgumentNullException.ThrowIfNull(image);

        Original.Image = image;

        Preview.Image = image;
    }

    /// <summary>
    /// Replaces cached EXIF data on both revisions (shared immutable instance).
    /// </summary>
    internal void SetExifData(ExifData exif)
    {
        ArgumentNullException.ThrowIfNull(exif);

        Original.Exif = exif;

        Preview.Exif = exif;
    }

    /// <summary>
    /// Replaces cached PDF catalog info on both revisions (shared immutable instance).
    /// </summary>
    internal void SetPdfDocumentInfo(PdfDocumentInfo pdf)
    {
        _MirrorDocumentInfo(pdf, (meta, value) => meta.Pdf = value);
    }

    /// <summary>
    /// Replaces cached EPUB catalog info on both revisions (shared immutable instance).
    /// </summary>
    internal void SetEpubDocumentInfo(EpubDocumentInfo epub)
    {
        _MirrorDocumentInfo(epub, (meta, value) => meta.Epub = value);
    }

    /// <summary>
    /// Replaces cached Office catalog info on both revisions (shared immutable instance).
    /// </summary>
    internal void SetOfficeDocumentInfo(OfficeDocumentInfo office)
    {
        _MirrorDocumentInfo(office, (meta, value) => meta.Office = value);
    }

    /// <summary>
    /// Replaces cached GeoNames info on both revisions (shared immutable instance).
    /// </summary>
    internal void SetGeoNamesInfo(GeoNamesInfo geoNames)
    {
        ArgumentNullException.ThrowIfNull(geoNames);

        Original.GeoNames = geoNames;

        Preview.GeoNames = geoNames;
    }

    /// <summary>
    /// Clears every metadata slot (explicit refresh after folder enumeration).
    /// </summary>
    internal void ClearMetadataCaches()
    {
        ClearEmbeddedTagsCache();

        ClearMediaPropertiesCache();

        ClearImagePropertiesCache();

        ClearImageTagsCache();

        ClearPdfCache();

        ClearEpubCache();

        ClearOfficeCache();

        ClearGeoNamesCache();
        ClearFileHashLoads();
    }

    /// <summary>
    /// Clears cached embedded audio tags on both revisions and resets in-memory overlay state.
    /// </summary>
    internal void ClearEmbeddedTagsCache()
    {
        ClearMetadataLoadState(RenameListMetadataRequirement.TagLib);

        Original.AudioTagOverlay = new();

        Preview.AudioTagOverlay = new();

        StripAllEmbeddedTagsOnCommit = false;
    }

    /// <summary>
    /// Clears cached media properties on both revisions.
    /// </summary>
    internal void ClearMediaPropertiesCache()
    {
        ClearMetadataLoadState(RenameListMetadataRequirement.TagLib);

        Original.Media = null;

        Preview.Media = null;
    }

    /// <summary>
    /// Clears cached image-format properties and EXIF data on both revisions. Attempt and error state stay shared across
    /// the bucket's slots.
    /// </summary>
    internal void ClearImagePropertiesCache()
    {
        ClearMetadataLoadState(RenameListMetadataRequirement.ImageProperties);

        Original.Image = null;

        Preview.Image = null;

        Original.Exif = null;

        Preview.Exif = null;
    }

    /// <summary>
    /// Clears cached image tags on both revisions and resets in-memory image overlay state.
    /// </summary>
    internal void ClearImageTagsCache()
    {
        ClearMetadataLoadState(RenameListMetadataRequirement.ImageTags);

        Original.ImageTagOverlay = new();

        Preview.ImageTagOverlay = new();

        StripAllImageTagsOnCommit = false;
    }

    /// <summary>
    /// Drops loaded PDF catalog info on both revisions.
    /// </summary>
    internal void ClearPdfCache()
    {
        _ClearMirroredDocumentInfo(RenameListMetadataRequirement.Pdf, meta => meta.Pdf = null);
    }

    /// <summary>
    /// Drops loaded EPUB catalog info on both revisions.
    /// </summary>
    internal void ClearEpubCache()
    {
        _ClearMirroredDocumentInfo(RenameListMetadataRequirement.Epub, meta => meta.Epub = null);
    }

    /// <summary>
    /// Drops loaded Office catalog info on both revisions.
    /// </summary>
    internal void ClearOfficeCache()
    {
        _ClearMirroredDocumentInfo(RenameListMetadataRequirement.Office, meta => meta.Office = null);
    }

    private void _MirrorDocumentInfo<T>(T value, Action<FileMeta, T> assign) where T : class
    {
        ArgumentNullException.ThrowIfNull(value);
        ArgumentNullException.ThrowIfNull(assign);

        assign(Original, value);

        assign(Preview, value);
    }

    private void _ClearMirroredDocumentInfo(RenameListMetadataRequirement bucket, Action<FileMeta> clear)
    {
        ArgumentNullException.ThrowIfNull(clear);

        ClearMetadataLoadState(bucket);

        clear(Original);

        clear(Preview);
    }

    /// <summary>
    /// Drops loaded GeoNames catalog info on both revisions and clears any other-language side-file cache entries.
    /// </summary>
    internal void ClearGeoNamesCache()
    {
        ClearMetadataLoadState(RenameListMetadataRequirement.GeoNames);

        Original.GeoNames = null;

        Preview.GeoNames = null;

        ClearGeoNamesLanguageLoads();
    }

    /// <summary>
    /// Records an override for <paramref name="key"/>, or removes it when <paramref name="value"/> is <see langword="null"/>.
    /// </summary>
    /// <param name="key">
    /// Grid field coordinates, including whether the edit targets the preview column.
    /// </param>
    /// <param name="value">
    /// Text to show for that field; <see langword="null"/> clears the stored override.
    /// </param>
    public void SetOverride(RenameListFieldKey key, string? value)
    {
        Dictionary<(string GroupId, string PropertyKey), string> map = _OverrideMap(key.IsPreview);
        (string GroupId, string PropertyKey) id = (key.GroupId, key.PropertyKey);

        if (value is null)
        {
            map.Remove(id);

            return;
        }

        map[id] = value;
    }

    /// <summary>
    /// Drops every cell-level text override on both the Original and Preview rows.
    /// </summary>
    public void ClearAllOverrides()
    {
        _originalOverrides.Clear();
        _previewOverrides.Clear();
    }

    /// <summary>
    /// Records property changes the latest preview mutation introduced for the grid to flag sticky.
    /// </summary>
    /// <param name="changes">
    /// Canonical property changes from <see cref="RenameProperties"/>.
    /// </param>
    internal void SetStickyUndoChanges(IReadOnlyList<RenamePropertyChange> changes)
    {
        ArgumentNullException.ThrowIfNull(changes);

        StickyUndoChanges = changes;
    }

    /// <summary>
    /// Clears the current sticky undo marker.
    /// </summary>
    internal void ClearStickyUndoChanges()
    {
        StickyUndoChanges = null;
    }

    /// <summary>
    /// Returns whether an override exists for <paramref name="key"/>.
    /// </summary>
    public bool IsOverridden(RenameListFieldKey key)
    {
        return _OverrideMap(key.IsPreview).ContainsKey((key.GroupId, key.PropertyKey));
    }

    /// <summary>
    /// Tries to read the override value for <paramref name="key"/>.
    /// </summary>
    public bool TryGetOverride(RenameListFieldKey key, out string value)
    {
        if (_OverrideMap(key.IsPreview).TryGetValue((key.GroupId, key.PropertyKey), out string? raw))
        {
            value = raw;

            return true;
        }

        value = string.Empty;

        return false;
    }

    /// <summary>
    /// Enumerates every override stored on either the Original or Preview row.
    /// </summary>
    /// <param name="isPreview">
    /// <see langword="true"/> to enumerate the Preview row; <see langword="false"/> for Original.
    /// </param>
    internal IEnumerable<(RenameListFieldKey Key, string Value)> EnumerateOverrides(bool isPreview)
    {
        foreach (KeyValuePair<(string GroupId, string PropertyKey), string> pair in _OverrideMap(isPreview))
        {
            (string groupId, string propertyKey) = pair.Key;

            RenameListFieldKey key = isPreview
                ? RenameListFieldKey.Preview(groupId, propertyKey)
                : RenameListFieldKey.Original(groupId, propertyKey);

            yield return (key, pair.Value);
        }
    }

    private Dictionary<(string GroupId, string PropertyKey), string> _OverrideMap(bool isPreview)
    {
        return isPreview ? _previewOverrides : _originalOverrides;
    }

    /// <summary>
    /// Copies original into preview, clears transient context fields, and reinitializes display status.
    /// </summary>
    public void ResetState()
    {
        Preview = Original.Clone();

        PreviewError = null;

        Status = RenameStatus.Init;

        ClipboardText = "";

        AttachedGeoNamesLookup = null;

        WordSeparator = ' ';

        SentenceEndChars = ".!?";

        StripAllEmbeddedTagsOnCommit = false;

        StripAllImageTagsOnCommit = false;
    }

    /// <summary>
    /// Clears stored commit failure text and returns <see cref="Status"/> to <see cref="RenameStatus.Init"/> when it was
    /// <see cref="RenameStatus.CommitError"/>, so a successful preview replaces the grid warning without an extra ProcessList.
    /// </summary>
    internal void ClearCommitError()
    {
        CommitError = null;

        if (Status == RenameStatus.CommitError)
        {
            Status = RenameStatus.Init;
        }
    }

    /// <summary>
    /// Rebuilds <see cref="Preview"/> for this row only: discards pending preview edits, phrase-template state, and strip
    /// flags while leaving <see cref="Status"/>, metadata load caches, and the attached GeoNames lookup untouched.
    /// </summary>
    internal void ClearPreview()
    {
        Preview = Original.Clone();

        WordSeparator = ' ';

        SentenceEndChars = ".!?";

        StripAllEmbeddedTagsOnCommit = false;

        StripAllImageTagsOnCommit = false;
    }

    /// <summary>
    /// Records a preview projection failure with a display message built from <paramref name="message"/>,
    /// <paramref name="cause"/>, and the original path.
    /// </summary>
    internal void SetPreviewError(string message, Exception cause)
    {
        PreviewError = new RenameItemError(
            PreviewErrorMessage.ForDisplay(message, cause, Original.FullPath),
            cause);

        Status = RenameStatus.PreviewError;
    }

    /// <summary>
    /// Returns <see langword="true"/> when <see cref="Preview"/> FullPath matches <see cref="Original"/> FullPath with
    /// ordinal (case-sensitive) comparison.
    /// </summary>
    internal bool IsPreviewPathUnchanged()
    {
        return string.Equals(Original.FullPath, Preview.FullPath, StringComparison.Ordinal);
    }

    /// <summary>
    /// Returns true when full path, timestamps, attribute bits, or staged metadata mutations differ from the Original
    /// snapshot. Every preview text column lives on the full path, so an unchanged path means no text-visible preview
    /// changes. Ignores <see cref="ClipboardText"/>, because the Clipboard column is process-local only.
    /// </summary>
    public bool HasPreviewChanges()
    {
        return
            !IsPreviewPathUnchanged()
            || Original.Attributes != Preview.Attributes
            || Original.CreationTime != Preview.CreationTime
            || Original.LastWriteTime != Preview.LastWriteTime
            || Original.LastAccessTime != Preview.LastAccessTime
            || StripAllEmbeddedTagsOnCommit
            || StripAllImageTagsOnCommit
            || !Original.AudioTagOverlay.Equals(Preview.AudioTagOverlay)
            || !Original.ImageTagOverlay.Equals(Preview.ImageTagOverlay)
            || Original.Office != Preview.Office;
    }

    /// <summary>
    /// Returns whether the named catalog <paramref name="bucket"/> already loaded (including load failure). Throws when
    /// <paramref name="bucket"/> is not exactly one flag.
    /// </summary>
    internal bool WasMetadataLoadAttempted(RenameListMetadataRequirement bucket)
    {
        RenameListMetadataBuckets.RequireSingle(bucket);

        bool result;

        switch (bucket)
        {
            case RenameListMetadataRequirement.TagLib:
                result = TagLibLoadAttempted;
                break;

            case RenameListMetadataRequirement.ImageProperties:
                result = ImagePropertiesLoadAttempted;
                break;

            case RenameListMetadataRequirement.ImageTags:
                result = ImageTagsLoadAttempted;
                break;

            case RenameListMetadataRequirement.Pdf:
                result = PdfLoadAttempted;
                break;

            case RenameListMetadataRequirement.Epub:
                result = EpubLoadAttempted;
                break;

            case RenameListMetadataRequirement.Office:
                result = OfficeLoadAttempted;
                break;

            case RenameListMetadataRequirement.GeoNames:
                result = GeoNamesLoadAttempted;
                break;

            case RenameListMetadataRequirement.None:
                throw new UnreachableException();

            default:
                throw new UnreachableException();
        }

        return result;
    }

    /// <summary>
    /// Marks that the named catalog <paramref name="bucket"/> attempted a load this session, including when no typed slot
    /// applied. Throws when <paramref name="bucket"/> is not exactly one flag.
    /// </summary>
    internal void MarkMetadataLoadAttempted(RenameListMetadataRequirement bucket)
    {
        RenameListMetadataBuckets.RequireSingle(bucket);

        switch (bucket)
        {
            case RenameListMetadataRequirement.TagLib:
                TagLibLoadAttempted = true;
                break;

            case RenameListMetadataRequirement.ImageProperties:
                ImagePropertiesLoadAttempted = true;
                break;

            case RenameListMetadataRequirement.ImageTags:
                ImageTagsLoadAttempted = true;
                break;

            case RenameListMetadataRequirement.Pdf:
                PdfLoadAttempted = true;
                break;

            case RenameListMetadataRequirement.Epub:
                EpubLoadAttempted = true;
                break;

            case RenameListMetadataRequirement.Office:
                OfficeLoadAttempted = true;
                break;

            case RenameListMetadataRequirement.GeoNames:
                GeoNamesLoadAttempted = true;
                break;

            case RenameListMetadataRequirement.None:
                throw new UnreachableException();

            default:
                throw new UnreachableException();
        }
    }

    /// <summary>
    /// Returns the latest failure captured for the named catalog <paramref name="bucket"/>, or <see langword="null"/>.
    /// Throws when <paramref name="bucket"/> is not exactly one flag.
    /// </summary>
    internal Exception? GetMetadataLoadError(RenameListMetadataRequirement bucket)
    {
        RenameListMetadataBuckets.RequireSingle(bucket);

        Exception? result;

        switch (bucket)
        {
            case RenameListMetadataRequirement.TagLib:
                result = TagLibMetadataLoadError;
                break;

            case RenameListMetadataRequirement.ImageProperties:
                result = ImagePropertiesLoadError;
                break;

            case RenameListMetadataRequirement.ImageTags:
                result = ImageTagsLoadError;
                break;

            case RenameListMetadataRequirement.Pdf:
                result = PdfLoadError;
                break;

            case RenameListMetadataRequirement.Epub:
                result = EpubLoadError;
                break;

            case RenameListMetadataRequirement.Office:
                result = OfficeLoadError;
                break;

            case RenameListMetadataRequirement.GeoNames:
                result = GeoNamesLoadError;
                break;

            case RenameListMetadataRequirement.None:
                throw new UnreachableException();

            default:
                throw new UnreachableException();
        }

        return result;
    }

    /// <summary>
    /// Records <paramref name="ex"/> for the named catalog <paramref name="bucket"/> and marks the load as attempted.
    /// Throws when <paramref name="bucket"/> is not exactly one flag.
    /// </summary>
    internal void SetMetadataLoadError(RenameListMetadataRequirement bucket, Exception ex)
    {
        ArgumentNullException.ThrowIfNull(ex);
        RenameListMetadataBuckets.RequireSingle(bucket);

        MarkMetadataLoadAttempted(bucket);

        switch (bucket)
        {
            case RenameListMetadataRequirement.TagLib:
                TagLibMetadataLoadError = ex;
                break;

            case RenameListMetadataRequirement.ImageProperties:
                ImagePropertiesLoadError = ex;
                break;

            case RenameListMetadataRequirement.ImageTags:
                ImageTagsLoadError = ex;
                break;

            case RenameListMetadataRequirement.Pdf:
                PdfLoadError = ex;
                break;

            case RenameListMetadataRequirement.Epub:
                EpubLoadError = ex;
                break;

            case RenameListMetadataRequirement.Office:
                OfficeLoadError = ex;
                break;

            case RenameListMetadataRequirement.GeoNames:
                GeoNamesLoadError = ex;
                break;

            case RenameListMetadataRequirement.None:
                throw new UnreachableException();

            default:
                throw new UnreachableException();
        }
    }

    /// <summary>
    /// Clears attempt and error state for the named catalog <paramref name="bucket"/> (used when forcing a metadata reload).
    /// Throws when <paramref name="bucket"/> is not exactly one flag.
    /// </summary>
    internal void ClearMetadataLoadState(RenameListMetadataRequirement bucket)
    {
        RenameListMetadataBuckets.RequireSingle(bucket);

        switch (bucket)
        {
            case RenameListMetadataRequirement.TagLib:
                TagLibLoadAttempted = false;
                TagLibMetadataLoadError = null;
                break;

            case RenameListMetadataRequirement.ImageProperties:
                ImagePropertiesLoadAttempted = false;
                ImagePropertiesLoadError = null;
                break;

            case RenameListMetadataRequirement.ImageTags:
                ImageTagsLoadAttempted = false;
                ImageTagsLoadError = null;
                break;

            case RenameListMetadataRequirement.Pdf:
                PdfLoadAttempted = false;
                PdfLoadError = null;
                break;

            case RenameListMetadataRequirement.Epub:
                EpubLoadAttempted = false;
                EpubLoadError = null;
                break;

            case RenameListMetadataRequirement.Office:
                OfficeLoadAttempted = false;
                OfficeLoadError = null;
                break;

            case RenameListMetadataRequirement.GeoNames:
                GeoNamesLoadAttempted = false;
                GeoNamesLoadError = null;
                break;

            case RenameListMetadataRequirement.None:
                throw new UnreachableException();

            default:
                throw new UnreachableException();
        }
    }

    /// <summary>
    /// Returns the per-language GeoNames load slot, creating it on first call for a given culture.
    /// </summary>
    internal GeoNamesLanguageLoad GetGeoNamesLanguageLoad(string language)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(language);

        if (!_languageToGeoNamesLoad.TryGetValue(language, out GeoNamesLanguageLoad? load))
        {
            load = new();
            _languageToGeoNamesLoad[language] = load;
        }

        return load;
    }

    /// <summary>
    /// Drops every cached per-language GeoNames load.
    /// </summary>
    internal void ClearGeoNamesLanguageLoads()
    {
        _languageToGeoNamesLoad.Clear();
    }

    /// <summary>
    /// Returns the per-algorithm file-hash load slot, creating it on first call for a given algorithm name.
    /// </summary>
    internal FileHashLoad GetFileHashLoad(string algorithm)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(algorithm);

        if (!_algorithmToFileHashLoad.TryGetValue(algorithm, out FileHashLoad? load))
        {
            load = new();
            _algorithmToFileHashLoad[algorithm] = load;
        }

        return load;
    }

    /// <summary>
    /// Drops every cached per-algorithm file hash, so the next file-hash read recomputes from the path.
    /// </summary>
    internal void ClearFileHashLoads()
    {
        _algorithmToFileHashLoad.Clear();
    }

    internal sealed class GeoNamesLanguageLoad
    {
        internal bool Attempted { get; set; }

        internal Exception? Error { get; set; }

        internal GeoNamesInfo? Info { get; set; }
    }

    internal sealed class FileHashLoad
    {
        internal bool Attempted { get; set; }

        internal Exception? Error { get; set; }

        /// <summary>
        /// Already-formatted hash text; null while <see cref="Attempted"/> is false or when hashing failed (in which case
        /// <see cref="Error"/> is set).
        /// </summary>
        internal string? Hex { get; set; }
    }
}
