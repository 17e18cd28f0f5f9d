/*
 * Delegate shapes for callbacks that receive a game object or a component.
 */
using Lycoris.Core.Object;

namespace Lycoris.Core.Hooks;

public delegate void GameObjectHook(GameObject gameObject);

public delegate void ComponentHook(Component component);
