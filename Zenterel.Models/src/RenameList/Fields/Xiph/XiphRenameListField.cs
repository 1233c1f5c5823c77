/*
 * Exposes one Xiph comment key as a rename-list column. The constructor gives the base the key,
 * its label, a filter target and a tooltip, and Resolve reads that key's value from a file's audio
 * tag overlay.
 */
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.Xiph;

namespace Zenterel.Models.RenameList.Fields.Xiph;

/// <summary>
/// One Xiph <c>KEY=value</c> pair from audio containers.
/// Hover copy comes from <see cref="XiphKeyLabels"/>.
/// </summary>
internal sealed class XiphRenameListField : RenameListField
{
  public string Key { get; }

  public XiphRenameListField(string key)
    : base(XiphRenameListFields.Group, XiphRenameListFields.GroupPath, key, XiphKeyLabels.For(key), 160,
      isWriteSupported: true, isSortable: true, RenameListMetadataRequirement.TagLib,
      new Zenterel.Models.Filters.XiphFieldTarget(key), _Tip(key))
  {
    Key = key;
  }

  public override string? Resolve(FileMeta meta)
  {
    return AudioOverlayBlockFieldIo.GetXiphFieldString(meta.AudioTagOverlay, Key);
  }

  private static string _Tip(string key)
  {
    // Without a known tip, a generic sentence names the key, so key FOO gives "Xiph comment key
    // FOO. (Xiph)".
    string body = XiphKeyLabels.Tip(key) ?? $"Xiph comment key {key}.";
    return $"{body} (Xiph)";
  }
}
