// Stand-in for ExifLibNet (ExifLibrary): a GIF file split into its blocks. Comment extensions (0x21 0xFE)
// become GIFComment properties (tag 1000000) that remember the block they stood before; every other block
// is kept byte for byte. Save writes each comment before its block (before the trailer when that block is gone).
using System.Text;

namespace ExifLibrary;

/// <summary>One block of a GIF file's data stream.</summary>
public abstract class GIFBlock
{
    internal abstract void WriteTo(Stream stream);
}

/// <summary>The GIF trailer (0x3B).</summary>
public sealed class GIFTerminator : GIFBlock
{
    internal override void WriteTo(Stream stream) => stream.WriteByte(0x3B);
}

/// <summary>Any other GIF block (image, graphic control, application, plain text), kept verbatim.</summary>
internal sealed class GIFRawBlock(byte[] bytes) : GIFBlock
{
    internal override void WriteTo(Stream stream) => stream.Write(bytes);
}

/// <summary>A GIF comment extension: its text and the block it is written before.</summary>
public sealed class GIFComment : ExifProperty
{
    private string _value;

    public GIFComment(ExifTag tag, string value, GIFBlock insertBefore) : base(tag)
    {
        ArgumentNullException.ThrowIfNull(value);
        ArgumentNullException.ThrowIfNull(insertBefore);
        _value = value;
        InsertBefore = insertBefore;
    }

    internal GIFBlock InsertBefore { get; }

    protected override object? _Value
    {
        get => _value;
        set => _value = value?.ToString() ?? string.Empty;
    }

    public override ExifInterOperability Interoperability
    {
        get
        {
            var bytes = Encoding.UTF8.GetBytes(_value);
            return new ExifInterOperability(0xFE, InterOpType.ASCII, (uint)bytes.Length, bytes);
        }
    }

    internal void WriteTo(Stream stream)
    {
        var bytes = Interoperability.Data;
        stream.WriteByte(0x21);
        stream.WriteByte(0xFE);
        for (var at = 0; at < bytes.Length; at += 255)
        {
            var n = Math.Min(255, bytes.Length - at);
            stream.WriteByte((byte)n);
            stream.Write(bytes, at, n);
        }

        stream.WriteByte(0);
    }
}

/// <summary>A GIF file with its comment properties.</summary>
public sealed class GIFFile : ImageFile
{
    private const ExifTag _CommentTag = (ExifTag)ExifTagNumbers.Gif;
    private readonly byte[] _head;
    private readonly byte[] _tail = [];

    internal GIFFile(byte[] data)
    {
        if (data.Length < 13 || !(data.AsSpan(0, 6).SequenceEqual("GIF87a"u8) || data.AsSpan(0, 6).SequenceEqual("GIF89a"u8)))
            throw new NotValidGIFFileException("Not a GIF87a or GIF89a file.");
        var pos = 13 + _ColorTableSize(data[10]);
        if (pos > data.Length) throw new NotValidGIFFileException("The GIF global color table is truncated.");
        _head = data[..pos];

        var pending = new List<string>();
        GIFBlock? block;
        do
        {
            if (pos >= data.Length)
            {
                // No trailer: one is added when the file is saved.
                block = new GIFTerminator();
                Blocks.Add(block);
                _Attach(pending, block);
                break;
            }

            var start = pos;
            switch (data[pos])
            {
                case 0x21:
                    if (pos + 2 > data.Length) throw new NotValidGIFFileException("Truncated GIF extension.");
                    var label = data[pos + 1];
                    pos = _SkipSubBlocks(data, pos + 2, label == 0xFE, out var body);
                    if (label == 0xFE)
                    {
                        pending.Add(ExifAscii.Decode(body));
                        block = null;
                        continue;
                    }

                    block = new GIFRawBlock(data[start..pos]);
                    break;
                case 0x2C:
                    if (pos + 10 > data.Length) throw new NotValidGIFFileException("Truncated GIF image descriptor.");
                    pos += 10 + _ColorTableSize(data[pos + 9]) + 1; // descriptor, local colors, LZW code size
                    if (pos > data.Length) throw new NotValidGIFFileException("Truncated GIF image.");
                    pos = _SkipSubBlocks(data, pos, false, out _);
                    block = new GIFRawBlock(data[start..pos]);
                    break;
                case 0x3B:
                    block = new GIFTerminator();
                    _tail = data[(pos + 1)..];
                    break;
                default:
                    throw new NotValidGIFFileException($"Unknown GIF block 0x{data[pos]:X2} at offset {pos}.");
            }

            Blocks.Add(block);
            _Attach(pending, block);
        }
        while (block is not GIFTerminator);
    }

    /// <summary>The file's blocks other than comments, in file order, ending with the trailer.</summary>
    public List<GIFBlock> Blocks { get; } = [];

    public override void Save(Stream stream)
    {
        ArgumentNullException.ThrowIfNull(stream);
        var comments = Properties.Items.OfType<GIFComment>().ToList();
        stream.Write(_head, 0, 3);
        stream.Write(comments.Count > 0 ? "89a"u8 : _head.AsSpan(3, 3));
        stream.Write(_head, 6, _head.Length - 6);

        var terminatorSeen = false;
        foreach (var block in Blocks)
        {
            if (block is GIFTerminator && !terminatorSeen)
            {
                terminatorSeen = true;
                foreach (var orphan in comments.Where(c => !Blocks.Contains(c.InsertBefore))) orphan.WriteTo(stream);
            }

            foreach (var comment in comments.Where(c => ReferenceEquals(c.InsertBefore, block))) comment.WriteTo(stream);
            block.WriteTo(stream);
        }

        if (!terminatorSeen)
        {
            foreach (var orphan in comments.Where(c => !Blocks.Contains(c.InsertBefore))) orphan.WriteTo(stream);
            stream.WriteByte(0x3B);
        }

        stream.Write(_tail);
    }

    private void _Attach(List<string> pending, GIFBlock before)
    {
        foreach (var text in pending) Properties.Add(new GIFComment(_CommentTag, text, before));
        pending.Clear();
    }

    private static int _ColorTableSize(byte packed) => (packed & 0x80) != 0 ? 3 << ((packed & 7) + 1) : 0;

    /// <summary>Skips data sub-blocks up to and including the zero-length one; returns the position after it
    /// and, when <paramref name="collect"/> is set, their joined contents.</summary>
    private static int _SkipSubBlocks(byte[] data, int pos, bool collect, out byte[] body)
    {
        var content = collect ? new MemoryStream() : null;
        while (true)
        {
            if (pos >= data.Length) throw new NotValidGIFFileException("Truncated GIF data sub-block.");
            var n = data[pos++];
            if (n == 0) break;
            if (pos + n > data.Length) throw new NotValidGIFFileException("Truncated GIF data sub-block.");
            content?.Write(data, pos, n);
            pos += n;
        }

        body = content?.ToArray() ?? [];
        return pos;
    }
}
