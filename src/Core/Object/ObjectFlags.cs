/*
 * Bit flags Global, Child and Creating, which can be combined on one object.
 */
namespace Lycoris.Core.Object;

[Flags]
public enum ObjectFlags
{
    None = 0,
    Global = 1 << 0,
    Child = 1 << 1,
    Creating = 1 << 2
}
