namespace Zenterel.App.Ui.Services.Update;

/// <summary>How this copy was installed, which decides how an update is offered.</summary>
public enum InstallBucket
{
    Other,
    Chocolatey,
}
