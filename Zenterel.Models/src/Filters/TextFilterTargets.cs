namespace Zenterel.Models.Filters;

/// <summary>The file name without its extension (a folder's whole name). The default target of the text filters.</summary>
public sealed record FileNameTarget : FilterTarget;

/// <summary>The extension without its dot ("" for a folder or a name without one).</summary>
public sealed record FileExtensionTarget : FilterTarget;

/// <summary>The whole name: file name, dot and extension.</summary>
public sealed record FullNameTarget : FilterTarget;
