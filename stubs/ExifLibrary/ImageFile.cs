// Stand-in for ExifLibNet (ExifLibrary): the image-file entry point (FromBuffer picks JPEG or GIF by the
// file's signature) and the "cannot open" exceptions that 003's ExifPacketIo catches.
namespace ExifLibrary;

/// <summary>An image file whose metadata properties can be read, changed and saved.</summary>
public abstract class ImageFile
{
    public ExifPropertyCollection Properties { get; } = new();

    /// <summary>Opens a whole JPEG or GIF file held in <paramref name="data"/>.</summary>
    /// <exception cref="UnknownImageFormatException">The signature is neither JPEG nor GIF.</exception>
    public static ImageFile FromBuffer(byte[] data)
    {
        ArgumentNullException.ThrowIfNull(data);
        if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xD8) return new JPEGFile(data);
        if (data.Length >= 6 && data[0] == (byte)'G' && data[1] == (byte)'I' && data[2] == (byte)'F')
            return new GIFFile(data);
        throw new UnknownImageFormatException("The data is not a JPEG or GIF file.");
    }

    /// <summary>Writes the whole file, with the current properties, to <paramref name="stream"/>.</summary>
    public abstract void Save(Stream stream);
}

/// <summary>The data cannot be opened as an image file.</summary>
public class NotValidImageFileException : Exception
{
    public NotValidImageFileException(string message) : base(message) { }
}

public class NotValidJPEGFileException : NotValidImageFileException
{
    public NotValidJPEGFileException(string message) : base(message) { }
}

public class NotValidGIFFileException : NotValidImageFileException
{
    public NotValidGIFFileException(string message) : base(message) { }
}

public class NotValidPNGFileException : NotValidImageFileException
{
    public NotValidPNGFileException(string message) : base(message) { }
}

public class NotValidTIFFileException : NotValidImageFileException
{
    public NotValidTIFFileException(string message) : base(message) { }
}

/// <summary>The file's EXIF (TIFF) block is malformed.</summary>
public class NotValidExifFileException : NotValidImageFileException
{
    public NotValidExifFileException(string message) : base(message) { }
}

/// <summary>The file's format is not one this library opens.</summary>
public class UnknownImageFormatException : Exception
{
    public UnknownImageFormatException(string message) : base(message) { }
}
