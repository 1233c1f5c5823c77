using Zenterel.Models;

namespace Zenterel.Filters.Formatting.FormatString;

/// <summary>A format string that does not parse or compile (bad syntax, unknown token, bad token arguments).</summary>
public sealed class FormatStringException : UserException
{
    public FormatStringException(string message) : base(message)
    {
    }

    public FormatStringException(string message, Exception inner) : base(message, inner)
    {
    }
}
