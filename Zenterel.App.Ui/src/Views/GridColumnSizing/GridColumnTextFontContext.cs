using Avalonia.Media;
using Zenterel.Engine;

namespace Zenterel.App.Ui.Views.GridColumnSizing;

/// <summary>Matches <c>DataGrid</c> <c>RowHeight="26" FontSize="12"</c> for rename list cells.</summary>
internal readonly struct GridColumnTextFontContext
{
	/// <summary>
	/// Keep AppChromeFontSize equal to the grid's FontSize, or measured column widths won't match the rendered
	/// text.
	/// </summary>
	internal static GridColumnTextFontContext AppChrome { get; } =
		new(AppChromeFonts.AppChromeFamily, AppChromeFonts.AppChromeFontSize);

	internal static GridColumnTextFontContext AppChromeFixedWidth { get; } =
		new(AppChromeFonts.AppChromeFixedWidthFamily, AppChromeFonts.AppChromeFontSize);

	private GridColumnTextFontContext(FontFamily fontFamily, double fontSize)
	{
		FontFamily = fontFamily;
		FontSize = fontSize;
	}

	internal FontFamily FontFamily { get; }
	internal double FontSize { get; }

	/// <summary>
	/// Returns one of the two shared instances rather than building one per call.
	/// </summary>
	internal static GridColumnTextFontContext ForRenameList(bool useFixedWidthFont) =>
		useFixedWidthFont ? AppChromeFixedWidth : AppChrome;
}
