using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.Services.Help;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Date formats offered by the date token editors, and the link to the date-format help page.</summary>
internal static class DateFormatExamples
{
    public const string HelpFileName = "date-formats.html";

    public static IReadOnlyList<string> All { get; } =
    [
        "yyyy-MM-dd",
        "yyyyMMdd",
        "yyyy-MM-dd_HH-mm-ss",
        "yyyyMMdd_HHmmss",
        "dd.MM.yyyy",
        "MM-dd-yyyy",
        "yyyy",
        "MMMM yyyy",
        "HH-mm-ss",
    ];

    public static ICommand OpenHelpCommand { get; } = new RelayCommand(() => new HelpHost().TryOpen(HelpFileName, out _));
}
