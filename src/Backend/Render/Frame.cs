using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Props;
using Lycoris.Backend.Reflections;
using Lycoris.Core;
using Lycoris.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend.Render;

/// <summary>
/// The state of the draw being built: shader, buffers and render props. Each stays set until
/// replaced, and the draw calls bind them to the engine's device.
/// </summary>
public static class Frame
{
    private static VBO[] vertexBuffers = [];

    public static GLPropSet Props { get; } = new();

    public static GLShader Shader { get; set; }

    public static IBO IndexBuffer { get; set; }

    /// <summary>
    /// Buffers in higher slots are dropped, so one buffer at slot 0 replaces a set of several.
    /// </summary>
    public static void SetVertexBuffer(VBO buffer, int slot = 0)
    {
        Array.Resize(ref vertexBuffers, slot + 1);
        vertexBuffers[slot] = buffer;
    }

    /// <summary>
    /// One buffer per slot, e.g. positions, normals and texture coordinates as separate streams.
    /// </summary>
    public static void SetVertexBuffers(params VBO[] buffers) => vertexBuffers = [..buffers];

    /// <summary>
    /// Draws <paramref name="primitiveCount"/> primitives from the vertex buffers, without indices.
    /// </summary>
    public static void DrawElements(GLPrimitiveType type, int primitiveCount) =>
        Bind().DrawPrimitives(LyGLGraphics.ConvertPrimitiveType(type), 0, primitiveCount);

    /// <summary>
    /// Draws <paramref name="primitiveCount"/> primitives through the index buffer.
    /// </summary>
    public static void DrawElementsIndexed(GLPrimitiveType type, int primitiveCount)
    {
        var device = Bind();
        // MonoGame binds an index buffer to GL when it is made or filled without telling the device,
        // so the frame's buffer is bound again for every draw.
        device.Indices = null;
        device.Indices = IndexBuffer.Buffer;
        device.DrawIndexedPrimitives(LyGLGraphics.ConvertPrimitiveType(type), 0, 0, primitiveCount);
    }

    private static GraphicsDevice Bind()
    {
        var device = Engine.Graphics.Device;
        device.SetVertexBuffers(vertexBuffers.Select(b => new VertexBufferBinding(b.Buffer)).ToArray());
        Shader.ApplyForDraw();

        var slots = Fields.Read<int>(device, "MaxTextureSlots");
        for (var slot = 0; slot < slots; slot++)
        {
            var texture = device.Textures[slot];
            if (texture == null)
                continue;
            // MonoGame binds a texture to GL when it makes or reads one without telling the device,
            // so each texture is bound again.
            device.Textures[slot] = null;
            device.Textures[slot] = texture;
            // A TextureS carries its own sampler; otherwise it is sampled with the slot's state.
            if (texture is TextureS textureS)
                device.SamplerStates[slot] = textureS.Sampler.ToSamplerState();
        }

        return device;
    }
}
