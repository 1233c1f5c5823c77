using Avalonia;
using Avalonia.Headless;

using UiApp = Zenterel.App.Ui.App;

[assembly: AvaloniaTestApplication(typeof(Zenterel.Tests.Ui.UiTestApp))]

namespace Zenterel.Tests.Ui;

/// <summary>The desktop app's own App (theme, brushes, fonts) on the headless platform.</summary>
public static class UiTestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<UiApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
