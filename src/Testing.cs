/*
 * Declares a class holding two private static methods with empty bodies.
 */
namespace Lycoris;

public class Testing
{
    private static void Invoke()
    {
    }

    private static void InvokeUnsafe()
    {
    }
}
