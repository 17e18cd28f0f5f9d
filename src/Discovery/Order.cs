/*
 * Priority values; hook registration runs larger values first, so First precedes Default and Last.
 */
namespace Lycoris.Discovery;

public static class Order
{
    public const int First = int.MaxValue;
    public const int Last = int.MinValue;
    public const int Default = 0;
    public const int Early = (1 << 30) - 1;
    public const int Late = -1 << 30;
}
