// Stand-in for ExifLibNet (ExifLibrary): the ordered property list of an image file, with the
// Get/Set/Remove/Add calls 003's ExifPacketIo makes. Set replaces a property of the same tag in place
// (or appends); Add appends; Remove(tag) takes every property of the tag out.
namespace ExifLibrary;

/// <summary>The properties of one image, in file order.</summary>
public sealed class ExifPropertyCollection
{
    private readonly List<ExifProperty> _items = [];

    internal IReadOnlyList<ExifProperty> Items => _items;

    /// <summary>The first property with <paramref name="tag"/>, or null.</summary>
    public ExifProperty? Get(ExifTag tag) => _items.Find(p => p.Tag == tag);

    public void Set(ExifTag tag, string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        if (WindowsByteString.IsWindowsTag(tag)) Set(new WindowsByteString(tag, value));
        else if (IsDateTag(tag) && ExifDateTime.TryParse(value, out var parsed)) Set(new ExifDateTime(tag, parsed));
        else Set(new ExifAscii(tag, value));
    }

    public void Set(ExifTag tag, DateTime value) => Set(new ExifDateTime(tag, value));

    public void Set(ExifTag tag, ushort value) => Set(new ExifUShort(tag, value));

    public void Set(ExifTag tag, uint value) => Set(new ExifUInt(tag, value));

    /// <summary>Puts <paramref name="property"/> where the first property of its tag is (dropping any
    /// others of that tag), or appends it when there is none.</summary>
    public void Set(ExifProperty property)
    {
        ArgumentNullException.ThrowIfNull(property);
        var index = _items.FindIndex(p => p.Tag == property.Tag);
        if (index < 0)
        {
            _items.Add(property);
            return;
        }

        _items[index] = property;
        for (var i = _items.Count - 1; i > index; i--)
        {
            if (_items[i].Tag == property.Tag) _items.RemoveAt(i);
        }
    }

    /// <summary>Appends <paramref name="property"/> at the end of the list.</summary>
    public void Add(ExifProperty property)
    {
        ArgumentNullException.ThrowIfNull(property);
        _items.Add(property);
    }

    /// <summary>Removes every property with <paramref name="tag"/>; true if there was one.</summary>
    public bool Remove(ExifTag tag) => _items.RemoveAll(p => p.Tag == tag) > 0;

    /// <summary>Removes this very property; true if it was present.</summary>
    public bool Remove(ExifProperty property) => _items.Remove(property);

    internal static bool IsDateTag(ExifTag tag)
        => tag is ExifTag.DateTime or ExifTag.DateTimeOriginal or ExifTag.DateTimeDigitized;
}
