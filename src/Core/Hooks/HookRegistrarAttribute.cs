/*
 * Finds classes marked with this attribute, highest Order first, and calls each named registration
 * method with the engine hooks. A static method is preferred; otherwise an instance method is
 * called on a newly constructed object.
 */
using System.Reflection;

using Lycoris.Backend.Reflections;

namespace Lycoris.Core.Hooks;

[AttributeUsage(AttributeTargets.Class)]
internal class HookRegistrarAttribute(int order, params string[] methods) : Attribute
{

    public string[] HookMethods { get; private set; } = methods;
    public int Order { get; init; } = order;

    internal HookRegistrarAttribute(params string[] methods) : this(Lycoris.Discovery.Order.Default, methods) {}

    internal static void RegisterHooks(IEngineHooks hooks)
    {
        IEnumerable<Type> types = Classes.GetTypesWithAttribute<HookRegistrarAttribute>();
        // Descending order: Order.First (int.MaxValue) runs before Default (0), which runs before
        // Order.Last.
        IEnumerable<Type> orderedTypes = types.OrderByDescending((c) => c.GetCustomAttribute<HookRegistrarAttribute>().Order);

        foreach (Type type in orderedTypes)
        {
            HookRegistrarAttribute attr = type.GetCustomAttribute<HookRegistrarAttribute>();
            // One instance per type is built lazily and shared by all of its instance methods.
            object? target = null;

            foreach (string methodName in attr.HookMethods)
            {
                try
                {
                    // Tries a static method first. Only a missing static method falls through to
                    // the instance path; an exception thrown by the method itself is passed on.
                    Methods.FindStatic(type, methodName).Invoke(hooks);
                }
                catch (MissingMethodException)
                {
                    // Abstract types cannot be constructed, so a method that is not found as
                    // static is skipped for them.
                    if (type.IsAbstract) continue;

                    Method method = Methods.Find(type, methodName);
                    target ??= Constructors.Construct(type);
                    method.Invoke(target, hooks);
                }
            }
        }
    }

}
