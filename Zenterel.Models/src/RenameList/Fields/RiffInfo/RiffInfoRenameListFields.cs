/*
 * Builds a fixed list once, at type initialization, with one rename-list field per known RIFF INFO
 * key, in the order of RiffInfoKnownKeys.All. Each field reads its value from the file's audio tag
 * overlay by key and writes through a RiffInfoFieldTarget for that same key.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.RiffInfo;

namespace Zenterel.Models.RenameList.Fields.RiffInfo;

/// <summary>
/// RIFF INFO chunks as rename-list metadata tokens.
/// </summary>
public static class RiffInfoRenameListFields
{
	public const string Group = "RIFF INFO";
	public const string GroupLabel = "RIFF INFO";
	public const string GroupPath = "Audio\\RIFF INFO";
	public static IReadOnlyList<RenameListField> All { get; }

	/// <summary>
	/// INAM and ICMT get wider 200 columns, and all other keys get 160.
	/// </summary>
	private static int _DefaultWidth(string key)
		=> key switch
		{
			"INAM" or "ICMT" => 200,
			_ => 160,
		};

	static RiffInfoRenameListFields()
	{
		var built = new List<RenameListField>();
		// When a key has no tip text, the detail falls back to "RIFF INFO key " plus the key. The
		// lambdas capture each key, so every field resolves only its own key.
		built.AddRange(RiffInfoKnownKeys.All.Select(key => new NativeAudioOverlayRenameListField(
			groupId: Group,
			groupPath: GroupPath,
			key: key,
			displayName: RiffInfoKeyLabels.For(key),
			tipDetail: RiffInfoKeyLabels.Tip(key) ?? "RIFF INFO key " + key + ".",
			groupLabel: GroupLabel,
			writeTarget: new RiffInfoFieldTarget(key),
			resolve: meta => AudioOverlayBlockFieldIo.GetRiffInfoFieldString(meta.AudioTagOverlay, key),
			defaultWidth: _DefaultWidth(key)
		)));

		All = [.. built];
	}
}
