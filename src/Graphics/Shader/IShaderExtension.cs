/*
 * Contract for a named extension that applies itself to a shader and reports through its bool
 * result whether it did.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Shader;

public interface IShaderExtension
{
    public string Name { get; }
    public bool Apply(ShaderPrincipal shader);
}
