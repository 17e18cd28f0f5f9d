/*
 * Describes a source of view and projection matrices, with flags saying which of them changed.
 * UpdateShader copies only the flagged matrices into a shader unless it is forced.
 */
using Lycoris.Backend.Props;
using Lycoris.Core;
using Lycoris.Graphics.Shader;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Rendering;

public interface IView
{
    Matrix ProjectionMatrix { get; }
    Matrix ViewMatrix { get; }
    
    ModificationFlag Modified { get; internal set; }

    GraphicsApi Graphics => Engine.Graphics;
    GraphicsDevice Device => Graphics.Device;
    
    IRenderSpan CreateSpan(DeltaTime deltaTime);
    /// <summary>
    /// Force writes both matrices whatever the flags say; the flags are not cleared here.
    /// </summary>
    void UpdateShader(ShaderPrincipal shader, bool force = false)
    {
        if (force || Modified.HasFlag(ModificationFlag.View))
            shader.View = ViewMatrix;
            
        if (force || Modified.HasFlag(ModificationFlag.Projection))
            shader.Projection = ProjectionMatrix;
    }
    
    [Flags]
    public enum ModificationFlag
    {
        None = 0,
        View = 1 << 0,
        Projection = 1 << 1,
        All = View | Projection,
    }
}
