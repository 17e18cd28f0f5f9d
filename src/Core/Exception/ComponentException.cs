namespace Lycoris.Core.Exception;

/// <summary>
/// Exception class for all exceptions relating to component errors.
/// </summary>
public class ComponentException : System.Exception
{

    /// <summary>
    /// Parameterless constructor; the base class supplies the default message.
    /// </summary>
    public ComponentException()
    {
    }

    public ComponentException(string message) : base(message)
    {
    }

    public ComponentException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
}
