/*
 * Draws each visible sub-mesh of a mesh collection with one shared shader. Each draw first turns
 * off the shader's vertex colour, lighting and texture switches and fills values specific to the
 * shader type. It then pushes the view's matrices. For each sub-mesh it clears extensions, sets
 * the world matrix, lets the sub-mesh apply itself to the shader and makes a draw call chosen by
 * the sub-mesh's buffer type.
 */
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Render;
using Lycoris.Core;
using Lycoris.Graphics.Meshes;
using Lycoris.Graphics.Shader;
using Lycoris.Pipeline.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Lycoris.Backend.LyBackend;
using static Lycoris.Backend.Render.Frame;

namespace Lycoris.Graphics.Rendering;

public class MeshRenderer : AbstractRenderer
{
    public MeshCollection MeshCollection = MeshCollection.Empty;
    public ShaderPrincipal Shader = Engine.Graphics.Shaders.BSDFShader;

    /// <summary>
    /// True makes UpdateShader write both matrices instead of only those flagged as modified.
    /// </summary>
    private bool forceUpdate = true;

    protected internal override void Start() => forceUpdate = true;

    public override void Draw(IRenderSpan renderSpan)
    {
        Shader.VertexColorEnabled = false;
        Shader.LightingEnabled = false;
        Shader.TextureEnabled = false;

        switch (Shader)
        {
            case BeShader beShader:
                beShader.DirectionalLight0.Enabled = false;
                break;
            case BSDFShader bsdfShader:
                // The cast throws unless the render span is a Camera; the camera must also have a
                // game object.
                bsdfShader.CameraPosition = ((Camera) renderSpan).GameObject!.Transform.WorldPosition;
                break;
        }

        renderSpan.UpdateShader(Shader, forceUpdate);

        Frame.Props.Set(RasterizerState.CullClockwise);
        Frame.Props.Set(BlendState.Opaque);

        foreach (var (subMesh, mesh) in MeshCollection.SubMeshes)
        {
            if (subMesh.Hidden)
                continue;
            
            Shader.ClearExtensions();

            // The mesh's local transform comes first and the object's world transform second, in
            // XNA's row-vector order, where the left matrix applies first.
            Shader.World = mesh.Transform * GameObject.Transform.World;

            Frame.Shader = subMesh.Apply(Shader);
            // The component's own props are set after the cull and blend defaults above.
            Frame.Props.SetAll(Props);
            DrawSubMesh(subMesh);
        }
    }

    private static void DrawSubMesh(ISubMesh subMesh)
    {
        ApplyGLProps(Frame.Props, false);
        
        // Vertex buffers are drawn without indices and index buffers with them; any other buffer
        // type throws.
        switch (subMesh.BufferType)
        {
            case BufferType.Vertex:
                DrawElements(
                    LyGLGraphics.ConvertPrimitiveType(subMesh.PrimitiveType), subMesh.Primitives);
                break;
            
            case BufferType.Index:
                DrawElementsIndexed(
                    LyGLGraphics.ConvertPrimitiveType(subMesh.PrimitiveType), subMesh.Primitives);
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
