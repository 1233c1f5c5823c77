using System.Text.Json.Serialization;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.Id3v2;

namespace Zenterel.Filters.Audio;

/// <summary>
/// One ID3v2 text frame; <see cref="Language"/> and <see cref="Description"/> tell COMM/USLT (language and
/// description) and TXXX (description) frames apart.
/// </summary>
public sealed record Id3v2FieldSetterOptions(
    [property: JsonPropertyName("frameId")] string FrameId,
    [property: JsonPropertyName("text")] string Text,
    [property: JsonPropertyName("onlyIfEmpty")] bool OnlyIfEmpty,
    [property: JsonPropertyName("language")] string? Language,
    [property: JsonPropertyName("description")] string? Description);

/// <summary>Writes the template's text into one ID3v2 frame of the preview; a blank result removes the frame.</summary>
[FilterPalette(FilterGroup.Audio, "ID3v2 Field Setter")]
public sealed record Id3v2FieldSetterFilter(Id3v2FieldSetterOptions Options) : BaseFilter, IFixedApplyToFilter
{
    private Formatter _formatter = FormatStringCompiler.EmptyFormatter;

    public Id3v2FieldSetterFilter()
        : this(new Id3v2FieldSetterOptions("TIT2", "", OnlyIfEmpty: false, Language: null, Description: null))
    {
    }

    public override string Type => "Id3v2FieldSetter";

    public string FixedApplyToLabel => "ID3v2 " + Options.FrameId;

    protected override void _Setup() => _formatter = FormatStringCompiler.CompileOrLiteral(Options.Text);

    protected internal override void ApplyCore(RenameItem item)
    {
        item.EnsureAudioTagBlockSupported(AudioTagBlockKind.Id3v2);
        AudioTagOverlay overlay = item.Preview.AudioTagOverlay;
        string key = Id3v2FrameIdentity.ToExactKey(Options.FrameId, Options.Language, Options.Description ?? "");
        if (Options.FrameId is "COMM" or "USLT" && string.IsNullOrEmpty(Options.Language))
        {
            // No language chosen: reuse the frame with this description whatever its language.
            key = overlay.GetBlock(AudioTagBlockKind.Id3v2)?.Keys.FirstOrDefault(existing =>
                Id3v2FrameIdentity.TryParseExactKey(existing, out string frameId, out _, out string description)
                && frameId == Options.FrameId && description == (Options.Description ?? "")) ?? key;
        }

        if (Options.OnlyIfEmpty && !string.IsNullOrWhiteSpace(overlay.GetField(AudioTagBlockKind.Id3v2, key)))
        {
            return;
        }

        string text = _formatter(item);
        overlay.SetField(AudioTagBlockKind.Id3v2, key, string.IsNullOrWhiteSpace(text) ? null : text);
    }
}
