/*
 * One catalog row: a merged field, its key, label, tip, kind and slots.
 */
using System.Collections.Generic;

namespace Zenterel.Models.Tags.Image;

public sealed record ImageTagFieldInfo(
	ImageTagField Field,
	string Key,
	string Label,
	string Tip,
	ImageTagFieldKind Kind,
	IReadOnlyList<ImageTagFieldSlot> Slots);
