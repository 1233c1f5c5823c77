/*
 * Hashes a file holding the three ASCII bytes "abc" with each algorithm keyword and compares the
 * lower-case hex result with the widely published digests for that input.
 */
using Zenterel.Metadata.Hash;

namespace Zenterel.Tests.Metadata;

public class FileHashReaderTests
{
    [Theory]
    [InlineData("md5", "900150983cd24fb0d6963f7d28e17f72")]
    [InlineData("sha1", "a9993e364706816aba3e25717850c26c9cd0d89d")]
    [InlineData("sha256", "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad")]
    [InlineData("crc32", "352441c2")]
    public void ChecksumMatchesTheKnownValue(string keyword, string expected)
    {
        using var files = new SampleFiles();
        string path = files.Write("abc.txt", "abc"u8.ToArray());

        // The keyword must parse first, so an unknown name fails here and not inside Compute.
        Assert.True(FileHashAlgorithms.TryParseKeyword(keyword, out FileHashAlgorithm algorithm));
        Assert.Equal(expected, FileHashReader.Compute(path, algorithm));
    }
}
