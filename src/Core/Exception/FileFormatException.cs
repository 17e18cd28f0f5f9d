namespace Lycoris.Core.Exception;

/// <summary>
/// Exception class for any file format errors.
/// </summary>
public class FileFormatException : System.Exception
{
    /// <summary>
    /// Parameterless constructor; the base class supplies the default message.
    /// </summary>
    public FileFormatException()
    {
    }

    public FileFormatException(string message) : base(message)
    {
    }

    public FileFormatException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
}
