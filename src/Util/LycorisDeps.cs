/*
 * Exposes MonoGame's assembly, found through one of its types, and a by-name type lookup for any
 * assembly.
 */
using System.Reflection;
using Lycoris.Backend.Reflections;

namespace Lycoris.Util;

public static class LycorisDeps
{
    public static readonly Assembly MonoGame = typeof(MonoGame.Framework.Utilities.MonoGamePlatform).Assembly;

    public static Type Type(this Assembly assembly, string typeName)
    {
        return Classes.GetType(typeName, assembly);
    }
}
