/*
 * Supplies the RSA public key that license seals are verified against, parsed from an embedded PEM
 * block on each call.
 */
using System;
using System.Security.Cryptography;

namespace Zenterel.Engine.License;

public static class LicensePublicKey
{
    private const string ProductionPem = """
-----BEGIN PUBLIC KEY-----
MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDPI331StKa/nCs/GL+xaEkHOd/
Rj7h8CEVdZ4p9Dttw97ZJqE23/bybuEJUIW+Kpfo5mZlVwEfl58+jLY2EydPCjPR
zzNTNAr2hISDep4COlBGhfgu0dAOShW28bjqKnsZBMXajLq55aSznTfy2N6gV4on
LwojV3Oivjgu3MljkwIDAQAB
-----END PUBLIC KEY-----
""";

    /// <summary>
    /// Each call returns a new RSA instance that the caller then owns; LicenseService disposes the
    /// one it is given.
    /// </summary>
    public static RSA CreateVerifier()
    {
        var rsa = RSA.Create();
        rsa.ImportFromPem(ProductionPem.AsSpan());
        return rsa;
    }
}
