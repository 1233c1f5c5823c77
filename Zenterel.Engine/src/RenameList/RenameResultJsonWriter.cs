/*
 * Counts results by status, wraps the counts with the preset name and dry-run flag in a summary,
 * and writes the summary as indented camel-case JSON to the given path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Zenterel.Models.Rename;

namespace Zenterel.Engine.RenameList;

/// <summary>
/// Writes <see cref="RenameResultSummary"/> JSON for requisition / dry-run output.
/// </summary>
public static class RenameResultJsonWriter
{
	/// <summary>
	/// Relaxed escaping writes non-ASCII letters and HTML-sensitive symbols literally instead of as
	/// escape codes, which keeps file names readable in the output.
	/// </summary>
	private static readonly JsonSerializerOptions s_JsonOptions = new()
	{
		WriteIndented = true,
		PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
	};

	public static void WriteFile(
		string outputFilePath,
		string? presetName,
		bool dryRun,
		IReadOnlyList<RenameResultItem> results)
	{
		ArgumentNullException.ThrowIfNull(outputFilePath);
		ArgumentNullException.ThrowIfNull(results);

		var successes = _CountStatus(results, RenameStatus.Success);
		var noChanges = _CountStatus(results, RenameStatus.NoChange);
		var errors = _CountErrors(results);

		var summary = new RenameResultSummary(
			presetName,
			dryRun,
			results.Count,
			successes,
			noChanges,
			errors,
			results);

		var json = JsonSerializer.Serialize(summary, s_JsonOptions);
		// The path is trimmed before use, and its parent folder is created when there is one. A
		// bare file name has no directory part, so it is written to the current directory.
		var path = outputFilePath.Trim();
		var directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrWhiteSpace(directory))
		{
			Directory.CreateDirectory(directory);
		}

		File.WriteAllText(path, json);
	}

	/// <summary>
	/// NoChangeError counts as an error, not a no-change, so it is excluded from the noChanges
	/// count; any other unmatched status counts only toward the total.
	/// </summary>
	private static int _CountErrors(IReadOnlyList<RenameResultItem> results)
	{
		return results.Count(item =>
			item.Status is RenameStatus.Error or RenameStatus.NoChangeError);
	}

	private static int _CountStatus(IReadOnlyList<RenameResultItem> results, RenameStatus status)
	{
		return results.Count(item => item.Status == status);
	}
}
