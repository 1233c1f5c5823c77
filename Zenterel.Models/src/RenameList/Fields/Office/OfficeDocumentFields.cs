namespace Zenterel.Models.RenameList.Fields.Office;

/// <summary>The Office Open XML core properties the Office Document Info Setter writes.</summary>
public enum OfficeDocumentField
{
    Title,
    Author,
    Subject,
    Keywords,
    Category,
    Description,
    LastModifiedBy,
    Created,
    Modified,
}

/// <summary>One Office core property: its label, its key (the <c>OfficeDocumentInfo</c> member name) and whether it is a date.</summary>
public sealed record OfficeDocumentFieldInfo(OfficeDocumentField Field, string Label, string Key, bool IsDate);

public static class OfficeDocumentFields
{
    /// <summary>Each field once, in the order the editor shows them.</summary>
    public static IReadOnlyList<OfficeDocumentFieldInfo> All { get; } =
    [
        new(OfficeDocumentField.Title, "Title", "Title", false),
        new(OfficeDocumentField.Author, "Author", "Author", false),
        new(OfficeDocumentField.Subject, "Subject", "Subject", false),
        new(OfficeDocumentField.Keywords, "Keywords", "Keywords", false),
        new(OfficeDocumentField.Category, "Category", "Category", false),
        new(OfficeDocumentField.Description, "Description", "Description", false),
        new(OfficeDocumentField.LastModifiedBy, "Last modified by", "LastModifiedBy", false),
        new(OfficeDocumentField.Created, "Created", "Created", true),
        new(OfficeDocumentField.Modified, "Modified", "Modified", true),
    ];
}
