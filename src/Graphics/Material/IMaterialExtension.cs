using Lycoris.Graphics.Shader;

namespace Lycoris.Graphics.Material;

/// <summary>
/// A shader extension bound to the material that owns it.
/// </summary>
public interface IMaterialExtension : IShaderExtension
{
    public IMaterial Material { get; init; }
}
