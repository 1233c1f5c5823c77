namespace Zenterel.Metadata.Image.Tags;

/// <summary>A captured top-level PNG chunk (4-byte type, data without length or CRC).</summary>
public readonly record struct PngChunk(string Type, byte[] Data);
