/*
 * Catalog row: semantic field, its key, display label and tip.
 */
namespace Zenterel.Models.Tags.Audio;

public sealed record SemanticAudioTagField(SemanticAudioField Field, string Key, string Label, string Tip);
