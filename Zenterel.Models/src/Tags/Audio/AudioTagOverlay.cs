using Zenterel.Models.Tags.Audio.Apple;

namespace Zenterel.Models.Tags.Audio;

/// <summary>
/// In-memory copy of a file's audio tags, one key/value block per tag format (Apple atoms as rows). The Preview
/// overlay collects edits; commit writes the difference to the Original overlay.
/// </summary>
public sealed class AudioTagOverlay : IEquatable<AudioTagOverlay>
{
    private readonly SortedDictionary<AudioTagBlockKind, SortedDictionary<string, string>> _blocks = [];

    public AppleTagData? Apple { get; set; }

    public IEnumerable<AudioTagBlockKind> PresentBlockKinds =>
        Apple is null ? _blocks.Keys : _blocks.Keys.Append(AudioTagBlockKind.Apple).Order();

    public bool HasBlock(AudioTagBlockKind kind) =>
        kind == AudioTagBlockKind.Apple ? Apple is not null : _blocks.ContainsKey(kind);

    /// <summary>The key/value block of one format; null when the file has none (Apple atoms: see <see cref="Apple"/>).</summary>
    public IReadOnlyDictionary<string, string>? GetBlock(AudioTagBlockKind kind) => _blocks.GetValueOrDefault(kind);

    public string? GetField(AudioTagBlockKind kind, string key) =>
        _blocks.TryGetValue(kind, out SortedDictionary<string, string>? block) && block.TryGetValue(key, out string? value)
            ? value
            : null;

    /// <summary>Sets one field, creating the block; null removes the field (the block stays, possibly empty).</summary>
    public void SetField(AudioTagBlockKind kind, string key, string? value)
    {
        if (!_blocks.TryGetValue(kind, out SortedDictionary<string, string>? block))
        {
            if (value is null)
            {
                return;
            }

            block = new SortedDictionary<string, string>(_KeyComparer(kind));
            _blocks[kind] = block;
        }

        if (value is null)
        {
            block.Remove(key);
        }
        else
        {
            block[key] = value;
        }
    }

    public void RemoveBlock(AudioTagBlockKind kind)
    {
        if (kind == AudioTagBlockKind.Apple)
        {
            Apple = null;
        }

        _blocks.Remove(kind);
    }

    public AudioTagOverlay Clone()
    {
        AudioTagOverlay copy = new() { Apple = Apple };
        foreach ((AudioTagBlockKind kind, SortedDictionary<string, string> block) in _blocks)
        {
            copy._blocks[kind] = new SortedDictionary<string, string>(block, block.Comparer);
        }

        return copy;
    }

    public bool Equals(AudioTagOverlay? other)
    {
        if (other is null || !Equals(Apple, other.Apple) || _blocks.Count != other._blocks.Count)
        {
            return false;
        }

        foreach ((AudioTagBlockKind kind, SortedDictionary<string, string> block) in _blocks)
        {
            if (!other._blocks.TryGetValue(kind, out SortedDictionary<string, string>? theirs)
                || block.Count != theirs.Count
                || block.Any(pair => !theirs.TryGetValue(pair.Key, out string? value) || value != pair.Value))
            {
                return false;
            }
        }

        return true;
    }

    public override bool Equals(object? obj) => Equals(obj as AudioTagOverlay);

    public override int GetHashCode() => HashCode.Combine(_blocks.Count, Apple);

    private static StringComparer _KeyComparer(AudioTagBlockKind kind) =>
        kind is AudioTagBlockKind.Xiph or AudioTagBlockKind.Ape or AudioTagBlockKind.Asf
            ? StringComparer.OrdinalIgnoreCase
            : StringComparer.Ordinal;
}

/// <summary>Reads single fields of the native blocks for columns and tokens.</summary>
public static class AudioOverlayBlockFieldIo
{
    public static string? GetXiphFieldString(AudioTagOverlay overlay, string key) =>
        overlay.GetField(AudioTagBlockKind.Xiph, key);

    public static string? GetRiffInfoFieldString(AudioTagOverlay overlay, string key) =>
        overlay.GetField(AudioTagBlockKind.RiffInfo, key);
}
