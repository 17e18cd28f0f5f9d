/*
 * Reads models from OBJ and MTL text and from binary glTF, checks the meshes, materials and
 * transforms that come out, and draws some of them to check the pixels. Draw places a camera and a
 * ModelObject in one engine step, waits for frames to render, projects model-space points to the
 * screen and samples the pixels there. Scene copies the bundled glb with same-length edits to its
 * JSON, which reaches defaults and error paths that the stock file does not. Other tests build
 * meshes by hand or corrupt header fields to check composition, topology counts and rejection of
 * bad input.
 */
using System.Globalization;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Core;
using Lycoris.Core.Exception;
using Lycoris.Core.Object;
using Lycoris.Graphics;
using Lycoris.Graphics.Material;
using Lycoris.Graphics.Meshes;
using Lycoris.Graphics.Rendering;
using Lycoris.Graphics.Shader;
using Lycoris.Pipeline;
using Lycoris.Pipeline.Gltf;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Lycoris.Tests;

[Collection("Engine")]
public class ModelTests(EngineFixture fixture)
{
    private static Object3D LoadObj(string text) => ObjFile.FromStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(text))).ReadToObject();

    private static Object3D LoadGlb(byte[] bytes) => GltfFile.FromStream(new MemoryStream(bytes)).ReadToObject();

    /// <summary>
    /// model_scene.glb with its JSON edited in place (edits keep the length).
    /// </summary>
    private static byte[] Scene(Func<string, string> edit) =>
        System.Text.Encoding.Latin1.GetBytes(edit(System.Text.Encoding.Latin1.GetString(Resources.LoadBytes("model_scene.glb"))));

    /// <summary>
    /// Shows the model, turned by the rotation, to a new camera at (0, 0, 10) and returns the colours
    /// drawn at the given model-space points.
    /// </summary>
    private Color[] Draw(Object3D object3D, Func<ShaderPrincipal> shader, Vector3 rotation, Action<BSDFShader> light, params Vector3[] points)
    {
        var (model, camera) = fixture.Run(() =>
        {
            var camera = GameObject.Create<GameObject>();
            camera.Transform.Position = new Vector3(0, 0, 10);
            Engine.Cameras.Current = camera.AddComponent<Camera>();
            var model = GameObject.Create<ModelObject>();
            model.Transform.Rotation = rotation;
            // A null factory keeps the renderer's own shader; light only runs when that shader is
            // a BSDFShader.
            model.Renderer!.Shader = shader?.Invoke() ?? model.Renderer.Shader;
            if (model.Renderer.Shader is BSDFShader bsdf) light?.Invoke(bsdf);
            model.Object3D = object3D;
            return (model, Engine.Cameras.Current);
        });
        // Waits three frames so the model has been drawn before pixels are read.
        fixture.Frames(3);
        var colors = points.Select(point =>
        {
            // Projecting with the model's world matrix turns model-space points into window
            // coordinates; the casts truncate them to a pixel.
            var screen = fixture.Run(() => Engine.Graphics.Device.Viewport.Project(point, camera.ProjectionMatrix, camera.ViewMatrix, model.Transform.World));
            return fixture.Pixel((int)screen.X, (int)screen.Y);
        }).ToArray();
        fixture.Run(() =>
        {
            // Both objects are destroyed so later draws start from an empty scene.
            GameObject.Destroy(model);
            GameObject.Destroy(camera.GameObject);
        });
        return colors;
    }

    [Fact]
    public void ObjModelShowsMaterialColoursAndTexture()
    {
        var cube = fixture.Run(() => ObjFile.FromStream(new MemoryStream(Resources.LoadBytes("model_cube.obj"))).ReadToObject());

        // The "o" line closes the empty mesh before it.
        Assert.Equal([0, 2], cube.Select(mesh => mesh.Count));
        var (crate, lid) = ((SimpleSubMesh)cube[1][0], (SimpleSubMesh)cube[1][1]);
        // Each primitive is a triangle of three indices: the crate's 8 triangles use 24 indices
        // and the lid's 4 use 12.
        Assert.Equal(("Crate", 8, 24, 16), (crate.Material!.Name, crate.Primitives, crate.Indices.Length, crate.Vertices.Length));
        Assert.Equal(("Lid", 4, 12, 8), (lid.Material!.Name, lid.Primitives, lid.Indices.Length, lid.Vertices.Length));
        Assert.Equal(AnyVertices.VertexType.VertexPositionNormalTexture, crate.Vertices.VerticesType);
        Assert.Equal(8, ((Texture2D)((SimpleMaterial)crate.Material).Texture!).Width);

        // Turned 30 about X so that both points, one on each material, face the camera.
        var colors = Draw(cube, () => new BeShader(), new Vector3(30, 0, 0), null, new Vector3(0, -0.3f, 1), new Vector3(0, 1, 0));
        AssertNear(new Color(230, 140, 40), colors[0]);
        AssertNear(new Color(51, 77, 255), colors[1]);

        // model_quad.mtl has no "d" line and maps draw_quad.png, red at the top left, where vt is (0, 1).
        var quad = fixture.Run(() => LoadObj("mtllib model_quad.mtl\nv -1 -1 0\nv 1 -1 0\nv 1 1 0\nv -1 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nusemtl Quad\nf 1/1 2/2 3/3 4/4\n"));
        Assert.Equal([Color.Red, Color.White], Draw(quad, () => new BeShader(), Vector3.Zero, null, new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0)));
    }

    [Fact]
    public void GltfModelShowsLit()
    {
        var scene = fixture.Run(() => LoadGlb(Resources.LoadBytes("model_scene.glb")));

        Assert.Equal(["Root", "Marker"], scene.Select(mesh => mesh.Name));
        // Sub-meshes are listed mesh by mesh, so Root's glass comes before its painted sub-mesh.
        Assert.Equal(["Painted", "Coat", "Glass"], scene.SubMeshes.Select(pair => pair.Item1.Material!.Name));
        var (painted, coat, glass) = (scene[0][1], scene[1][0], scene[0][0]);
        // Painted is drawn from indices; glass has no index buffer and draws straight from its
        // vertices.
        Assert.Equal((2, BufferType.ElementArrayBuffer, 3), (painted.Primitives, painted.BufferType, painted.VertexBuffers.Length));
        Assert.Equal((1, BufferType.ArrayBuffer, 3), (glass.Primitives, glass.BufferType, glass.VertexBuffers.Length));
        // A triangle strip gives two fewer primitives than its vertices, so 2 primitives come from
        // 4 vertices.
        Assert.Equal((2, PrimitiveType.TriangleStrip), (coat.Primitives, coat.PrimitiveType));
        Assert.Equal(0.5f, Assert.IsType<BSDFSpecularExtension>(Assert.Single(painted.Material!.Extensions)).SpecularFactor);
        Assert.Equal(1f, Assert.IsType<BSDFClearcoatExtension>(Assert.Single(coat.Material!.Extensions)).ClearcoatFactor);
        // The marker's node sits at (1.5, 0, 0.5) under a root turned 90° about Z and scaled by 2.
        AssertNear(new Vector3(0, 4, 1), Vector3.Transform(new Vector3(0.5f, 0, 0), scene[1].Transform));

        // The glass's VEC4 colours read as tangents, and its metallic and roughness factors left to their default, 1.
        const string factors = ",\"metallicFactor\":0,\"roughnessFactor\":0.2";
        // "COLOR_0" and "TANGENT" are both seven characters, and the removed factors become
        // spaces, which JSON ignores.
        var tangents = fixture.Run(() => LoadGlb(Scene(text => text.Replace("COLOR_0", "TANGENT").Replace(factors, "".PadRight(factors.Length)))));
        var material = (BSDFMaterial)tangents[0][0].Material!;
        Assert.Equal((1f, 1f), (material.MetallicFactor, material.RoughnessFactor));
        // Specular factors left out default to 1 as well.
        const string specular = "\"specularFactor\":0.5,\"specularColorFactor\":[1,1,1]";
        var defaults = fixture.Run(() => LoadGlb(Scene(text => text.Replace(specular, "".PadRight(specular.Length)))));
        var extension = (BSDFSpecularExtension)defaults[0][1].Material!.Extensions[0];
        Assert.Equal((1f, Vector3.One), (extension.SpecularFactor, extension.SpecularColorFactor));

        // Draws with the model's default BSDF shader, a dim ambient light and the primary light at
        // the given position, sampling the origin and (0, 3, 1).
        Color[] Lit(Vector3 light) => Draw(tangents, null, Vector3.Zero, shader =>
        {
            shader.PrimaryLight.Position = light;
            shader.AmbientLight.Intensity = 0.1f;
        }, Vector3.Zero, new Vector3(0, 3, 1));
        var front = Lit(new Vector3(0, 0, 10));
        Assert.True(front[0].G > 180 && front[0].R < 100 && front[0].B < 100, $"{front[0]}");
        Assert.True(front[1].B > 180 && front[1].R < 100 && front[1].G < 120, $"{front[1]}");
        // With the light behind the model, the front face stays dark.
        Assert.True(Lit(new Vector3(0, 0, -10))[0].G < 60);
    }

    [Fact]
    public void GltfDefaultsApplyAndUnknownChunksAreSkipped()
    {
        // The glass material without its metallic-roughness block, in mask mode without a cutoff.
        const string glass = "\"pbrMetallicRoughness\":{\"baseColorFactor\":[0.6,0.8,1,0.5],\"metallicFactor\":0,\"roughnessFactor\":0.2},\"alphaMode\":\"BLEND\"";
        // Removing the whole block drops the base colour and factors as well, so all of them fall
        // back to defaults, along with the cutoff of 0.5.
        var masked = fixture.Run(() => LoadGlb(Scene(text => text.Replace(glass, "\"alphaMode\":\"MASK\"".PadRight(glass.Length)))));
        var material = (BSDFMaterial)masked[0][0].Material!;
        Assert.Equal((0.5f, Vector4.One, 1f), (material.AlphaCutoff, material.BaseColor, material.RoughnessFactor));

        // A chunk of type "XYZW" after the binary chunk, counted in the header's length.
        byte[] bytes = [.. Resources.LoadBytes("model_scene.glb"), 4, 0, 0, 0, .. "XYZW"u8, 0, 0, 0, 0];
        // Offset 8 is the glb header's total-length field, rewritten to count the appended chunk.
        BitConverter.TryWriteBytes(bytes.AsSpan(8), bytes.Length);
        Assert.Equal(["Root", "Marker"], fixture.Run(() => LoadGlb(bytes)).Select(mesh => mesh.Name));
    }

    [Fact]
    public void MeshesComposeSortAndCopy()
    {
        var (scene, copy, triangle) = fixture.Run(() =>
        {
            var scene = LoadGlb(Resources.LoadBytes("model_scene.glb"));
            // The first triangle is empty, so only a draw without indices shows the second one.
            var vertices = new[] { Vector3.Zero, Vector3.Zero, Vector3.Zero, Vector3.Zero, Vector3.UnitX, Vector3.UnitY }.Select(p => new AnyVertex(p, Color.White)).ToList();
            var mesh = new Mesh { Scale = new Vector3(2), Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2), Translation = new Vector3(2, 0, 0) };
            // Passing no index buffer draws the vertices in order.
            mesh.Add(new SimpleSubMesh(new AnyVertices(vertices), null, 2, new SimpleMaterial { DiffuseColor = new Vector3(1, 0, 1), Opacity = 1 }));
            // A copy of the mesh replaces an empty one, and hiding the original's sub-mesh leaves the copy's shown.
            var triangle = new Object3D([new Mesh()]) { [0] = new Mesh(mesh) };
            // Hiding the original's sub-mesh after the copy is made shows that the copy has its
            // own sub-mesh.
            mesh[0].Hidden = true;
            return (scene, new Object3D(scene), triangle);
        });

        Assert.Equal(["Root", "Marker"], copy.Select(mesh => mesh.Name));
        Assert.Equal(scene.SubMeshes.Select(pair => pair.Item1.Material), copy.SubMeshes.Select(pair => pair.Item1.Material));
        Assert.Equal(PrimitiveType.TriangleStrip, copy.SubMeshes.ElementAt(1).Item1.PrimitiveType);

        // Scale, then rotation, then translation: the centroid (1/3, 1/3) lands at (4/3, 2/3).
        var color = Draw(triangle, () => new BeShader(), Vector3.Zero, null, new Vector3(4 / 3f, 2 / 3f, 0));
        // Traced: the centroid (1/3, 1/3) scaled by 2 is (2/3, 2/3), turned 90° about Z becomes
        // (-2/3, 2/3), and moved by (2, 0) lands at (4/3, 2/3).
        AssertNear(Color.Magenta, color[0]);
    }

    [Fact]
    public void BsdfMasksWriteDepthAndEmissiveFactorsGlow()
    {
        // A masked blue quad in front of a blended red one, and beside them a black quad with a
        // green emissive factor.
        static ComplexSubMesh Quad(Vector3 at, BSDFMaterial material)
        {
            // No index buffer, so the six corners below draw as two triangles in order.
            var quad = new ComplexSubMesh(null) { Material = material };
            var corners = new[] { new Vector3(-1, -1, 0), new(1, -1, 0), new(-1, 1, 0), new(1, 1, 0), new(-1, 1, 0), new(1, -1, 0) };
            quad.AddBuffer(corners.Select(corner => corner + at).ToArray(), VertexBufferType.Position);
            return quad;
        }
        var quads = fixture.Run(() => new Object3D([new Mesh
        {
            // The masked quad sits at z = 1, nearer the camera at z = 10 than the blended red quad
            // at z = 0.
            Quad(new Vector3(0, 0, 1), new BSDFMaterial { Unlit = true, AlphaMode = BSDFShader.AlphaModeType.Mask, BaseColor = new Vector4(0, 0, 1, 1) }),
            Quad(Vector3.Zero, new BSDFMaterial { Unlit = true, AlphaMode = BSDFShader.AlphaModeType.Blend, BaseColor = new Vector4(1, 0, 0, 1) }),
            Quad(new Vector3(3, 0, 0), new BSDFMaterial { Unlit = true, BaseColor = new Vector4(0, 0, 0, 1), EmissiveFactor = new Vector3(0, 1, 0) }),
        }]));
        // The point (0, 0, 1) lies over both quads and must show the masked blue. The emissive
        // quad is black but shows full green.
        Assert.Equal([Color.Blue, Color.Lime], Draw(quads, null, Vector3.Zero, null, new Vector3(0, 0, 1), new Vector3(3, 0, 0)));
    }

    [Fact]
    public void TopologyCountsAndConversions()
    {
        // Counts for 7 vertices, one per topology in the enum's declared order.
        Assert.Equal([7, 3, 7, 6, 2, 5, 5], Enum.GetValues<TopologyType>().Select(type => type.CalculatePrimitiveCount(7)));
        Assert.Equal([PrimitiveType.PointList, PrimitiveType.LineList, PrimitiveType.LineStrip, PrimitiveType.TriangleList, PrimitiveType.TriangleStrip],
            new[] { TopologyType.Points, TopologyType.LineList, TopologyType.LineStrip, TopologyType.TriangleList, TopologyType.TriangleStrip }.Select(type => type.ToPrimitiveType()));
        Assert.Throws<NotImplementedException>(() => TopologyType.TriangleFan.ToPrimitiveType());
        // An indexed sub-mesh without a count draws as many primitives as its indices make.
        Assert.Equal(2, fixture.Run(() =>
        {
            // Six indices make two triangles, although there are only four positions.
            var indexed = new ComplexSubMesh(null, [0, 1, 2, 2, 1, 3]);
            indexed.AddBuffer(new Vector3[4], VertexBufferType.Position);
            return indexed.Primitives;
        }));
        // Vertices take the richest format all of them have, whatever their order.
        var (full, uncoloured) = (new AnyVertex(Vector3.Zero, Vector2.One, Vector3.UnitZ, Color.Red), new AnyVertex(Vector3.Zero, Vector2.One, Vector3.UnitZ));
        // The uncoloured vertex lacks colour, so the shared format drops colour whether it comes
        // first or last.
        Assert.All([new AnyVertices([full, uncoloured, full]), new AnyVertices([uncoloured, full])],
            vertices => Assert.Equal(AnyVertices.VertexType.VertexPositionNormalTexture, vertices.VerticesType));
    }

    /// <summary>
    /// In each row the error falls on the given line: an unknown keyword, a face that names
    /// vertices not yet read, and an unknown keyword that starts with "v".
    /// </summary>
    [Theory]
    [InlineData("v 0 0 0\nv 1 0 0\nx 1 2\n", 3)]
    [InlineData("# no vertices yet\nf 1 2 3\nv 0 0 0\n", 2)]
    [InlineData("v 0 0 0\nvx 1\n", 2)]
    public void ObjBadLineNamesItsLine(string text, int line)
    {
        var error = Assert.Throws<FileFormatException>(() => LoadObj(text));
        Assert.Contains($"line {line}", error.Message);
    }

    [Fact]
    public void ObjAndMtlReadCrLfSpacingCommentsAndDotDecimals()
    {
        var culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as the decimal separator, so the readers must parse dots
        // without depending on culture; the finally block restores the old culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // CRLF endings, a blank line, a double space, an "s" line and a trailing comment must
            // all be accepted.
            var obj = LoadObj("v 0 0 0\r\n\r\nv 0.5 0 0\r\nv 0 1 0\r\ns off\r\nf 1  2 3 # corners\r\n");
            Assert.Equal(new Vector3(0.5f, 0, 0), ((SimpleSubMesh)obj[0][0]).Vertices.AsVertexPositionArray()[1].Position);
            var mtl = MaterialFile.FromStream(new MemoryStream("newmtl Red\r\n\r\nKd 0.5  0.25 1 # red\r\n"u8.ToArray())).ReadToMaterials();
            Assert.Equal(new Vector3(0.5f, 0.25f, 1), mtl["Red"].DiffuseColor);
            // Reads three bytes, "1.5", as a float.
            Assert.Equal(1.5f, new ResourceStream(new MemoryStream("1.5"u8.ToArray())).ReadAsFloat(3));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void MtlBadLineNamesItsLine()
    {
        // The "Kd" line gives two values instead of three.
        var error = Assert.Throws<FileFormatException>(() => MaterialFile.FromStream(new MemoryStream("newmtl A\nKd 1 1\n"u8.ToArray())).ReadToMaterials());
        Assert.Contains("line 2", error.Message);
    }

    [Theory]
    [InlineData(0, 0x58546C67)]  // magic "glTX"
    [InlineData(12, 3200)]       // JSON chunk length past the end of the file
    [InlineData(12, 3000)]       // JSON chunk length short of its JSON
    [InlineData(16, 0x4E4F534B)] // chunk type "KSON"
    public void GlbBadHeaderOrChunkIsRejected(int offset, int value)
    {
        var bytes = Resources.LoadBytes("model_scene.glb");
        // Overwrites one 32-bit field in the header or the first chunk's header.
        BitConverter.TryWriteBytes(bytes.AsSpan(offset), value);
        Assert.Throws<FileFormatException>(() => LoadGlb(bytes));
    }

    [Fact]
    public void GltfImageLoadsFromContentByUri()
    {
        const string embedded = "\"bufferView\":9,\"mimeType\":\"image/png\"";
        // The embedded image is swapped for a reference by URI, padded to the same length.
        var scene = fixture.Run(() => LoadGlb(Scene(text => text.Replace(embedded, "\"uri\":\"model_crate.png\"".PadRight(embedded.Length)))));
        Assert.Equal("model_crate.png", ((BSDFMaterial)scene[0][1].Material!).BaseTexture.Name);
    }

    private static void AssertNear(Color expected, Color actual) =>
        Assert.True(Math.Abs(expected.R - actual.R) + Math.Abs(expected.G - actual.G) + Math.Abs(expected.B - actual.B) < 6, $"{actual}");

    private static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"{actual}");
}
