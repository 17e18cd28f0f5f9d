/*
 * Exception type for failures in concurrent code, with the three standard constructors.
 */
namespace Lycoris.Core.Exception;

/// <summary>
/// Exception class for concurrent errors.
/// </summary>
public class ConcurrencyException : System.Exception
{

    public ConcurrencyException()
    {
    }

    public ConcurrencyException(string message) : base(message)
    {
    }

    public ConcurrencyException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
}
