using System.Globalization;

using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Zenterel.App.Ui.Converters;

/// <summary>Radio buttons over an enum: checked when the value equals the parameter; checking sets the parameter.</summary>
public sealed class EnumToBooleanConverter : IValueConverter
{
  public static EnumToBooleanConverter Instance { get; } = new();

  public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
    value is not null && value.Equals(parameter);

  public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
    value is true && parameter is not null ? parameter : BindingOperations.DoNothing;
}

/// <summary>A pair of radio buttons over a bool: the parameter (<see cref="True"/> or <see cref="False"/>) is the value each stands for.</summary>
public sealed class BooleanToRadioConverter : IValueConverter
{
  public static BooleanToRadioConverter Instance { get; } = new();

  public static bool True => true;

  public static bool False => false;

  public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
    value is bool flag && parameter is bool wanted && flag == wanted;

  public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
    value is true && parameter is bool wanted ? wanted : BindingOperations.DoNothing;
}
