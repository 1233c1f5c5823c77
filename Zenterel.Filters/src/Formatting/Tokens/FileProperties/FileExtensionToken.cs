namespace Zenterel.Filters.Formatting.Tokens.FileProperties;

/// <summary>The preview extension without its dot ("" for a folder or a name without one).</summary>
[FormatTokenInfo("File Extension", "File Properties", "File extension without the dot", "file-extension")]
internal sealed class FileExtensionToken : IFormatToken
{
    public IReadOnlyList<string> Names { get; } = ["file-extension"];

    public Formatter Compile(string tokenArgs)
    {
        FormatOptionsParsing.RequireNoArgument(tokenArgs, FormatOptionsParsing.TokenDisplayName(this));
        return item => item.Preview.Extension.TrimStart('.');
    }
}
