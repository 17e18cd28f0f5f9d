using System.Reflection;
using Lycoris.Backend.Reflections;
using Lycoris.Core;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend.Platform;

/// <summary>
/// Which optional features the engine's graphics device supports, as MonoGame detected them.
/// </summary>
public class Compatibilities
{
    private static readonly PropertyInfo CapabilitiesProperty = Properties.Find(typeof(GraphicsDevice), "GraphicsCapabilities");

    /// <summary>
    /// Each name matches MonoGame's capability "Supports" + name.
    /// </summary>
    public enum Support
    {
        /// <summary>GL_TEXTURE_MAX_LEVEL, missing on GLES2.</summary>
        TextureMaxLevel
    }

    public bool CheckSupport(Support feature)
    {
        var capabilities = Properties.Read<object>(Engine.Graphics.Device, CapabilitiesProperty);
        return Properties.Read<bool>(capabilities, Properties.Find(capabilities.GetType(), "Supports" + feature));
    }
}
