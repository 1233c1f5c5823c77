using System.Xml.Linq;
using Zenterel.Models.Filters;

namespace Zenterel.Engine.Migration;

/// <summary>
/// Converts one previous-version preset file (<c>*.mps</c>, XML) into a <see cref="FilterPreset"/> named after the file.
/// Every <c>&lt;Filter Type="…" Enabled="…"&gt;</c> element becomes a chain step in file order; its options are read from
/// its <c>&lt;State&gt;</c> child (or from the element itself when there is none) by
/// <see cref="Zenterel7PresetFilterMapper"/>. Filters that cannot be mapped are left out with a warning.
/// </summary>
public static class Zenterel7PresetConverter
{
    private const string FilterElement = "Filter";

    /// <summary>Where list files (Casing, Replace, Name List) are looked for: the old user-data folder and its subfolders.</summary>
    public static IReadOnlyList<string> DefaultListSearchDirectories(string rootPath)
    {
        List<string> directories = [rootPath];
        if (Directory.Exists(rootPath))
        {
            directories.AddRange(Directory.GetDirectories(rootPath).Order(StringComparer.OrdinalIgnoreCase));
        }

        return directories;
    }

    /// <summary>Reads <paramref name="path"/>; throws for a file that is missing or not XML.</summary>
    public static Zenterel7PresetConversionResult ConvertFile(string path, IReadOnlyList<string>? listSearchDirectories)
    {
        ArgumentNullException.ThrowIfNull(path);
        XDocument document = XDocument.Load(path, LoadOptions.PreserveWhitespace);
        List<string> directories = [.. listSearchDirectories ?? [], Path.GetDirectoryName(Path.GetFullPath(path))!];
        List<string> warnings = [];
        List<FilterChainStep> steps = [];

        IEnumerable<XElement> filters = document.Root is null
            ? []
            : document.Root.DescendantsAndSelf()
                .Where(e => e.Name.LocalName == FilterElement && !e.Ancestors().Any(a => a.Name.LocalName == FilterElement));
        foreach (XElement filter in filters)
        {
            string typeKey = (filter.Attribute("Type")?.Value ?? "").Trim();
            XElement inner = Zenterel7PresetXml.Child(filter, "State") ?? filter;
            if (!Zenterel7PresetFilterMapper.IsKnownType(typeKey))
            {
                warnings.Add($"skipped filter {(typeKey.Length == 0 ? "(no type)" : typeKey)} (not known to this version).");
                continue;
            }

            int warningCount = warnings.Count;
            BaseFilter? created;
            try
            {
                created = Zenterel7PresetFilterMapper.TryCreate(typeKey, inner, directories, warnings);
            }
            catch (Exception ex) when (ex is ArgumentException or FormatException or InvalidOperationException)
            {
                warnings.Add($"skipped filter {typeKey} ({ex.Message}).");
                continue;
            }

            if (created is null)
            {
                if (warnings.Count == warningCount)
                {
                    warnings.Add($"skipped filter {typeKey}.");
                }

                continue;
            }

            bool enabled = !bool.TryParse(filter.Attribute("Enabled")?.Value, out bool flag) || flag;
            steps.Add(new FilterChainStep(enabled, created));
        }

        var preset = new FilterPreset(Path.GetFileNameWithoutExtension(path), new FilterChain(steps));
        return new Zenterel7PresetConversionResult(preset, warnings);
    }
}
