/*
 * Describes a game object to build: its type, name, transform, attributes, components and child
 * templates. Construct creates the object through a factory, then sets its transform, name and
 * back-reference to this template. It then adds components and recursively built children while
 * the Creating flag is set. Clone copies the tree of templates, so a copy can be changed without
 * touching the original's lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Core.Object.Attributes;
using Microsoft.Xna.Framework;

namespace Lycoris.Pipeline.Template;

[DebuggerDisplay("{DebuggerDisplay}")]
internal class GameObjectTemplate : CreatorTemplate
{
    /// <summary>
    /// The defaults give an identity transform: zero position and rotation, unit scale.
    /// </summary>
    public GameObjectTemplate(Type type)
    {
        this.Name = "GameObject";
        this.GameObjectType = type;
        this.Children = [];
        this.Components = [];
        this.Position = Vector3.Zero;
        this.Rotation = Vector3.Zero;
        this.Scale = Vector3.One;
        this.Attributes = new Attributes();
    }

    protected override Type CreationType => this.GameObjectType;

    internal Scene? Scene { get; set; }

    public string? Name { get; set; }
    public Type GameObjectType { get; }

    public List<GameObjectTemplate> Children { get; init; }
    public List<ComponentTemplate> Components { get; init; }

    public Vector3 Position { get; set; }
    public Vector3 Rotation { get; set; }
    public Vector3 Scale { get; set; }

    public Attributes Attributes { get; init; }

    internal GameObject? LastObject { get; private set; }

    internal GameObjectTemplate() : this(typeof(GameObject))
    {
    }

    public GameObject Construct(Func<Func<GameObject>, Attributes, GameObject>? factory = null)
    {
        // Without a factory, Engine.Objects.Create<GameObject> is used, and the same factory is
        // passed on to every child.
        factory ??= Engine.Objects.Create<GameObject>;

        // The factory receives a delegate that builds the instance and a copy of Attributes, so
        // changes to the object's attributes leave the template unchanged.
        this.LastObject = factory(this.InitialConstruct<GameObject>, this.Attributes.Copy());

        // set transform
        this.LastObject.Transform.Position = this.Position;
        this.LastObject.Transform.Rotation = this.Rotation;
        this.LastObject.Transform.Scale = this.Scale;
        this.LastObject.Template = this;
        this.LastObject.Name = this.Name;
        // Creating stays set until every component and child has been added.
        this.LastObject.InternalFlags |= ObjectFlags.Creating;

        // add components
        foreach (ComponentTemplate compTemplate in this.Components)
        {
            this.LastObject.AddComponent(compTemplate.Construct());
        }

        // add children
        foreach (GameObjectTemplate obj in this.Children)
        {
            this.LastObject.AssignChild(obj.Construct(factory));
        }

        this.LastObject.InternalFlags &= ~ObjectFlags.Creating;

        return this.LastObject;
    }

    public void AddComponentTemplate(ComponentTemplate componentTemplate)
    {
        this.Components.Add(componentTemplate);
    }

    public void AddChildTemplate(GameObjectTemplate childTemplate)
    {
        this.Children.Add(childTemplate);
    }

    /// <summary>
    /// The clone gets a fresh UUID from the base constructor and no Scene.
    /// </summary>
    public GameObjectTemplate Clone()
    {
        return new GameObjectTemplate(this.GameObjectType)
        {
            Name = this.Name,
            Children = this.Children.Select(c => c.Clone()).ToList(),
            Components = this.Components.Select(c => c.Clone()).ToList(),
            Position = this.Position,
            Rotation = this.Rotation,
            Scale = this.Scale,
            Attributes = this.Attributes.Copy()
        };
    }

    private string DebuggerDisplay => $"GameObjectTemplate({this.Name})";
}
