/*
 * Component list that also keeps a separately sorted list of the members implementing IDrawable.
 * Add and Remove hide the List methods rather than override them, so only calls through a
 * Components reference keep Drawables in step.
 */
using System.Collections.Generic;

namespace Lycoris.Core.Object;

public class Components : List<Component>, IReadOnlyComponents
{
    private readonly List<IDrawable> drawables = [];
    public IReadOnlyList<IDrawable> Drawables => drawables;

    public new void Add(Component component)
    {
        base.Add(component);
        if (component is not IDrawable drawable) return;
        drawables.Add(drawable);
        SortDrawables();
    }

    public new void Remove(Component component)
    {
        base.Remove(component);
        if (component is not IDrawable drawable) return;
        drawables.Remove(drawable);
        SortDrawables();
    }

    public void SortDrawables()
    {
        drawables.Sort(IDrawable.Comparer);
    }
}
