/*
 * Scene node holding components and child objects; creation, destruction and activation go through
 * Engine.Objects. InternalConstruct merges attributes, picks the transform type and adds the
 * transform as a component. The engine drives the hierarchy with LifecycleAtLeast, which pushes a
 * requested stage to enabled components, then to children, then to this object's own callbacks.
 * During such a call, desiredLifecycle lets newly added components catch up to the same stage.
 * State is taken from the parent whenever the parent is not active, so an inactive ancestor
 * decides the state of its whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lycoris.Core.Exception;
using Lycoris.Backend.Reflections;
using Lycoris.Core.Object.Attributes;
using Lycoris.Discovery.Annotations;
using Lycoris.Pipeline.Serialization;
using Lycoris.Pipeline.Template;

namespace Lycoris.Core.Object;

public class GameObject : LyEntity
{
    private readonly Components components = new();


    private readonly List<GameObject> children = [];
    /// <summary>
    /// Holds the stage the object is being driven to during LifecycleAtLeast, and the reached stage
    /// otherwise. AddComponent brings new components up to it.
    /// </summary>
    private Lifecycle desiredLifecycle;
    internal Lifecycle Lifecycle;
    private ObjectFlags publicFlags;
    internal ObjectFlags InternalFlags { get; set; }

    internal GameObjectTemplate Template { get; set; }

    /// <summary>
    /// Holds the transformation data for this GameObject, including position, rotation, and scale.
    /// </summary>
    public Transform Transform { get; private set; }

    public Attributes.Attributes Attributes { get; private set; }

    /// <summary>
    /// The parent of this GameObject, or null if this object is a root object.
    /// </summary>
    public GameObject Parent { get; private set; }

    /// <summary>
    /// All components added to this GameObject.
    /// </summary>
    public IReadOnlyComponents Components => components;

    /// <summary>
    /// All drawable components in this GameObject.
    /// </summary>
    public IEnumerable<IDrawable> Drawables => components.Drawables.Concat(GetChildren().SelectMany(c => c.Drawables));

    /// <summary>
    /// Enables or disables this GameObject.
    /// </summary>
    public override bool Enabled { get; set; }

    [ShowInUI] public bool Hidden { get; set; }

    [ShowInUI("Static")]
    public virtual bool IsStatic { get; set; } = false;

    /// <summary>
    /// Runtime flags of this GameObject.
    /// </summary>
    public ObjectFlags Flags
    {
        // Reads the internal and public flags combined, but the setter replaces only the public
        // part, so engine-set flags such as Child or Global survive.
        get => InternalFlags | publicFlags;
        set => publicFlags = value;
    }

    /// <summary>
    /// State of the object and its internal components, indicating if this object is running or not.
    /// </summary>
    public State State => Parent == null || Parent.State == State.Active ? this.Lifecycle.ToState() : Parent.State;

    public bool IsLoaded
    {
        get => Lifecycle.IsLoaded();
        // Applies to the whole subtree regardless of state, setting or clearing Loaded on every
        // descendant.
        internal set => TriggerOnHierarchy(
            true,
            o =>
            {
                if (value) o.Lifecycle |= Lifecycle.Loaded;
                else o.Lifecycle &= ~Lifecycle.Loaded;
            }
        );
    }

    protected GameObject(Attributes.Attributes attributes)
    {
        // Props.Defaults builds a new Attributes on each read, so objects created without
        // attributes never share one instance.
        Attributes = attributes ?? Props.Defaults;
    }

    protected GameObject() : this(null)
    {
    }

    public static T Create<T>(Attributes.Attributes attributes = null,
        params object[] args) where T : GameObject
    {
        return Engine.Objects.Create<T>(attributes, args);
    }

    public static T Create<T>(Func<T> constructor, Attributes.Attributes attributes = null)
        where T : GameObject
    {
        return Engine.Objects.Create(constructor, attributes);
    }

    public static void Destroy(GameObject gameObject)
    {
        Engine.Objects.Destroy(gameObject);
    }

    public static void Disable(GameObject gameObject)
    {
        Engine.Objects.SetInactive(gameObject);
    }

    public static void Enable(GameObject gameObject)
    {
        Engine.Objects.SetActive(gameObject);
    }


    public virtual void Initialize()
    {
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnDestroy()
    {
    }

    public virtual void OnStateChange(State newState)
    {
    }
    
    protected virtual void PostConstruct()
    {
    }

    public T AddComponent<T>() where T : IComponent
    {
        // The constructed instance is cast to Component, so at runtime T must be a Component
        // subtype or the cast throws InvalidCastException.
        return (T)(object)AddComponent((Component)Constructors.Construct(typeof(T)));
    }

    public Component AddComponent(Type type)
    {
        return AddComponent((Component)Constructors.Construct(type));
    }

    public T AddComponent<T>(T component) where T : Component
    {
        // Rejects destroyed or already-owned components before anything is changed.
        if (component.State == State.Destroyed)
            throw new ComponentException($"Cannot add a destroyed component (\"{component}\") to an object");
        if (component.GameObject != null)
            throw new IllegalStateException($"Component \"{component}\" is already added to a game object");

        component.GameObject = this;
        // Components added outside the Creating phase are marked LateCreated.
        if (!InternalFlags.HasFlag(ObjectFlags.Creating)) component.Flags |= ComponentFlags.LateCreated;

        // Brings the component up to the stage this object is being driven to or has reached, so a
        // late addition still gets the callbacks its siblings already had.
        component.LifecycleAtLeast(desiredLifecycle);
        components.Add(component);
        return component;
    }

    public T Instantiate<T>(Attributes.Attributes attributes = null, params object[] args)
        where T : GameObject
    {
        return AssignChild(Create<T>(attributes, args));
    }

    public T Instantiate<T>(Func<T> constructor, Attributes.Attributes attributes = null) where T : GameObject
    {
        return AssignChild(Create(constructor, attributes));
    }

    public void RemoveComponent(Component component)
    {
        // The component is taken out of the list first and then destroyed. A disabled component
        // only gets the Destroyed flag, without OnDisable/OnDestroy.
        components.Remove(component);
        component.LifecycleAtLeast(Lifecycle.Destroyed);
    }

    public IEnumerable<T> FindComponents<T>() where T : IComponent
    {
        return Components.OfType<T>();
    }

    public T FindComponent<T>() where T : IComponent
    {
        return FindComponents<T>().FirstOrDefault();
    }

    public IEnumerable<T> FindComponentsInChildren<T>()
    {
        // Yields this object's components first, then each child's subtree depth-first.
        return Components.OfType<T>().Concat(children.SelectMany(c => c.FindComponentsInChildren<T>()));
    }

    public T FindComponentInChildren<T>()
    {
        return FindComponentsInChildren<T>().FirstOrDefault();
    }

    public IEnumerable<GameObject> GetChildren(bool recurse = false)
    {
        // With recurse, direct children come first, then each child's descendants. For example,
        // children A and B, where A has A1, yield A, B, A1.
        return recurse ? children.Concat(children.SelectMany(child => child.GetChildren(true))) : children;
    }

    internal T AssignChild<T>(T child) where T : GameObject
    {
        // Marks the child with the Child flag and parents its transform with TransformFlag.All.
        // The child's Transform must already exist, so InternalConstruct has to have run.
        child.InternalFlags |= ObjectFlags.Child;
        children.Add(child);
        child.Parent = this;
        child.Transform.SetParent(Transform, TransformFlag.All);
        return child;
    }

    internal void RemoveChild(GameObject child) => children.Remove(child);

    /// <summary>
    /// Pushes a stage to enabled components, then to children with the same callback, then to this
    /// object. Disabled components are skipped even when destroying. The callback fires for each
    /// object that gets OnEnable or OnDestroy here.
    /// </summary>
    internal void LifecycleAtLeast(Lifecycle lifecycle, Action<GameObject> callback = null)
    {
        desiredLifecycle = lifecycle;
        // A destroyed object skips everything, including its children; so does a Disabled one,
        // unless it is being destroyed.
        if (Lifecycle < Lifecycle.Destroyed && (!Lifecycle.HasFlag(Lifecycle.Disabled) || lifecycle >= Lifecycle.Destroyed)) // Prevent useless calculation
        {
            for (int i = 0; i < components.Count; i++)
            {
                var component = components[i];
                if (component.Enabled)
                    component.LifecycleAtLeast(lifecycle);
            }

            for (int i = 0; i < children.Count; i++)
                children[i].LifecycleAtLeast(lifecycle, callback);

            // OnEnable runs on every call that requests Active, not only on the first activation.
            // A loaded object is marked active again, as disabling its parent cleared the mark.
            if (lifecycle.HasFlag(Lifecycle.Active) && lifecycle >= Lifecycle.Awake)
            {
                if (IsLoaded) Lifecycle |= Lifecycle.Active;
                OnEnable();
                callback?.Invoke(this);
            }

            if (Lifecycle < lifecycle)
            {
                // Objects that are not loaded only record Destroyed-or-higher requests; lower
                // stages are not recorded until Loaded is set.
                if (!IsLoaded)
                {
                    if (lifecycle >= Lifecycle.Destroyed) Lifecycle |= lifecycle;
                }
                else
                {
                    if (lifecycle >= Lifecycle.Destroyed)
                    {
                        OnDisable();
                        OnDestroy();
                        callback?.Invoke(this);
                    }

                    Lifecycle |= lifecycle;
                }
            }
        }

        // Resets the target to the stage actually reached, so components added later are only
        // brought up to it.
        desiredLifecycle = Lifecycle;
    }

    internal GameObject InternalConstruct(Attributes.Attributes attributes)
    {
        if (attributes != null)
        {
            Attributes.Merge(attributes);
        }
        // The key defaults to false, giving Transform3; when it is true, the quaternion-based
        // Transform4 is used.
        bool useQuatTransf = Attributes.GetOrDefault(Props.UseQuaternionTransform, false);
        Transform = useQuatTransf ? new Transform4() : new Transform3();
        // Added as a component so the transform shares the object's lifecycle, and PostConstruct
        // then sees a ready Transform.
        AddComponent(Transform);
        PostConstruct();
        return this;
    }

    internal void TriggerOnHierarchy(Action<GameObject> action)
    {
        TriggerOnHierarchy(false, action);
    }

    /// <summary>
    /// Pre-order: runs the action on this object, then descends. Unless ignoreState is set, only
    /// Active children and their subtrees are visited.
    /// </summary>
    internal void TriggerOnHierarchy(bool ignoreState, Action<GameObject> action)
    {
        action(this);
        foreach (var child in children.Where(c => ignoreState | c.State == State.Active))
            child.TriggerOnHierarchy(ignoreState, action);
    }

    public static class Props
    {
        public static readonly AttributeKey<bool> Global = new("Global");
        public static readonly AttributeKey<bool> UseQuaternionTransform = AttributeKey.ReadOnly<bool>("UseQuaternionTransform");
        
        
        public static Attributes.Attributes Defaults => CreateDefaultAttributes();

        private static Attributes.Attributes CreateDefaultAttributes()
        {
            return new Attributes.Attributes();
        }
    }
}
