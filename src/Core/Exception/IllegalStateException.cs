namespace Lycoris.Core.Exception;

/// <summary>
/// Exception class for any illegal states in execution.
/// </summary>
public class IllegalStateException : System.Exception
{

    /// <summary>
    /// Parameterless constructor; the base class supplies the default message.
    /// </summary>
    public IllegalStateException(){}

    public IllegalStateException(string message) : base(message)
    {
    }

    public IllegalStateException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
}
