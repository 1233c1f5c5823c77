namespace Zenterel.Filters.Formatting.Tokens.FileProperties;

/// <summary>The preview name without its extension (a folder's whole name), so earlier filters in the chain show.</summary>
[FormatTokenInfo("File Name", "File Properties", "File name without extension", "file-name")]
internal sealed class FileNameToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["file-name"];

    public Formatter Compile(string tokenArgs)
    {
        FormatOptionsParsing.RequireNoArgument(tokenArgs, FormatOptionsParsing.TokenDisplayName(this));
        return item => item.Preview.IsDirectory
            ? item.Preview.Name
            : Path.GetFileNameWithoutExtension(item.Preview.Name);
    }
}
