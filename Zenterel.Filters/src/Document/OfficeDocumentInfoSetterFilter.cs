/*
 * Writes templated values into the Office core properties on a rename item's preview. `_Setup`
 * compiles one formatter per non-null field option, keeping the fixed order Title through
 * Modified. `ApplyCore` loads the item's Office info, expands each template against the item and
 * trims the result. It then swaps in a new record with that one property changed, and stores the
 * final record back on the preview. Blank results clear a property, and date fields must match one
 * of the fixed invariant formats or the apply throws.
 */
using System.Globalization;
using System.Text.Json.Serialization;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList.Fields.Office;

namespace Zenterel.Filters.Document;

/// <summary>One Office property's template and whether it is written only when the property is empty.</summary>
public sealed record OfficeDocumentInfoStringFieldOptions(
    [property: JsonPropertyName("text")] string Text = "",
    [property: JsonPropertyName("onlyIfEmpty")] bool OnlyIfEmpty = false);

/// <summary>The core properties to write; a null field is left alone.</summary>
public sealed record OfficeDocumentInfoSetterOptions(
    [property: JsonPropertyName("title")] OfficeDocumentInfoStringFieldOptions? Title,
    [property: JsonPropertyName("author")] OfficeDocumentInfoStringFieldOptions? Author,
    [property: JsonPropertyName("subject")] OfficeDocumentInfoStringFieldOptions? Subject,
    [property: JsonPropertyName("keywords")] OfficeDocumentInfoStringFieldOptions? Keywords,
    [property: JsonPropertyName("category")] OfficeDocumentInfoStringFieldOptions? Category,
    [property: JsonPropertyName("description")] OfficeDocumentInfoStringFieldOptions? Description,
    [property: JsonPropertyName("lastModifiedBy")] OfficeDocumentInfoStringFieldOptions? LastModifiedBy,
    [property: JsonPropertyName("created")] OfficeDocumentInfoStringFieldOptions? Created,
    [property: JsonPropertyName("modified")] OfficeDocumentInfoStringFieldOptions? Modified);

/// <summary>
/// Writes Office core properties (Word, Excel, PowerPoint) into the preview's <see cref="FileMeta.Office"/>, which the
/// commit writes to the file. Dates take yyyy-MM-dd HH:mm:ss (or yyyy-MM-dd); a blank result clears the property.
/// </summary>
[FilterPalette(FilterGroup.Document, "Office Document Info Setter")]
public sealed record OfficeDocumentInfoSetterFilter(OfficeDocumentInfoSetterOptions Options) : BaseFilter, IFixedApplyToFilter
{
    /// <summary>
    /// Tried in turn by TryParseExact, so seconds and even the time are optional. The quoted colons
    /// keep ':' literal whatever the culture's time separator is.
    /// </summary>
    private static readonly string[] s_DateFormats = ["yyyy-MM-dd HH':'mm':'ss", "yyyy-MM-dd HH':'mm", "yyyy-MM-dd"];

    /// <summary>
    /// Stays empty until `_Setup` runs, and `ApplyCore` then does nothing for any item.
    /// </summary>
    private IReadOnlyList<(OfficeDocumentField Field, bool OnlyIfEmpty, Formatter Formatter)> _fields = [];

    /// <summary>
    /// With every field null, `_Setup` keeps no fields and the filter writes nothing.
    /// </summary>
    public OfficeDocumentInfoSetterFilter()
        : this(new OfficeDocumentInfoSetterOptions(null, null, null, null, null, null, null, null, null))
    {
    }

    public override string Type => "OfficeDocumentInfoSetter";

    public string FixedApplyToLabel => "Office document info";

    protected override void _Setup()
    {
        (OfficeDocumentField, OfficeDocumentInfoStringFieldOptions?)[] fields =
        [
            (OfficeDocumentField.Title, Options.Title), (OfficeDocumentField.Author, Options.Author),
            (OfficeDocumentField.Subject, Options.Subject), (OfficeDocumentField.Keywords, Options.Keywords),
            (OfficeDocumentField.Category, Options.Category), (OfficeDocumentField.Description, Options.Description),
            (OfficeDocumentField.LastModifiedBy, Options.LastModifiedBy), (OfficeDocumentField.Created, Options.Created),
            (OfficeDocumentField.Modified, Options.Modified),
        ];
        // Null options are dropped here. `CompileOrLiteral` makes a template that does not compile
        // expand to itself, and makes empty text expand to "", which later clears the property.
        _fields = [.. fields.Where(f => f.Item2 is not null)
            .Select(f => (f.Item1, f.Item2!.OnlyIfEmpty, FormatStringCompiler.CompileOrLiteral(f.Item2.Text)))];
    }

    protected internal override void ApplyCore(RenameItem item)
    {
        // Returning here avoids loading Office info for items when there is nothing to write.
        if (_fields.Count == 0)
        {
            return;
        }

        // Must come before reading `Preview.Office`, which the null-forgiving operator below
        // assumes is set.
        item.EnsureOfficeLoaded();
        OfficeDocumentInfo info = item.Preview.Office!;
        foreach ((OfficeDocumentField field, bool onlyIfEmpty, Formatter formatter) in _fields)
        {
            // Each field appears once, so this sees the property's value as loaded, not a value
            // written earlier in this loop.
            if (onlyIfEmpty && !_IsEmpty(info, field))
            {
                continue;
            }

            // Trimming makes a whitespace-only expansion empty, so it becomes null and clears the
            // property rather than writing spaces.
            string text = formatter(item).Trim();
            string? value = text.Length == 0 ? null : text;
            // Each `with` builds a new record. If `_ParseDate` throws partway through, the
            // assignment after the loop never runs and the preview keeps its earlier Office info
            // unchanged.
            info = field switch
            {
                OfficeDocumentField.Title => info with { Title = value },
                OfficeDocumentField.Author => info with { Author = value },
                OfficeDocumentField.Subject => info with { Subject = value },
                OfficeDocumentField.Keywords => info with { Keywords = value },
                OfficeDocumentField.Category => info with { Category = value },
                OfficeDocumentField.Description => info with { Description = value },
                OfficeDocumentField.LastModifiedBy => info with { LastModifiedBy = value },
                OfficeDocumentField.Created => info with { Created = _ParseDate(value) },
                _ => info with { Modified = _ParseDate(value) },
            };
        }

        // Only here does the preview see the changes made by all the fields at once.
        item.Preview.Office = info;
    }

    /// <summary>
    /// Text properties treat whitespace as empty, while dates are empty only when null.
    /// </summary>
    private static bool _IsEmpty(OfficeDocumentInfo info, OfficeDocumentField field) => field switch
    {
        OfficeDocumentField.Title => string.IsNullOrWhiteSpace(info.Title),
        OfficeDocumentField.Author => string.IsNullOrWhiteSpace(info.Author),
        OfficeDocumentField.Subject => string.IsNullOrWhiteSpace(info.Subject),
        OfficeDocumentField.Keywords => string.IsNullOrWhiteSpace(info.Keywords),
        OfficeDocumentField.Category => string.IsNullOrWhiteSpace(info.Category),
        OfficeDocumentField.Description => string.IsNullOrWhiteSpace(info.Description),
        OfficeDocumentField.LastModifiedBy => string.IsNullOrWhiteSpace(info.LastModifiedBy),
        OfficeDocumentField.Created => info.Created is null,
        _ => info.Modified is null,
    };

    private static DateTime? _ParseDate(string? text)
    {
        // Null means the template expanded to blank, so the date is cleared.
        if (text is null)
        {
            return null;
        }

        // Matching is exact: text like "yyyy-MM-dd" with no time gives midnight. With
        // DateTimeStyles.None the result's Kind is Unspecified.
        if (DateTime.TryParseExact(text, s_DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
        {
            return date;
        }

        // Thrown from `ApplyCore`, so one bad expansion fails the whole apply for this item.
        throw new FormatException($"Office Document Info Setter dates must be yyyy-MM-dd HH:mm:ss (or a template that expands to that). Got '{text}'.");
    }
}
