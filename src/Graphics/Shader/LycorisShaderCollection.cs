/*
 * Holds the effect bytecode for the engine's two shaders, loading each resource on first request
 * and caching the array for later calls. The shader properties construct a new shader on every
 * access rather than sharing one.
 */
using Lycoris.Backend.Platform.OpenGL;
using Core = Lycoris.Core;

namespace Lycoris.Graphics.Shader;

public class LycorisShaderCollection
{
    private const string BasicShaderResource = "Lycoris.Basic.mgfx";
    private const string BSDFShaderResource = "Lycoris.BSDF.mgfx";

    public BasicShader BasicShader => new(null);
    public BSDFShader BSDFShader => new(null);
    
    /// <summary>
    /// The ?? assignment loads the resource only while the cached field is still null. Later reads
    /// return the same array.
    /// </summary>
    public byte[] BSDFShaderBytecode => bsdfShaderBytecode ?? (bsdfShaderBytecode = Core.Resources.LoadBytes(BSDFShaderResource));

    public byte[] BasicShaderBytecode => basicShaderBytecode ?? (basicShaderBytecode = Core.Resources.LoadBytes(BasicShaderResource));

    private byte[]? bsdfShaderBytecode;
    private byte[]? basicShaderBytecode;
}
