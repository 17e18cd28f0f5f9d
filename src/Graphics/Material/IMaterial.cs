using Lycoris.Graphics.Shader;

using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Material;

/// <summary>
/// A material applies its extensions and settings to a shader before drawing.
/// </summary>
public interface IMaterial
{
    /// <summary>
    /// Default value for <see cref="DrawOrder"/>.
    /// </summary>
    public const int DefaultSortOrder = 0;

    /// <summary>
    /// The name of the material.
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Called before the shader is drawn to increase modularity.
    /// </summary>
    /// <param name="shader">The shader that draws the material\'s contents.</param>
    /// <returns>The shader</returns>
    public ShaderPrincipal Apply(ShaderPrincipal shader);
    /// <summary>
    /// The order at which this shader will be drawn at.
    /// </summary>
    public int DrawOrder { get; }
    /// <summary>
    /// Extensions that are applied to the shader along with the material.
    /// </summary>
    public List<IMaterialExtension> Extensions { get; }
}
