using System.Net.Http;
using System.Reflection;

using Serilog;

using Zenterel.App.Ui.Services.Shell;
using Zenterel.Engine.Config;

namespace Zenterel.App.Ui.Services.Update;

/// <summary>
/// Compares this build's version with the feed's (address from the engine config's Update.FeedUrl).
/// A blank address, an unreachable feed or an unreadable answer give <see cref="UpdateCheckResult.Failed"/>; a copy
/// installed from the Microsoft Store (it runs with a package identity) gets <see cref="UpdateCheckResult.StoreManaged"/>.
/// </summary>
public sealed class UpdateChecker : IUpdateChecker
{
    private static readonly HttpClient s_http = new() { Timeout = TimeSpan.FromSeconds(10) };

    public async Task<UpdateCheckResult> CheckAsync(CancellationToken cancellationToken = default)
    {
        if (WindowsAppPackage.IsRunningWithIdentity())
            return new UpdateCheckResult.StoreManaged();

        var feedUrl = ConfigStore.Update.FeedUrl?.Trim();
        if (string.IsNullOrEmpty(feedUrl))
            return new UpdateCheckResult.Failed();

        var localVersion = _LocalVersion();
        string? remoteVersion;
        try
        {
            remoteVersion = await new WebsiteUpdateFeedClient(s_http, feedUrl)
                                  .GetChannelVersionAsync(localVersion.Contains('-'), cancellationToken)
                                  .ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is InvalidOperationException or UriFormatException or NotSupportedException)
        {
            Log.Warning(ex, "Update feed address {FeedUrl} is not usable.", feedUrl);
            return new UpdateCheckResult.Failed();
        }

        ConfigStore.Update.LastCheckUtc = DateTime.UtcNow;
        if (remoteVersion is null || _Parse(remoteVersion) is not { } remote || _Parse(localVersion) is not { } local)
            return new UpdateCheckResult.Failed();
        return remote > local ? new UpdateCheckResult.Available(_Bucket(), remoteVersion) : new UpdateCheckResult.UpToDate();
    }

    /// <summary>A copy that runs from Chocolatey's package folder (<c>…\chocolatey\lib\…</c>) was installed by Chocolatey.</summary>
    private static InstallBucket _Bucket() =>
        (Environment.ProcessPath ?? "").Contains(@"\chocolatey\lib\", StringComparison.OrdinalIgnoreCase) ? InstallBucket.Chocolatey : InstallBucket.Other;

    private static string _LocalVersion()
    {
        var assembly = typeof(UpdateChecker).Assembly;
        return assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
               ?? assembly.GetName().Version?.ToString() ?? "0.0.0";
    }

    // "1.2.3-beta.1" compares as 1.2.3.0.
    private static Version? _Parse(string text) =>
        Version.TryParse(text.Split('-', '+')[0].TrimStart('v', 'V'), out var v)
            ? new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0))
            : null;
}
