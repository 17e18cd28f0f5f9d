/*
 * Draws a GameObject's 2D polygon as textured, tinted triangles through a BeShader that wraps a
 * basic effect. Setting Vertices, Color or Texture rebuilds the per-vertex data at once and drops
 * the vertex buffer; the next Draw then uploads a new one, so each setter call costs one rebuild.
 * Draw treats every three generated vertices as one triangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lycoris.Graphics.Rendering;
using Lycoris.Backend;
using Render = Lycoris.Backend.Render;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Graphics.Shader;
using IDrawable = Lycoris.Core.Object.IDrawable;

namespace Lycoris.Graphics.Geometry;

public class Geometry2DRenderer : Component, IDrawable
{
    /// <summary>
    /// Each renderer creates its own default texture when it is constructed, so
    /// Engine.Graphics.Device must be ready by then.
    /// </summary>
    private Texture2D texture = CreateBlankTexture();

    private Color color = Color.White;

    private VertexPositionColorTexture[] primitiveVertices = [];

    private Vector2[] vertices = [];

    private BeShader shader = new(Engine.Graphics.CreateBasicEffect());

    private VBO? vertexBuffer;
    
    private static Texture2D CreateBlankTexture()
    {
        var width = 10;
        var height = 10;
        var texture = new Texture2D(Engine.Graphics.Device, width, height);
        var data = new Color[width * height];

        var i = 0;
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
        {
            // This builds a 10 by 10 gradient where red grows with x, green grows with y and blue
            // stays full; pixel (5, 0) is (0.5, 0, 1).
            data[i++] = new Color((float)x / width, (float)y / height, 1f);
        }
        
        texture.SetData(data);
        return texture;
    }
    
    public Texture2D Texture
    {
        get => texture;
        set => SetTexture(value);
    }
    
    public Color Color
    {
        get => color;
        set => SetColor(value);
    }

    public Vector2[] Vertices
    {
        get => vertices;
        set => SetVertices(value);
    }

    private bool forceUpdate = true;

    protected internal override void Start()
    {
        // Rebuilds once with whatever values were set before Start.
        RecalculateAll();
        forceUpdate = true;
    }

    /// <summary>
    /// The one effect takes the span's view and projection on every draw.
    /// </summary>
    public virtual void Draw(IRenderSpan renderSpan)
    {
        shader.VertexColorEnabled = true;
        shader.BaseTexture = texture;
        shader.World = GameObject.Transform.World;
        renderSpan.UpdateShader(shader, true);
        
        renderSpan.Device.SamplerStates[0] = SamplerState.LinearClamp;
        // The triangles wind counterclockwise on screen, which the device's default state culls.
        renderSpan.Device.RasterizerState = RasterizerState.CullNone;
        
        // The ??= builds the buffer only on the first Draw after a rebuild and reuses it
        // afterwards.
        Render.Frame.SetVertexBuffer(
            vertexBuffer ??= VBO.Create(
                VertexPositionColorTexture.VertexDeclaration,
                primitiveVertices), 
            0);

        Render.Frame.Shader = shader;
        // A rectangle's six vertices draw as two triangles.
        Render.Frame.DrawElements(GLPrimitiveType.Triangles, primitiveVertices.Length / 3);
        forceUpdate = true;
    }

    public void SetColor(Color newColor)
    {
        color = newColor;
        RecalculateAll();
    }

    public void SetVertices(Vector2[] newVertices)
    {
        vertices = newVertices;
        RecalculateAll();
    }


    public void SetTexture(Texture2D newTexture)
    {
        texture = newTexture;
        RecalculateAll();
    }

    private void RecalculateAll()
    {
        primitiveVertices = Engine.Graphics.CreateVertices(
            vertices, Texture, Color);
        // Nulling the buffer makes the next Draw upload the new vertices.
        vertexBuffer = null;
        
        shader.BaseTexture = Texture;
        shader.VertexColorEnabled = true;
    }
}
