/*
 * Closed set of update-check outcomes: the private constructor lets only the nested records derive
 * from it.
 */
namespace Zenterel.App.Ui.Services.Update;

public abstract record UpdateCheckResult
{
    private UpdateCheckResult()
    {
    }

    public sealed record UpToDate : UpdateCheckResult;

    public sealed record Available(InstallBucket Bucket, string RemoteVersion) : UpdateCheckResult;

    public sealed record Failed : UpdateCheckResult;

    public sealed record StoreManaged : UpdateCheckResult;
}
