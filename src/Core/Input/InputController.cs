/*
 * A component type that adds no members to Component.
 */
using Lycoris.Core.Object;

namespace Lycoris.Core.Input;

public class InputController : Component
{
    
}
