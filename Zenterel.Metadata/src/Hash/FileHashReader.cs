using System.Buffers.Binary;
using System.Diagnostics;
using System.IO.Hashing;
using System.Security.Cryptography;
using Zenterel.Utils;

namespace Zenterel.Metadata.Hash;

/// <summary>
/// Streams a file through the requested digest and returns the lowercase-hex encoding.
/// One open path (<see cref="FileMode.Open"/>) and one read buffer (64 KiB,
/// <see cref="FileOptions.SequentialScan"/>) for all four algorithms.
/// </summary>
public static class FileHashReader
{
    /// <summary>Returns the lowercase-hex digest of <paramref name="absolutePath"/>.</summary>
    public static string Compute(string absolutePath, FileHashAlgorithm algorithm)
    {
        absolutePath.RequireExistingRegularFile();

        using var stream = new FileStream(absolutePath, FileMode.Open, FileAccess.Read, FileShare.Read,
            65536, FileOptions.SequentialScan);

        return algorithm switch
        {
            FileHashAlgorithm.Md5 => Convert.ToHexStringLower(MD5.HashData(stream)),
            FileHashAlgorithm.Sha1 => Convert.ToHexStringLower(SHA1.HashData(stream)),
            FileHashAlgorithm.Sha256 => Convert.ToHexStringLower(SHA256.HashData(stream)),
            FileHashAlgorithm.Crc32 => _ComputeCrc32Hex(stream),
            _ => throw new UnreachableException(),
        };
    }

    /// <summary>
    /// Output length in hex characters for an algorithm.
    /// </summary>
    public static int HexLength(FileHashAlgorithm algorithm) => algorithm switch
    {
        FileHashAlgorithm.Md5 => 32,
        FileHashAlgorithm.Sha1 => 40,
        FileHashAlgorithm.Sha256 => 64,
        FileHashAlgorithm.Crc32 => 8,
        _ => throw new UnreachableException(),
    };

    /// <summary>
    /// Streams <paramref name="stream"/> through <see cref="Crc32"/> and formats the
    /// 32-bit result big-endian as 8 hex chars.
    /// </summary>
    private static string _ComputeCrc32Hex(Stream stream)
    {
        var hasher = new Crc32();
        hasher.Append(stream);

        Span<byte> hashBytes = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(hashBytes, hasher.GetCurrentHashAsUInt32());

        return Convert.ToHexStringLower(hashBytes);
    }
}
