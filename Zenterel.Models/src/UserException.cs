namespace Zenterel.Models;

/// <summary>An error whose message is meant for the user as it stands (no stack trace, no technical wrapping).</summary>
public class UserException : Exception
{
    public UserException(string message) : base(message)
    {
    }

    public UserException(string message, Exception inner) : base(message, inner)
    {
    }
}
