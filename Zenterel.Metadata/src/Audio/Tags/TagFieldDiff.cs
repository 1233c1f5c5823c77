namespace Zenterel.Metadata.Audio.Tags;

/// <summary>Writes the difference between two keyed field sets: removed keys, then changed or added ones.</summary>
internal static class TagFieldDiff
{
    /// <param name="original">The fields as they are in the file.</param>
    /// <param name="preview">The fields as they should be.</param>
    /// <param name="equals">True when the original value and the preview value are the same.</param>
    /// <param name="remove">Clears the field with this key.</param>
    /// <param name="write">Writes the preview value; the first argument is the original value, or default when new.</param>
    public static void Apply<TState>(
        IReadOnlyDictionary<string, TState> original,
        IReadOnlyDictionary<string, TState> preview,
        Func<TState, TState, bool> equals,
        Action<string> remove,
        Action<TState?, TState> write)
    {
        foreach (string key in original.Keys.Where(key => !preview.ContainsKey(key)).ToList())
        {
            remove(key);
        }

        foreach ((string key, TState row) in preview)
        {
            if (!original.TryGetValue(key, out TState? prior))
            {
                write(default, row);
            }
            else if (!equals(prior, row))
            {
                write(prior, row);
            }
        }
    }
}
