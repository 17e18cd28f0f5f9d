namespace Lycoris.Core.Exception;

/// <summary>
/// Exception class for any errors relating to resources.
/// </summary>
public class ResourceException : System.Exception
{

    /// <summary>
    /// Parameterless constructor; the base class supplies the default message.
    /// </summary>
    public ResourceException()
    {
    }

    public ResourceException(string message) : base(message)
    {
    }

    public ResourceException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
}
