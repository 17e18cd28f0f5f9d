/*
 * Bit flags for components; LateCreated and AttachedInUI may be combined.
 */
namespace Lycoris.Core.Object;

[Flags]
public enum ComponentFlags
{
    None = 0,
    LateCreated = 1,
    AttachedInUI = 2
}
