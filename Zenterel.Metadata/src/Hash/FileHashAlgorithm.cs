namespace Zenterel.Metadata.Hash;

/// <summary>The checksums a file can be hashed with; <see cref="Md5"/> is the default (0).</summary>
public enum FileHashAlgorithm
{
    Md5,
    Sha1,
    Sha256,
    Crc32,
}
