/*
 * Turns a caller-supplied resolver delegate into a rename-list field. The field is always writable
 * and sortable, and it declares a TagLib metadata requirement. Resolve forwards each FileMeta
 * straight to that delegate. The tooltip is the detail text followed by the group label in
 * parentheses.
 */
using System.Runtime.InteropServices;

using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Models.RenameList.Fields;

/// <summary>
/// Rename-list field backed by a native audio overlay resolver.
/// </summary>

[StructLayout(LayoutKind.Auto)]
internal sealed class NativeAudioOverlayRenameListField : RenameListField
{
	public string Key { get; }
	private readonly Func<FileMeta, string> _resolve;

	public NativeAudioOverlayRenameListField(
		string groupId,
		string groupPath,
		string key,
		string displayName,
		string tipDetail,
		string groupLabel,
		FilterTarget writeTarget,
		Func<FileMeta, string> resolve,
		int? defaultWidth = 160)
		: base(
			groupId: groupId,
			groupPath: groupPath,
			propertyKey: key,
			displayName: displayName,
			defaultWidth: defaultWidth,
			isWriteSupported: true,
			isSortable: true,
			metadataRequirement: RenameListMetadataRequirement.TagLib,
			writeTarget: writeTarget,
			tip: AppendGroupTip(tipDetail, groupLabel))
	{
		// This check runs only after the base constructor has completed, so a null resolver makes
		// construction throw rather than failing on the first Resolve call.
		ArgumentNullException.ThrowIfNull(resolve);
		Key = key;
		_resolve = resolve;
	}

	public override string Resolve(FileMeta meta)
		=> _resolve(meta);

	/// <summary>
	/// For example, a detail of "RIFF INFO key ISFT." with the label "RIFF INFO" gives "RIFF INFO
	/// key ISFT. (RIFF INFO)".
	/// </summary>
	internal static string AppendGroupTip(string tipDetail, string groupLabel)
		=> tipDetail + " (" + groupLabel + ")";
}
