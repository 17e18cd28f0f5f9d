/*
 * Base for templates that create objects. Each template gets an id from Engine.NextEntityID when
 * it is constructed. InitialConstruct invokes the creation type's parameterless constructor,
 * public or not, looking it up once per type and caching it in a static dictionary shared by all
 * templates.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Lycoris.Backend.Reflections;
using Lycoris.Core;

namespace Lycoris.Pipeline.Template;

internal abstract class CreatorTemplate
{
    internal static readonly Dictionary<Type, ConstructorInfo> ConstructorCache = [];

    public ulong UUID { get; set; }

    protected abstract Type CreationType { get; }

    internal CreatorTemplate()
    {
        this.UUID = Engine.NextEntityID(this.GetType());
    }

    protected T InitialConstruct<T>()
    {
        if (!ConstructorCache.TryGetValue(this.CreationType, out ConstructorInfo info))
        {
            // find parameterless constructor (including non-public)
            info = Constructors.Find(this.CreationType, 0, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            ConstructorCache[this.CreationType] = info;
        }

        return (T)info.Invoke(null);
    }
}
