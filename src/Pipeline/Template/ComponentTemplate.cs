/*
 * Describes how to build one component: its type, an optional name, field values and an optional
 * pipeline initializer. Construct creates the instance with the type's parameterless constructor.
 * It then applies the name, the fields and the initializer in that order and records the result as
 * LastComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lycoris.Backend.Reflections;
using Lycoris.Core;
using Lycoris.Core.Object;

namespace Lycoris.Pipeline.Template;

internal class ComponentTemplate : CreatorTemplate
{
    public ComponentTemplate(Type type)
    {
        this.ComponentType = type;
        this.FieldTemplates = new List<FieldTemplate>();
    }

    public Type ComponentType { get; }

    public string? Name { get; set; }

    protected override Type CreationType => this.ComponentType;

    public PipelineInitializer? Initializer { get; set; }

    public List<FieldTemplate> FieldTemplates { get; init; }

    public Component? LastComponent { get; private set; }

    public Component Construct()
    {
        Component component = base.InitialConstruct<Component>();

        if (this.Name is not null)
        {
            component.Name = this.Name;
        }

        foreach (FieldTemplate fieldTemplate in this.FieldTemplates)
        {
            fieldTemplate.UpdateObject(component);
        }

        if (this.Initializer is not null)
        {
            // The initializer is refreshed before each use because clones share the same instance.
            this.Initializer.Refresh();
            component.InitializeFromPipeline(this.Initializer);
        }

        return this.LastComponent = component;
    }

    /// <summary>
    /// Field templates are copied one by one, but the initializer is shared with the original.
    /// </summary>
    public ComponentTemplate Clone()
    {
        return new ComponentTemplate(this.ComponentType)
        {
            Name = this.Name,
            Initializer = this.Initializer,
            FieldTemplates = this.FieldTemplates.Select(f => f.Clone()).ToList()
        };
    }
}
