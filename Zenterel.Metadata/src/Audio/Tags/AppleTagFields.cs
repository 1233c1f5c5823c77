using System.Collections.Immutable;

using Zenterel.Models.Tags.Audio.Apple;
using Zenterel.Utils;

using TagLib;
using Mpeg4 = TagLib.Mpeg4;

namespace Zenterel.Metadata.Audio.Tags;

/// <summary>
/// Read/apply machinery for Apple's <c>ilst</c> tag on MPEG-4 files:
/// every text atom is read as a row keyed by its 4-byte atom type.
/// </summary>
/// <remarks>
/// Applying diffs the original and preview rows per atom type
/// (<see cref="TagFieldDiff.Apply{TState}"/>): removed atoms are cleared, changed or
/// added atoms are written, and unchanged atoms are left untouched.
/// </remarks>
internal static class AppleTagFields
{
    public static AppleTagData Read(TagLib.File file)
    {
        // create: false keeps a read from adding an Apple tag. A missing or empty tag yields null.
        TagLib.Tag tag = file.GetTag(TagTypes.Apple, create: false);

        if (tag is not Mpeg4.AppleTag { IsEmpty: false } apple)
        {
            return null;
        }

        // Every distinct 4-byte atom type, keyed by its hex form; the first occurrence wins.
        SortedDictionary<string, ByteVector> atoms = new(StringComparer.Ordinal);

        foreach (Mpeg4.Box box in apple)
        {
            byte[] type = box.BoxType.Data;

            // Only 4-byte atom types are keyed, matching the 4-byte type passed back to SetText.
            if (type is not { Length: 4 })
            {
                continue;
            }

            string key = AppleAtomKeys.ToHex(type);

            // GetText reads by type, so a repeated atom type is read once.
            if (!atoms.ContainsKey(key))
            {
                atoms[key] = box.BoxType;
            }
        }

        List<AppleAtomRow> rows = [];

        foreach (ByteVector type in atoms.Values)
        {
            string[] native = apple.GetText(type);

            if (native is not { Length: > 0 })
            {
                continue;
            }

            // Values are trimmed and empties dropped; an atom with nothing left produces no row.
            ImmutableArray<string> values = native.TrimNonEmpty();

            if (values.Length is 0)
            {
                continue;
            }

            rows.Add(new AppleAtomRow
            {
                AtomType = [.. type.Data],
                Values = values,
            });
        }

        // No usable text rows is reported the same way as no tag.
        if (rows.Count is 0)
        {
            return null;
        }

        // Sorting makes row order independent of box order in the file.
        rows.Sort(AppleAtomRow.Compare);

        return new AppleTagData { Atoms = [.. rows] };
    }

    public static void Apply(
        TagLib.File file, AppleTagData original, AppleTagData preview)
    {
        // Unchanged data writes nothing and creates no tag.
        if (Equals(original, preview))
        {
            return;
        }

        // The cast assumes the file carries an Apple tag, as MPEG-4 files do.
        Mpeg4.AppleTag live = (Mpeg4.AppleTag)file.GetTag(TagTypes.Apple, create: true);

        // With no original, there is nothing to remove, and every preview row is written.
        if (original is null)
        {
            foreach (AppleAtomRow row in preview.Atoms)
            {
                _SetAtom(live, row);
            }

            return;
        }

        // Removed atoms are cleared by setting empty text under the type decoded from the hex key.
        // Changed and added atoms are rewritten whole.
        TagFieldDiff.Apply(
            _IndexAtoms(original.Atoms),
            _IndexAtoms(preview.Atoms),
            static (prior, row) => prior.Equals(row),
            hex => live.SetText(Convert.FromHexString(hex), Array.Empty<string>()),
            (_, row) => _SetAtom(live, row));
    }

    private static void _SetAtom(Mpeg4.AppleTag live, AppleAtomRow row)
    {
        live.SetText([.. row.AtomType], [.. row.Values.AsSpan()]);
    }

    private static Dictionary<string, AppleAtomRow> _IndexAtoms(ImmutableArray<AppleAtomRow> atoms)
    {
        Dictionary<string, AppleAtomRow> index = new(StringComparer.Ordinal);

        foreach (AppleAtomRow row in atoms)
        {
            // A repeated atom type keeps its last row.
            index[AppleAtomKeys.ToHex(row.AtomType.AsSpan())] = row;
        }

        return index;
    }
}
