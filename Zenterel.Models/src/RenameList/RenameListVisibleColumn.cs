namespace Zenterel.Models.RenameList;

/// <summary>One column the Rename List shows: the field key (Original or Preview side) and its width (null: the field's default).</summary>
public sealed record RenameListVisibleColumn(RenameListFieldKey Key, double? Width = null);
