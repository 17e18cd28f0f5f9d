namespace Lycoris.Core.Object;

/// <summary>
/// Anything that can be added to a GameObject and found among its components.
/// </summary>
public interface IComponent
{
}

/// <summary>
/// A component interface whose working class is a Component elsewhere that implements it; adding
/// the interface adds that class.
/// </summary>
public interface IMixinComponent : IComponent
{
}
