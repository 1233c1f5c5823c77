namespace Zenterel.Filters.Formatting;

/// <summary>
/// Options for moving a delimited token within a value.
/// </summary>
/// <param name="Delimiter">Literal delimiter.</param>
/// <param name="TokenNumber">1-based token index from the caller.</param>
/// <param name="MoveBy">Number of positions to move the token.</param>
public sealed record TokenMoverOptions(string Delimiter, int TokenNumber, int MoveBy);
