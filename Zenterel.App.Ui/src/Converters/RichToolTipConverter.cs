using System.Globalization;
using Avalonia.Data.Converters;

namespace Zenterel.App.Ui.Converters;

/// <summary>
/// A tooltip from a bound text (null or blank: no tooltip); when the bound value is not a text, the tip named by the
/// converter parameter.
/// </summary>
public sealed class RichToolTipConverter : IValueConverter
{
    public static RichToolTipConverter Instance { get; } = new();

    private static readonly Dictionary<string, string> s_keyToTip = new(StringComparer.Ordinal)
    {
        ["trigger.space.neighbor"] = "Insert the separator only where the neighbouring character is a letter or a digit.",
    };

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        string text => string.IsNullOrWhiteSpace(text) ? null : text,
        _ => parameter is string key ? s_keyToTip.GetValueOrDefault(key) : null,
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
