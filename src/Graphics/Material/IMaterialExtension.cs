using Lycoris.Graphics.Shader;

namespace Lycoris.Graphics.Material;

/// <summary>
/// A shader extension bound to the material that owns it.
/// </summary>
public interface IMaterialExtension : IShaderExtension
{
    public IMaterial Material { get; init; }
}

/// <summary>
/// A material extension that only applies to shaders of type T or a subclass of it.
/// </summary>
public interface IMaterialExtension<in T> : IMaterialExtension, IShaderExtension<T> where T : ShaderPrincipal
{
}
