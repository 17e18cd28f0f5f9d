namespace Lycoris.Core.Exception;

/// <summary>
/// Provides a set of static methods for common exception checks.
/// </summary>
public static class Exceptions
{

    /// <summary>
    /// Throws a <see cref="NullReferenceException"/> if <paramref name="argument"/> is <c>null</c>.
    /// </summary>
    /// <typeparam name="T">The type of the argument to be checked.</typeparam>
    /// <param name="argument">The argument to check for null. This parameter can be of any type.</param>
    /// <param name="message">An optional custom message to include with the <see cref="NullReferenceException"/>. If not provided, the exception will have a <c>null</c> message.</param>
    public static T ThrowIfNull<T>(T? argument, string? message = null)
    {
        // Returns the checked value so the call can be used inline. It throws
        // NullReferenceException, not ArgumentNullException.
        if (argument is null)
        {
            throw new NullReferenceException(message);
        }

        return argument;
    }
}
