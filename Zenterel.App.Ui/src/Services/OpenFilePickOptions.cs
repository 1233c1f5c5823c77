namespace Zenterel.App.Ui.Services;

/// <summary>What <see cref="FileOpenPicker"/> shows: the dialog title and the file-type groups (an "All files" group is added).</summary>
public sealed class OpenFilePickOptions
{
    public required string Title { get; init; }

    public IReadOnlyList<OpenFilePickType>? FileTypes { get; init; }
}

/// <summary>One file-type group of the open dialog, for example "JPEG and PNG images" with *.jpg, *.jpeg, *.png.</summary>
public sealed record OpenFilePickType(string Name, IReadOnlyList<string> Patterns);
