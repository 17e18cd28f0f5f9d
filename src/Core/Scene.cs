namespace Lycoris.Core;

/// <summary>
/// The scene that templates and the objects built from them belong to.
/// </summary>
public class Scene
{
}

/// <summary>
/// A value bound to the scene: the producer runs on first read and the value is kept after that.
/// </summary>
public class SceneBound<T>(Func<T> producer)
{
    private readonly Lazy<T> value = new(producer);

    public T Value => value.Value;
}
