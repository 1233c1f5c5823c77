/*
 * Resolves place names near an item's EXIF GPS position, caching one result per language. Requests
 * in the default language use the item's general GeoNames metadata slot and store the info on the
 * item. Any other language uses a separate per-language load record. Both paths mark the attempt
 * before fetching and rethrow a recorded error on later calls. A fetch loads image properties,
 * reads the GPS coordinates, then queries the given lookup or the one attached to the item.
 */
using Zenterel.Metadata.GeoNames;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;
using Zenterel.Utils;

namespace Zenterel.Filters;

internal static class RenameItemGeoNamesExtensions
{
    internal static GeoNamesInfo EnsureGeoNamesLoaded(
        this RenameItem item,
        IGeoNamesLookup? lookup = null,
        string? languageOverride = null)
    {
        ArgumentNullException.ThrowIfNull(item);

        if (_UsesDefaultLanguageBucket(languageOverride))
            return _EnsureDefaultLanguageLoaded(item, lookup);

        return _EnsureOverrideLanguageLoaded(item, lookup, languageOverride!);
    }

    private static bool _UsesDefaultLanguageBucket(string? languageOverride)
    {
        if (string.IsNullOrEmpty(languageOverride))
            return true;

        // The comparison is ordinal, so if the effective language is "en", an override of "EN"
        // goes to the per-language bucket.
        return string.Equals(
            languageOverride,
            GeoNamesClient.EffectiveLanguage(),
            System.StringComparison.Ordinal);
    }

    private static GeoNamesInfo _EnsureDefaultLanguageLoaded(
        RenameItem item,
        IGeoNamesLookup? lookup)
    {
        if (item.WasMetadataLoadAttempted(RenameListMetadataRequirement.GeoNames))
        {
            if (item.GetMetadataLoadError(RenameListMetadataRequirement.GeoNames) is { } previous)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(previous).Throw();
            }

            // After an attempt without error, this returns the info stored on the item, or an
            // empty GeoNamesInfo when none was stored.
            return item.Original.GeoNames ?? new GeoNamesInfo();
        }

        // Marked before fetching so a failure is cached instead of retried.
        item.MarkMetadataLoadAttempted(RenameListMetadataRequirement.GeoNames);

        try
        {
            // A null language leaves the choice of language to the lookup.
            GeoNamesInfo info = _Fetch(item, lookup, language: null);
            item.SetGeoNamesInfo(info);
            return info;
        }
        catch (System.Exception error)
            when (error is System.InvalidOperationException
                or System.IO.IOException
                or System.UnauthorizedAccessException)
        {
            // Only the three filtered exception types are recorded; others propagate without being
            // cached.
            item.SetMetadataLoadError(
                RenameListMetadataRequirement.GeoNames,
                error);
            throw;
        }
    }

    private static GeoNamesInfo _EnsureOverrideLanguageLoaded(
        RenameItem item,
        IGeoNamesLookup? lookup,
        string language)
    {
        // This record is per language and separate from the default-language slot, so results for
        // "de" and "fr" are cached apart.
        var load = item.GetGeoNamesLanguageLoad(language);

        if (load.Attempted)
        {
            if (load.Error is { } previous)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(previous).Throw();
            }

            return load.Info ?? new GeoNamesInfo();
        }

        load.Attempted = true;

        try
        {
            GeoNamesInfo info = _Fetch(item, lookup, language);
            load.Info = info;
            return info;
        }
        catch (System.Exception error)
            when (error is System.InvalidOperationException
                or System.IO.IOException
                or System.UnauthorizedAccessException)
        {
            load.Error = error;
            throw;
        }
    }

    private static GeoNamesInfo _Fetch(
        RenameItem item,
        IGeoNamesLookup? lookup,
        string? language)
    {
        if (FilesystemAttributes.IsDirectory(item.Original.Attributes))
            throw new System.InvalidOperationException(
                "Cannot read GeoNames data for a directory.");

        // This fills Original.Exif; an exception of a filtered type thrown here is recorded as the
        // GeoNames load's error.
        item.EnsureImagePropertiesLoaded();

        double? latitude = item.Original.Exif?.GpsLatitude;
        double? longitude = item.Original.Exif?.GpsLongitude;

        // If either coordinate is missing, empty info is returned without calling any lookup, so
        // no lookup needs to be attached.
        if (!latitude.HasValue || !longitude.HasValue)
            return new GeoNamesInfo();

        // An explicit lookup takes precedence over the attached one; having neither throws
        // InvalidOperationException, which the callers record.
        IGeoNamesLookup resolved = lookup ?? _RequireAttachedLookup(item);
        return resolved.FindNearby(latitude.Value, longitude.Value, null, language);
    }

    private static IGeoNamesLookup _RequireAttachedLookup(RenameItem item)
    {
        if (item.AttachedGeoNamesLookup is { } attached)
            return attached;

        throw new System.InvalidOperationException(
            "GeoNames lookup was not attached for this rename item.");
    }
}
