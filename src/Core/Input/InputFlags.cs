/*
 * Flags for input queries; FocusedOnly is the only option besides Default.
 */
namespace Lycoris.Core.Input;

[Flags]
public enum InputFlags
{
    Default = 0,
    FocusedOnly = 1
}
