namespace Zenterel.App.Ui.Services.Update;

/// <summary>One update check (Help ▸ Check for updates, and the start-up check).</summary>
public interface IUpdateChecker
{
    Task<UpdateCheckResult> CheckAsync(CancellationToken cancellationToken = default);
}
