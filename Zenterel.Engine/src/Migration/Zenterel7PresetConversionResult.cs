using Zenterel.Models.Filters;

namespace Zenterel.Engine.Migration;

/// <summary>One previous-version preset file converted: the preset (possibly with no steps) and the notes on what was not mapped.</summary>
public sealed record Zenterel7PresetConversionResult(FilterPreset Preset, IReadOnlyList<string> Warnings);
