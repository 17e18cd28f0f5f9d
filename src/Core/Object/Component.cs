/*
 * Base class for behaviour attached to a GameObject. The owning object drives each component
 * through LifecycleAtLeast. That method ORs the stages it reaches into Lifecycle and runs Awake,
 * OnEnable, Start or OnDisable/OnDestroy. It also raises the matching static hooks so engine code
 * can observe components. Setting Enabled calls OnEnable/OnDisable directly, but only while the
 * owning object is active.
 */
using System;
using Lycoris.Core.Hooks;
using Lycoris.Core.Object.Attributes;
using Lycoris.Discovery.Annotations;
using Lycoris.Pipeline.Serialization;
using Lycoris.Pipeline.Template;
using Microsoft.Xna.Framework;

namespace Lycoris.Core.Object;

public abstract class Component : LyEntity, IComponent
{
    private GameObject gameObject;
    /// <summary>
    /// Bit flags of the stages already reached. They are compared numerically, so a later stage
    /// such as Destroyed ranks above earlier ones.
    /// </summary>
    internal Lifecycle Lifecycle;

    public ComponentFlags Flags { get; internal set; }

    private bool enabled = true;
    public override bool Enabled
    {
        get => enabled;
        set => SetEnabled(value);
    }

    [Serialized(
        SerializedFlags.Ignore
    )]
    public GameObject GameObject
    {
        get => gameObject;
        // Raises OnComponentAttach on every assignment. AddComponent sets this before driving the
        // lifecycle, so handlers see an owner but possibly no Awake yet.
        internal set
        {
            gameObject = value;
            OnComponentAttach?.Invoke(this);
        }
    }

    /// <summary>
    /// Reading this before the component is attached dereferences a null GameObject and throws.
    /// </summary>
    public Transform Transform => GameObject.Transform;

    public State State => Lifecycle.ToState();

    protected internal virtual void Awake()
    {
    }

    protected internal virtual void Start()
    {
    }

    protected internal virtual void Update()
    {
    }

    protected internal virtual void FixedUpdate()
    {
    }

    protected internal virtual void OnEnable()
    {
    }

    protected internal virtual void OnDisable()
    {
    }

    protected internal virtual void OnDestroy()
    {
    }

    protected T FindComponent<T>() where T : IComponent
    {
        return GameObject.FindComponent<T>();
    }

    protected T AddComponent<T>() where T : IComponent
    {
        return GameObject.AddComponent<T>();
    }


    internal static event ComponentHook OnComponentAwake;
    internal static event ComponentHook OnComponentEnabled;
    internal static event ComponentHook OnComponentDisabled;
    internal static event ComponentHook OnComponentDestroyed;

    internal static event ComponentHook OnComponentAttach;

    /// <summary>
    /// Brings the component up to the requested stage without repeating stages it has passed. A
    /// disabled component only records Destroyed-or-higher requests, with no callbacks or hooks.
    /// </summary>
    internal void LifecycleAtLeast(Lifecycle lifecycle)
    {
        if (!Enabled)
        {
            if (lifecycle >= Lifecycle.Destroyed) Lifecycle |= lifecycle;
            return;
        }

        // Awake runs only when the component first crosses into the Awake stage, before its
        // first OnEnable. Destroying skips it.
        if (lifecycle >= Lifecycle.Awake && lifecycle < Lifecycle.Destroyed && Lifecycle < Lifecycle.Awake)
        {
            Awake();
            OnComponentAwake?.Invoke(this);
            Lifecycle |= Lifecycle.Awake;
        }

        // OnEnable needs Awake to have run and fires only when not already active, so repeated
        // Active requests do not call it twice.
        if (lifecycle.HasFlag(Lifecycle.Active) && Lifecycle >= Lifecycle.Awake && !Lifecycle.IsActive())
        {
            OnEnable();
            OnComponentEnabled?.Invoke(this);
            Lifecycle |= Lifecycle.Active;
        }


        if (Lifecycle >= lifecycle) //Current Stage is higher than required
        {
            return;
        }

        // Destroying skips Start, and runs OnDisable before OnDestroy.
        if (lifecycle >= Lifecycle.Destroyed)
        {
            OnDisable();
            OnComponentDisabled?.Invoke(this);
            OnDestroy();
            OnComponentDestroyed?.Invoke(this);
            Lifecycle |= Lifecycle.Destroyed;
            return;
        }

        if (lifecycle >= Lifecycle.Started)
        {
            Start();
        }


        // Records the requested flags, for example Started, so a later request for the same stage
        // returns at the check above.
        Lifecycle |= lifecycle;
    }

    /// <summary>
    /// Ignored once destroyed or when the value is unchanged. The flag is always stored, but
    /// OnEnable/OnDisable run only while the owner is active; the static hooks are not raised here.
    /// </summary>
    private void SetEnabled(bool enabled)
    {
        if (Lifecycle >= Lifecycle.Destroyed || this.enabled == enabled) return;
        this.enabled = enabled;
        if (GameObject?.State != State.Active) return;
        if (enabled) OnEnable();
        else OnDisable();
    }
}
