/*
 * Draws one texture as a quad, either billboarded toward the camera or placed by the object's
 * transform. The four vertices are cached in a buffer. They are rebuilt only when a flip, the
 * colour, the mask, the scaling or the draw position changes, which IsDirty and the last-used
 * values track. A fixed six-index buffer turns the quad into two triangles. Draw forces a shader
 * refresh and sets the matrices, then DrawTexture rebuilds the vertices if needed and makes the
 * indexed draw.
 */
using System.Diagnostics.CodeAnalysis;
using Lycoris.Backend;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Props;
using Lycoris.Backend.Render;
using Lycoris.Core;
using Lycoris.Discovery;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics.Shader;
using Lycoris.Pipeline;
using Lycoris.Pipeline.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Lycoris.Backend.Render.Frame;

namespace Lycoris.Graphics.Rendering;

[Serialized]
public class TextureRenderer : AbstractRenderer
{
    /// <summary>
    /// When true, each draw rotates the quad to face the camera instead of using the object's world
    /// transform.
    /// </summary>
    public bool Billboard;
    /// <summary>
    /// Multiplied by the engine's global texture scaling; a change in either value is caught at
    /// draw time and rebuilds the vertices.
    /// </summary>
    [ShowInUI]
    public float TextureScaling = 1.0f;

    private Color color = Color.White;
    private bool flipX, flipY;
    private TextureMask mask = new();
    private TextureS texture = Graphics.BlankTexture;

    /// <summary>
    /// Top-left corner of the quad in local units, set to minus half the texture size so the quad
    /// is centred; a 64x32 texture gives -32 and -16.
    /// </summary>
    private float textureX, textureY;

    /// <summary>
    /// Set by anything that feeds CreateVertices; DrawTexture clears it after rebuilding.
    /// </summary>
    protected bool IsDirty = true;
    /// <summary>
    /// Values from the last vertex build, compared at draw time to catch changes that don't go
    /// through a setter.
    /// </summary>
    private float lastTextureScaling;
    private float lastPositionX = 0;
    private float lastPositionY = 0;
    /// <summary>
    /// Draw type at the last shader setup; a change forces the matrices to be pushed again.
    /// </summary>
    private DrawType lastDrawType;

    /// <summary>
    /// Sized for the four corners that CreateVertices returns.
    /// </summary>
    private readonly VBO vertexBuffer = new (VertexPositionColorTexture.VertexDeclaration, 4);
    private readonly IBO indexBuffer = CreateDefaultIndexBuffer();

    [Serialized(SerializedFlags.Ignore)]
    [ShowInUI(PropertyHint.File | PropertyHint.AlwaysRefreshValue)]
    public TextureS Texture
    {
        get => texture;
        set => SetTexture(value);
    }

    [ShowInUI("Flip X##FlipX", PropertyHint.SameLine)]
    public bool FlipX
    {
        get => flipX;
        set
        {
            // Using |= keeps an earlier pending change dirty even when this assignment changes
            // nothing.
            IsDirty |= flipX != value;
            flipX = value;
        }
    }

    [ShowInUI("Flip Y##FlipY")]
    public bool FlipY
    {
        get => flipY;
        set
        {
            IsDirty |= flipY != value;
            flipY = value;
        }
    }

    public Color Color
    {
        get => color;
        set
        {
            IsDirty |= color != value;
            color = value;
        }
    }

    [ShowInUI][Serialized(SerializedFlags.Ignore)]
    public TextureMask Mask
    {
        get => mask;
        set
        {
            // TextureMask is a class with no equality operator of its own, so this compares
            // references; a new instance marks the vertices dirty even if its values are the same.
            IsDirty |= mask != value;
            mask = value;
        }
    }

    /// <summary>
    /// The mask used to build vertices; subclasses can substitute another.
    /// </summary>
    protected virtual TextureMask UsedMask => Mask;

    [ShowInUI]
    [Serialized(SerializedFlags.Ignore)]
    public TextureSampler Sampler
    {
        // Forwards to the current texture, so setting a new texture also changes which sampler
        // this property reads and writes.
        get => texture.Sampler;
        set => texture.Sampler = value;
    }

    /// <summary>
    /// For example, 2 times a global 0.5 gives 1, so the vertices use the texture's pixel size.
    /// </summary>
    private float CombinedTextureScaling => TextureScaling * Engine.Graphics.GlobalTextureScaling;
    
    private bool updateShader = true;
    private ShaderPrincipal? shader;

    [Serialized(SerializedFlags.Ignore)]
    public ShaderPrincipal Shader
    {
        // Falls back to the basic shader on first read, going through the setter so updateShader
        // is raised.
        get => shader ?? (Shader = Engine.Graphics.Shaders.BasicShader);
        set
        {
            shader = value;
            updateShader = true;
        }
    }

    public void SetTexture(TextureS texture)
    {
        // The same texture returns early, leaving the sampler filter and the shader's texture
        // untouched.
        if (Texture == texture)
            return;

        this.texture = texture;
        // A 64x32 texture gives -32 and -16, which centres the quad on the object's origin.
        textureX = -(texture.Width / 2.0f);
        textureY = -(texture.Height / 2.0f);
        IsDirty = true;

        // Nearest-neighbour magnification keeps enlarged texels sharp instead of blending them.
        this.texture.Sampler.MagFilter = TextureSampler.MagnificationFilter.Nearest;
        // Reading Shader here may create the default basic shader.
        Shader.BaseTexture = texture;
    }

    public override void Draw(IRenderSpan renderSpan)
    {
        // Every Draw forces view and projection to be written, whatever the view's flags say.
        updateShader = true;
        
        EnsureShader(renderSpan);
        
        DrawTexture(textureX, textureY);
    }

    protected void EnsureShader(IRenderSpan renderSpan)
    {
        if (lastDrawType != DrawType)
            updateShader = true;
        
        // The cast throws unless the render span is a Camera with a game object; it runs even when
        // Billboard is off.
        var cameraTransform = ((Camera) renderSpan).GameObject!.Transform;
        renderSpan.UpdateShader(Shader, updateShader);

        // There are three world setups: a billboard faces the camera from the object's position,
        // an ordinary draw uses the object's transform, and a UI draw also swaps view and
        // projection for identity and the screen's orthographic projection.
        if (Billboard)
        {
            // CreateBillboard turns the quad's back to the camera; the half turn shows its front.
            Shader.World = Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateBillboard(GameObject.Transform.WorldPosition
                , cameraTransform.WorldPosition, cameraTransform.World.Up, cameraTransform.World.Forward);
        }
        else if (DrawType != DrawType.UI)
        {
            Shader.World = GameObject.Transform.World;
        }
        else
        {
            Shader.View = Matrix.Identity;
            Shader.World = GameObject.Transform.World;
            Shader.Projection = renderSpan.Graphics.OrthographicProjection;
        }

        Shader.VertexColorEnabled = true;
        Shader.BaseTexture = Texture;

        // Cleared so the next EnsureShader pushes matrices only when the flags or the draw type
        // call for it.
        updateShader = false;
        lastDrawType = DrawType;
    }

    protected void DrawTexture(float posX, float posY, Color? color = null)
    {
        // A null texture draws nothing and leaves the cached vertices and last-used values as they
        // were.
        if (Texture == null) return;

        IsDirty |= posX != lastPositionX;
        IsDirty |= posY != lastPositionY;
        // A colour passed in counts as a change only when it differs from the stored Color.
        IsDirty |= color.HasValue && this.color != color;
        IsDirty |= lastTextureScaling != CombinedTextureScaling;
        
        if (IsDirty)
            vertexBuffer.SetData(CreateVertices(
                posX, posY, Texture.Width, Texture.Height, 
                color ?? this.color, CombinedTextureScaling, FlipX, FlipY, UsedMask
            ));

        lastPositionX = posX;
        lastPositionY = posY;
        lastTextureScaling = CombinedTextureScaling;
        IsDirty = false;

        // Set by parameter name; the shader indexer ignores the write if the shader has no such
        // parameter.
        Shader["pbr_alpha_mode"] = (int)BSDFShader.AlphaModeType.Blend;
        Frame.Shader = Shader;
        Frame.Props.Set(RasterizerState.CullNone);
        Frame.Props.Set(BlendState.NonPremultiplied);
        Frame.Props.Set(ScissorProp.Default);
        LyBackend.ApplyGLProps(Frame.Props, true);
        Frame.IndexBuffer = indexBuffer;
        Frame.SetVertexBuffer(vertexBuffer);
        // Two triangles, drawn from the six indices of the shared index buffer.
        Frame.DrawElementsIndexed(GLPrimitiveType.TriangleList, 2);
    }

    /// <summary>
    /// Handles the keys owned at this level and returns false for any other key, so
    /// AbstractRenderer can log and skip it; Texture, Mask and Sampler are not read here.
    /// </summary>
    protected override bool InitializeFromKey(string key, PipelineInitializer pipelineInitializer)
    {
        switch (key)
        {
            case "Billboard": Billboard = pipelineInitializer.Next<bool>(key); break;
            case "FlipX": FlipX = pipelineInitializer.Next<bool>(key); break;
            case "FlipY": FlipY = pipelineInitializer.Next<bool>(key); break;
            case "TextureScaling": TextureScaling = pipelineInitializer.Next<float>(key); break;
            case "Color": Color = pipelineInitializer.Next<Color>(key); break;
            default: return false;
        }

        return true;
    }
    
    /// <summary>
    /// Without a mask, the whole texture maps onto a width-by-height quad placed at posX, posY.
    /// With a mask enabled, the quad is re-centred and the UVs cover only the mask region. For
    /// example, a 64x64 texture with a 32x32 mask at x 16, y 0 and no stretching gives a quad from
    /// -16 to 16, U from 0.25 to 0.75 and V from 0 to 0.5.
    /// </summary>
    private static VertexPositionColorTexture[] CreateVertices(
        float posX, float posY, float width, float height, Color color, float scaling,
        bool flipX, bool flipY, TextureMask mask
    )
    {
        // @formatter:off
        var coordTL = Vector2.UnitY;
        // The vertex at posY gets V=1 and the vertex at posY+height gets V=0, so V runs opposite
        // to the vertex Y offset.
        var coordTR = Vector2.One;
        var coordBL = Vector2.Zero;
        var coordBR = Vector2.UnitX;
        
        if (mask.Enabled)
        {
            var (maskX, maskY, maskWidth, maskHeight, _, allowStretching, _) = mask;

            // With stretching, the quad keeps the full texture size and the mask region is spread
            // over it; without stretching, the quad takes the mask's size.
            posX = -((allowStretching ? width : maskWidth) / 2.0f);
            posY = -((allowStretching ? height : maskHeight) / 2.0f);

            var textureLeft = maskX / width;
            var textureRight = (maskX + maskWidth) / width;
            // The top edge uses the mask's far edge and the bottom uses its near edge, matching
            // the reversed V of the defaults.
            var textureTop = (maskY + maskHeight) / height; 
            var textureBottom = maskY / height;

            if (!allowStretching)
            {
                var offsetX = (maskX + maskWidth - width) / width;
                var offsetY = (maskY + maskHeight - height) / height;

                textureRight = Math.Clamp(textureRight, -1.0f + offsetX, 1.0f + offsetX);
                textureTop = Math.Clamp(textureTop, -1.0f + offsetY, 1.0f + offsetY);

                // The quad takes the mask's size, so one pixel still maps to one texel before
                // scaling.
                width = maskWidth;
                height = maskHeight;
            }

            coordTL = new Vector2(textureLeft, textureTop);
            coordTR = new Vector2(textureRight, textureTop);
            coordBL = new Vector2(textureLeft, textureBottom);
            coordBR = new Vector2(textureRight, textureBottom);
        }

        // Flips swap UVs between mirrored corners and leave positions alone; both flips together
        // turn the mapping by half a turn.
        if (flipX)
        {
            (coordTR, coordTL) = (coordTL, coordTR);
            (coordBR, coordBL) = (coordBL, coordBR);
        }

        if (flipY)
        {
            (coordBL, coordTL) = (coordTL, coordBL);
            (coordBR, coordTR) = (coordTR, coordBR);
        }

        // Positions are offset first and then scaled, so scaling grows the quad about the local
        // origin.
        var vertexTL = new VertexPositionColorTexture
        {
            Position = new Vector3(posX * scaling, posY * scaling, 0),
            Color = color,
            TextureCoordinate = coordTL,
        };

        var vertexTR = new VertexPositionColorTexture
        {
            Position = new Vector3((posX + width) * scaling, posY * scaling, 0),
            Color = color,
            TextureCoordinate = coordTR,
        };

        var vertexBL = new VertexPositionColorTexture
        {
            Position = new Vector3(posX * scaling, (posY + height) * scaling, 0),
            Color = color,
            TextureCoordinate = coordBL,
        };

        var vertexBR = new VertexPositionColorTexture
        {
            Position = new Vector3((posX + width) * scaling, (posY + height) * scaling, 0),
            Color = color,
            TextureCoordinate = coordBR,
        };
        
        // @formatter:on
        return [vertexTL, vertexTR, vertexBL, vertexBR];
    }

    /// <summary>
    /// With vertices ordered TL, TR, BL, BR, the indices 0,3,1 and 0,2,3 form two triangles that
    /// share the TL–BR diagonal.
    /// </summary>
    private static IBO CreateDefaultIndexBuffer()
        => IBO.Create(IndexElementSize.ThirtyTwoBits, [0,3,1,0,2,3]);
}
