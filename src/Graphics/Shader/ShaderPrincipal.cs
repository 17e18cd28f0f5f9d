/*
 * Base class for the engine's shaders. It requires the matrix, lighting, texture and alpha
 * properties, and adds a parameter indexer by name and tracking of applied extensions.
 * ApplyExtension records an extension's name only when the extension reports success.
 * ClearExtensions sets each recorded extension's parameter to false and forgets the names, so a
 * shader reused across sub-meshes starts each one with no extensions active.
 */
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Shader;

public abstract class ShaderPrincipal : GLShader, IEffectMatrices
{
    public abstract Matrix Projection { get; set; }
    public abstract Matrix View { get; set; }
    public abstract Matrix World { get; set; }

    public abstract bool LightingEnabled { get; set; }
    public abstract IShaderLight PrimaryLight { get; }

    public abstract Texture BaseTexture { get; set; }
    public abstract bool TextureEnabled { get; set; }
    public abstract bool VertexColorEnabled { get; set; }
    public abstract float Alpha { get; set; }
    
    public GraphicsApi Graphics { get; }

    public new object? this[string name]
    {
        // Unknown names read as null, and writes to them are ignored.
        get => ShaderIndexMap.TryGetValue(name, out var index)
            ? ShaderParameters[index]
            : null;
        set
        {
            if (!ShaderIndexMap.TryGetValue(name, out var index))
                return;

            // The dynamic cast picks the SetValue overload from the value's runtime type; a type
            // with no matching overload fails at run time.
            ShaderParameters[index].SetValue((dynamic?) value);
        }
    }

    public void ApplyExtension(IShaderExtension extension)
    {
        if (extension.Apply(this))
            appliedExtensions.Add(extension.Name);
    }

    public void ClearExtensions()
    {
        foreach (var extensionName in appliedExtensions)
            ExtensionParameterMap[extensionName].SetValue(false);
        
        appliedExtensions.Clear();
    }
    
    protected readonly Dictionary<string, Parameter> ExtensionParameterMap = new();
    private readonly HashSet<string> appliedExtensions = new();

    protected ShaderPrincipal(byte[] bytecode, int technique = 0)
        : this(Engine.Graphics, bytecode, technique) {}
    
    protected ShaderPrincipal(GraphicsApi graphics, byte[] bytecode, int technique = 0)
        : base(graphics.Device, bytecode, technique) => Graphics = graphics;

    /// <summary>
    /// A clone takes the source's graphics API when the source is a ShaderPrincipal, and otherwise
    /// the engine's.
    /// </summary>
    protected ShaderPrincipal(Effect cloneSource, int technique = 0)
        : base(cloneSource, technique) => Graphics = (cloneSource as ShaderPrincipal)?.Graphics ?? Engine.Graphics;
}
