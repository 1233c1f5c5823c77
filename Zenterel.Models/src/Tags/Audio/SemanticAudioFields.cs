/*
 * Translates tag keys from seven container formats into SemanticAudioField values, and keeps the
 * catalog of rows (field, key, label, tip) that describes each field. Static fields initialize in
 * declaration order: the per-format key tables come first, then All, then FieldToRow, which
 * indexes All by field. The Xiph, APE, ASF and TXXX tables add entries from
 * AudioCatalogFieldMaps.All on top of any built-in ones, and the rows that _Catalog builds for All
 * take their label from the same source. TryMapBlockField picks a table by block kind, while For
 * and TryGet answer catalog lookups through FieldToRow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenterel.Models.Tags.Audio.Apple;
using Zenterel.Models.Tags.Audio.Id3v2;

namespace Zenterel.Models.Tags.Audio;

/// <summary>Canonical catalog of semantic audio fields and per-format key tables that map onto them.</summary>
public static class SemanticAudioFields
{
	public const string Album = "Album";
	public const string AlbumArtists = "AlbumArtists";
	public const string AmazonId = "AmazonId";
	public const string BeatsPerMinute = "BeatsPerMinute";
	public const string Comment = "Comment";
	public const string Composers = "Composers";
	public const string Conductor = "Conductor";
	public const string Copyright = "Copyright";
	public const string Disc = "Disc";
	public const string DiscCount = "DiscCount";
	public const string Genres = "Genres";
	public const string Grouping = "Grouping";
	public const string Lyrics = "Lyrics";
	public const string MusicBrainzReleaseArtistId = "MusicBrainzReleaseArtistId";
	public const string MusicBrainzReleaseId = "MusicBrainzReleaseId";
	public const string MusicBrainzReleaseCountry = "MusicBrainzReleaseCountry";
	public const string MusicBrainzReleaseStatus = "MusicBrainzReleaseStatus";
	public const string MusicBrainzReleaseType = "MusicBrainzReleaseType";
	public const string MusicBrainzArtistId = "MusicBrainzArtistId";
	public const string MusicBrainzDiscId = "MusicBrainzDiscId";
	public const string MusicBrainzTrackId = "MusicBrainzTrackId";
	public const string MusicIpId = "MusicIpId";
	public const string Performers = "Performers";
	public const string Title = "Title";
	public const string Track = "Track";
	public const string TrackCount = "TrackCount";
	public const string Year = "Year";

	/// <summary>
	/// Collection-initializer syntax calls Add, so a repeated key here would throw during type
	/// initialization, whereas the tables built with indexer syntax keep the last value. Matching
	/// is ordinal, so "title" does not match "Title".
	/// </summary>
	private static readonly Dictionary<string, SemanticAudioField> s_Id3v1Keys  = new(StringComparer.Ordinal)
	{
		{ "Title", SemanticAudioField.Title },
		{ "Artist", SemanticAudioField.Performers },
		{ "Album", SemanticAudioField.Album },
		{ "Comment", SemanticAudioField.Comment },
		{ "Year", SemanticAudioField.Year },
		{ "Track", SemanticAudioField.Track },
		{ "Genre", SemanticAudioField.Genre }
	};
	/// <summary>ID3v2 frame ids; both TDRC and TYER map to Year.</summary>
	private static readonly Dictionary<string, SemanticAudioField> s_Id3v2FrameIds  = new(StringComparer.Ordinal)
	{
		{ "TIT2", SemanticAudioField.Title },
		{ "TALB", SemanticAudioField.Album },
		{ "TPE1", SemanticAudioField.Performers },
		{ "TPE2", SemanticAudioField.AlbumArtists },
		{ "TCOM", SemanticAudioField.Composers },
		{ "TCON", SemanticAudioField.Genre },
		{ "TCOP", SemanticAudioField.Copyright },
		{ "TIT1", SemanticAudioField.Grouping },
		{ "TPE3", SemanticAudioField.Conductor },
		{ "TBPM", SemanticAudioField.BeatsPerMinute },
		{ "TDRC", SemanticAudioField.Year }, // both TDRC and TYER map to Year.
		{ "TYER", SemanticAudioField.Year },
		{ "TRCK", SemanticAudioField.Track },
		{ "TPOS", SemanticAudioField.Disc }
	};
	
	/// <summary>Vorbis comment keys; lookups are case-insensitive.</summary>
	private static readonly Dictionary<string, SemanticAudioField> s_XiphKeys  = _BuildXiphKeys();
	
	/// <summary>APE tag keys; lookups are case-insensitive.</summary>
	private static readonly Dictionary<string, SemanticAudioField> s_ApeKeys   = _BuildApeKeys();
	
	/// <summary>RIFF INFO sub-chunk ids (four-character codes); lookups are case-sensitive.</summary>
	private static readonly Dictionary<string, SemanticAudioField> s_RiffKeys  = new(StringComparer.Ordinal)
	{
		{ "INAM", SemanticAudioField.Title },
		{ "IPRD", SemanticAudioField.Album },
		{ "IART", SemanticAudioField.Performers },
		{ "IGNR", SemanticAudioField.Genre },
		{ "ICMT", SemanticAudioField.Comment },
		{ "ICOP", SemanticAudioField.Copyright },
		{ "ICRD", SemanticAudioField.Year },
		{ "ITRK", SemanticAudioField.Track }
	};
	
	/// <summary>Apple ilst atom keys; lookups are case-sensitive.</summary>
	private static readonly Dictionary<string, SemanticAudioField> s_AppleKeys  = _BuildAppleKeys();
	
	/// <summary>ASF descriptor names (e.g. <c>WM/AlbumTitle</c>); lookups are case-insensitive.</summary>
	private static readonly Dictionary<string, SemanticAudioField> s_AsfKeys  = _BuildAsfKeys();

	/// <summary>
	/// Keyed by TXXX description text and compared ordinally; it is filled only from
	/// AudioCatalogFieldMaps.All, so a TXXX frame maps only when a catalog row names its
	/// description.
	/// </summary>
	private static readonly Dictionary<string, SemanticAudioField> s_TxxxDescriptions =
		_BuildTxxxDescriptions();

	/// <summary>
	/// Each field may appear only once, because FieldToRow is built with ToDictionary, which throws
	/// on a duplicate key. Inline rows carry their own display label, while rows made by _Catalog
	/// reuse the catalog's TXXX description as the label; SemanticAudioFieldLabels reads Label from
	/// these rows.
	/// </summary>
	public static IReadOnlyList<SemanticAudioTagField> All { get; } =
	[
		new SemanticAudioTagField(SemanticAudioField.Title, "Title", "Title", "Track title."),
		new SemanticAudioTagField(SemanticAudioField.Album, "Album", "Album", "Album / release title."),
		new SemanticAudioTagField(
			SemanticAudioField.Performers,
			"Performers",
			"Artist",
			"Track performers. Multiple values are joined with `;` (e.g. Alice; Bob)."),
		new SemanticAudioTagField(
			SemanticAudioField.AlbumArtists,
			"AlbumArtists",
			"Album Artist",
			"Album-level credit (compilations / Various Artists). Distinct from Artist. Multiple values joined with `;`."),
		new SemanticAudioTagField(
			SemanticAudioField.Composers,
			"Composers",
			"Composer",
			"Composer(s). Multiple values are joined with `;`."),
		new SemanticAudioTagField(
			SemanticAudioField.Genre,
			"Genres",
			"Genre",
			"Genre. Multiple values are joined with `;`."),
		new SemanticAudioTagField(
			SemanticAudioField.Comment,
			"Comment",
			"Comment",
			"Free-text comment / notes for the track."),
		new SemanticAudioTagField(
			SemanticAudioField.Lyrics,
			"Lyrics",
			"Lyrics",
			"Song lyrics text."),
		new SemanticAudioTagField(
			SemanticAudioField.Copyright,
			"Copyright",
			"Copyright",
			"Copyright notice for the recording or release."),
		new SemanticAudioTagField(
			SemanticAudioField.Grouping,
			"Grouping",
			"Grouping",
			"Content group / work set (playlist or classical work grouping)."),
		new SemanticAudioTagField(
			SemanticAudioField.Year,
			"Year",
			"Year",
			"Release or recording year."),
		new SemanticAudioTagField(
			SemanticAudioField.Track,
			"Track",
			"Track",
			"Track number within the album (or disc)."),
		new SemanticAudioTagField(
			SemanticAudioField.TrackCount,
			"TrackCount",
			"Track Count",
			"Total number of tracks on the album (or disc)."),
		new SemanticAudioTagField(
			SemanticAudioField.Disc,
			"Disc",
			"Disc",
			"Disc number in a multi-disc set."),
		new SemanticAudioTagField(
			SemanticAudioField.DiscCount,
			"DiscCount",
			"Disc Count",
			"Total number of discs in a multi-disc set."),
		new SemanticAudioTagField(
			SemanticAudioField.BeatsPerMinute,
			"BeatsPerMinute",
			"BPM",
			"Tempo in beats per minute."),
		new SemanticAudioTagField(
			SemanticAudioField.Conductor,
			"Conductor",
			"Conductor",
			"Conductor or musical director."),
		_Catalog(
			SemanticAudioField.MusicBrainzArtistId,
			"MusicBrainzArtistId",
			"MusicBrainz artist UUID (Picard / MusicBrainz tagging)."),
		_Catalog(
			SemanticAudioField.MusicBrainzReleaseId,
			"MusicBrainzReleaseId",
			"MusicBrainz release (album) UUID."),
		_Catalog(
			SemanticAudioField.MusicBrainzReleaseArtistId,
			"MusicBrainzReleaseArtistId",
			"MusicBrainz release artist (album artist) UUID."),
		_Catalog(
			SemanticAudioField.MusicBrainzTrackId,
			"MusicBrainzTrackId",
			"MusicBrainz recording / track UUID."),
		_Catalog(
			SemanticAudioField.MusicBrainzDiscId,
			"MusicBrainzDiscId",
			"MusicBrainz disc ID (TOC fingerprint)."),
		_Catalog(
			SemanticAudioField.MusicBrainzReleaseStatus,
			"MusicBrainzReleaseStatus",
			"MusicBrainz release status (e.g. official, promotion)."),
		_Catalog(
			SemanticAudioField.MusicBrainzReleaseType,
			"MusicBrainzReleaseType",
			"MusicBrainz release type (e.g. album, single, EP)."),
		_Catalog(
			SemanticAudioField.MusicBrainzReleaseCountry,
			"MusicBrainzReleaseCountry",
			"MusicBrainz release country code."),
		_Catalog(
			SemanticAudioField.MusicIpId,
			"MusicIpId",
			"MusicIP acoustic fingerprint PUID."),
		_Catalog(
			SemanticAudioField.AmazonId,
			"AmazonId",
			"Amazon Standard Identification Number (product ASIN).")
	];

	/// <summary>
	/// Must stay declared after All: static initializers run in textual order, and ToDictionary
	/// over a still-null All would throw while the type initializes.
	/// </summary>
	private static readonly Dictionary<SemanticAudioField, SemanticAudioTagField> FieldToRow =
		All.ToDictionary(static field => field.Field);

	/// <summary>
	/// Case handling follows the chosen table: ID3v1, ID3v2, RIFF and Apple compare ordinally,
	/// while Xiph, APE and ASF ignore case. For example, Xiph with "artist" yields Performers, but
	/// ID3v1 with "artist" returns false because only "Artist" is stored.
	/// </summary>
	public static bool TryMapBlockField(
		AudioTagBlockKind kind,
		string fieldKey,
		out SemanticAudioField field
	){
		// A null key throws ArgumentNullException and an empty or whitespace key throws
		// ArgumentException, before any table is consulted.
		ArgumentException.ThrowIfNullOrWhiteSpace(fieldKey);

		// The discard arm does not assign field, so it is set here; on every false result the
		// caller sees the default value.
		field = default;

		// Block kinds without a table fall through to false rather than throwing.
		return kind switch
		{
			AudioTagBlockKind.Id3v1 =>
				s_Id3v1Keys.TryGetValue(fieldKey, out field),

			AudioTagBlockKind.Id3v2 =>
				_TryMapId3v2(fieldKey, out field),

			AudioTagBlockKind.Xiph =>
				s_XiphKeys.TryGetValue(fieldKey, out field),

			AudioTagBlockKind.Ape =>
				s_ApeKeys.TryGetValue(fieldKey, out field),

			AudioTagBlockKind.RiffInfo =>
				s_RiffKeys.TryGetValue(fieldKey, out field),

			AudioTagBlockKind.Apple =>
				s_AppleKeys.TryGetValue(fieldKey, out field),

			AudioTagBlockKind.Asf =>
				s_AsfKeys.TryGetValue(fieldKey, out field),

			_ => false,
		};
	}

	// ID3v2 keys are either a standard frame identifier (e.g. TIT2) or a frame identifier with a description (e.g. TXXX).

	private static bool _TryMapId3v2(string fieldKey, out SemanticAudioField field)
	{
		field = default;

		// Splits the key into a frame id and a description, with a third part unused here; a key
		// that does not parse maps to nothing.
		if (!Id3v2FrameIdentity.TryParseExactKey(fieldKey, out var frameId, out _, out var description))
			return false;

		if (string.Equals(frameId, "COMM", StringComparison.Ordinal))
		{
			// The semantic `Comment` field covers only the default-description form.
			if (!string.IsNullOrEmpty(description))
				return false;

			field = SemanticAudioField.Comment;
			return true;
		}

		if (string.Equals(frameId, "USLT", StringComparison.Ordinal))
		{
			// Same rule for USLT: only the empty-description variant is the canonical Lyrics.
			if (!string.IsNullOrEmpty(description))
				return false;

			field = SemanticAudioField.Lyrics;
			return true;
		}

		// For TXXX the frame id alone selects nothing; only the description chooses the field, and
		// it must match a catalog description exactly, letter case included.
		if (string.Equals(frameId, "TXXX", StringComparison.Ordinal))
			return s_TxxxDescriptions.TryGetValue(description, out field);

		// Every other frame maps by id alone and its description is ignored, e.g. TPOS gives Disc
		// and TBPM gives BeatsPerMinute.
		return s_Id3v2FrameIds.TryGetValue(frameId, out field);
	}


	/// <summary>
	/// Several aliases share a field (COMMENT and DESCRIPTION give Comment, TRACKTOTAL and
	/// TOTALTRACKS give TrackCount), and matching ignores case, so "Date" and "date" both give
	/// Year.
	/// </summary>
	private static Dictionary<string, SemanticAudioField> _BuildXiphKeys()
	{
		var d = new Dictionary<string, SemanticAudioField>(StringComparer.OrdinalIgnoreCase)
		{
			["TITLE"] = SemanticAudioField.Title,
			["ALBUM"] = SemanticAudioField.Album,
			["ARTIST"] = SemanticAudioField.Performers,
			["ALBUMARTIST"] = SemanticAudioField.AlbumArtists,
			["COMPOSER"] = SemanticAudioField.Composers,
			["GENRE"] = SemanticAudioField.Genre,
			["DESCRIPTION"] = SemanticAudioField.Comment,
			["COMMENT"] = SemanticAudioField.Comment,
			["LYRICS"] = SemanticAudioField.Lyrics,
			["UNSYNCEDLYRICS"] = SemanticAudioField.Lyrics,
			["COPYRIGHT"] = SemanticAudioField.Copyright,
			["GROUPING"] = SemanticAudioField.Grouping,
			["CONTENTGROUP"] = SemanticAudioField.Grouping,
			["DATE"] = SemanticAudioField.Year,
			["YEAR"] = SemanticAudioField.Year,
			["TRACKNUMBER"] = SemanticAudioField.Track,
			["TRACKTOTAL"] = SemanticAudioField.TrackCount,
			["TOTALTRACKS"] = SemanticAudioField.TrackCount,
			["DISCNUMBER"] = SemanticAudioField.Disc,
			["DISCTOTAL"] = SemanticAudioField.DiscCount,
			["TOTALDISCS"] = SemanticAudioField.DiscCount,
			["BPM"] = SemanticAudioField.BeatsPerMinute,
			["TEMPO"] = SemanticAudioField.BeatsPerMinute,
			["CONDUCTOR"] = SemanticAudioField.Conductor
		};
		// Catalog rows are written through the indexer, so a row whose XiphKey equals a built-in
		// key (ignoring case) replaces that mapping, and among rows sharing a key the last one
		// wins.
		foreach (var row in AudioCatalogFieldMaps.All)
			d[row.XiphKey] = row.Field;

		return d;
	}
	
	private static Dictionary<string, SemanticAudioField> _BuildApeKeys()
	{
		// Keys come from this class's constants where one exists, so APE items named Title,
		// TrackCount or DiscCount match in any letter case; Artist, Album Artist, Composer, Genre
		// and BPM are literals.
		var d = new Dictionary<string, SemanticAudioField>(StringComparer.OrdinalIgnoreCase)
		{
			[Title]
					= SemanticAudioField.Title,
			[Album]
					= SemanticAudioField.Album,
			["Artist"]
					= SemanticAudioField.Performers,
			["Album Artist"]
					= SemanticAudioField.AlbumArtists,
			["Composer"]
					= SemanticAudioField.Composers,
			["Genre"]
					= SemanticAudioField.Genre,
			[Comment]
					= SemanticAudioField.Comment,
			[Lyrics]
					= SemanticAudioField.Lyrics,
			[Copyright]
					= SemanticAudioField.Copyright,
			[Grouping]
					= SemanticAudioField.Grouping,
			[Year]
					= SemanticAudioField.Year,
			[Track]
					= SemanticAudioField.Track,
			[TrackCount]
					= SemanticAudioField.TrackCount,
			[Disc]
					= SemanticAudioField.Disc,
			[DiscCount]
					= SemanticAudioField.DiscCount,
			["BPM"]
					= SemanticAudioField.BeatsPerMinute,
			[Conductor]
					= SemanticAudioField.Conductor
		};
		
		// Same merge rule as the Xiph table: catalog ApeKey values overwrite built-in entries, and
		// the last duplicate wins.
		foreach (var row in AudioCatalogFieldMaps.All)
			d[row.ApeKey] = row.Field;
		
		return d;
	}

	
	/// <summary>
	/// Unlike the other builders, no catalog rows are merged, so fields supplied only by the
	/// catalog never map for Apple blocks; no key here reaches Track, TrackCount, Disc, DiscCount
	/// or BeatsPerMinute either.
	/// </summary>
	private static Dictionary<string, SemanticAudioField> _BuildAppleKeys()
	{
		return new Dictionary<string, SemanticAudioField>(StringComparer.Ordinal)
		{
			[AppleAtomKeys.Title]
					= SemanticAudioField.Title,
			[AppleAtomKeys.Album]
					= SemanticAudioField.Album,
			[AppleAtomKeys.Artist]
					= SemanticAudioField.Performers,
			[AppleAtomKeys.AlbumArtist]
					= SemanticAudioField.AlbumArtists,
			[AppleAtomKeys.Composer]
					= SemanticAudioField.Composers,
			[AppleAtomKeys.Genre]
					= SemanticAudioField.Genre,
			[AppleAtomKeys.Comment]
					= SemanticAudioField.Comment,
			[AppleAtomKeys.Lyrics]
					= SemanticAudioField.Lyrics,
			[AppleAtomKeys.Copyright]
					= SemanticAudioField.Copyright,
			[AppleAtomKeys.Grouping]
					= SemanticAudioField.Grouping,
			[AppleAtomKeys.Day]
					= SemanticAudioField.Year,
			[AppleAtomKeys.Conductor]
					= SemanticAudioField.Conductor
		};
	}


	private static Dictionary<string, SemanticAudioField> _BuildAsfKeys()
	{
		var d = new Dictionary<string, SemanticAudioField>(StringComparer.OrdinalIgnoreCase)
		{
			[Title]
					= SemanticAudioField.Title,
			["Author"]
					= SemanticAudioField.Performers,
			[Copyright]
					= SemanticAudioField.Copyright,
			["WM/Text"]
					= SemanticAudioField.Comment,
			["WM/AlbumTitle"]
					= SemanticAudioField.Album,
			["WM/AlbumArtist"]
					= SemanticAudioField.AlbumArtists,
			["WM/Composer"]
					= SemanticAudioField.Composers,
			["WM/Genre"]
					= SemanticAudioField.Genre,
			["WM/Lyrics"]
					= SemanticAudioField.Lyrics,
			["WM/ContentGroupDescription"]
					= SemanticAudioField.Grouping,
			["WM/Year"]
					= SemanticAudioField.Year,
			["WM/TrackNumber"]
					= SemanticAudioField.Track,
			["TrackTotal"]
					= SemanticAudioField.TrackCount,
			["WM/PartOfSet"]
					= SemanticAudioField.Disc,
			["WM/BeatsPerMinute"]
					= SemanticAudioField.BeatsPerMinute,
			["WM/Conductor"]
					= SemanticAudioField.Conductor
		};
		
		// Catalog AsfDescriptor values overwrite built-in entries with the same name, as in the
		// Xiph and APE tables.
		foreach (var row in AudioCatalogFieldMaps.All)
			d[row.AsfDescriptor] = row.Field;
		
		return d;
	}

	/// <summary>
	/// Only catalog rows feed this table; a repeated description keeps the last row's field.
	/// </summary>
	private static Dictionary<string, SemanticAudioField> _BuildTxxxDescriptions()
	{
		var d = new Dictionary<string, SemanticAudioField>(StringComparer.Ordinal);

		foreach (var row in AudioCatalogFieldMaps.All)
			d[row.Id3v2TxxxDescription] = row.Field;

		return d;
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException for a field with no row in All, such as an enum value
	/// that has no catalog entry; callers that must not throw can use TryGet instead.
	/// </summary>
	public static SemanticAudioTagField For(SemanticAudioField field)
	{
		if (!TryGet(field, out var row))
			throw new ArgumentOutOfRangeException(nameof(field), field, "Missing semantic audio field catalog row.");

		return row;
	}

	/// <summary>
	/// NotNullWhen(true) lets nullable analysis treat row as non-null after a true result; on
	/// false, row is null.
	/// </summary>
	public static bool TryGet(
		SemanticAudioField field,
		[System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out SemanticAudioTagField? row)
	{
		return FieldToRow.TryGetValue(field, out row);
	}

	/// <summary>
	/// Builds a row whose Label is the matching catalog row's TXXX description. It runs while All
	/// initializes, so a field missing from the catalog makes the throw below fail initialization
	/// of the whole type.
	/// </summary>
	private static SemanticAudioTagField _Catalog(SemanticAudioField field, string key, string tip)
	{
		foreach (var row in AudioCatalogFieldMaps.All)
		{
			// Returns on the first row with this field; any later row for the same field is
			// ignored here.
			if (row.Field == field)
				return new SemanticAudioTagField(field, key, row.Id3v2TxxxDescription, tip);
		}

		throw new ArgumentOutOfRangeException(nameof(field), field, "Missing Picard TXXX description.");
	}
}
