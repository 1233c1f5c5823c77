using System;
using System.Globalization;

namespace Zenterel.Models.Media;

/// <summary>Formats a date taken (or any date) for the Rename List columns and token strings.</summary>
public static class DateTimeValueDisplay
{
	public static string FormatColumn(DateTime? dateTaken)
	{
		if(dateTaken is null || dateTaken.Value == default)
			return string.Empty;
		return dateTaken.Value.ToString("G", CultureInfo.CurrentCulture);
	}

	public static string FormatToken(DateTime? dateTaken, string format)
	{
		ArgumentNullException.ThrowIfNull(format);
		if(dateTaken is null)
			return string.Empty;
		return dateTaken.Value.ToString(format, CultureInfo.InvariantCulture);
	}
}
