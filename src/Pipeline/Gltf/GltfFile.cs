/*
 * Loads a binary glTF stream into an Object3D. ReadToObject checks the header, parses the first
 * chunk as JSON, fills the first buffer from the binary chunk when that buffer has no URI, and
 * collects any further chunks. It then walks the node tree of the chosen scene with a stack,
 * carrying each parent's translation, rotation and scale into its children. Every node that has a
 * mesh becomes a Mesh of ComplexSubMesh parts built from accessor data. fileLength is set from the
 * header and bounds every chunk length read afterwards.
 */
using System.Text.Json;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Core.Exception;
using Lycoris.Graphics;
using Lycoris.Graphics.Material;
using Lycoris.Graphics.Meshes;
using Lycoris.Graphics.Rendering;
using Lycoris.Util;
using Microsoft.Xna.Framework;

namespace Lycoris.Pipeline.Gltf;

public class GltfFile
{
    private readonly ResourceStream stream;
    private uint fileLength;
    
    /// <summary>
    /// Any other stream is wrapped in a ResourceStream, which supplies the ReadInt calls used for
    /// header and chunk fields.
    /// </summary>
    private GltfFile(Stream stream)
    {
        if (stream is ResourceStream rs)
        {
            this.stream = rs;
        }
        else
        {
            this.stream = new ResourceStream(stream);
        }
    }
    
    /// <summary>
    /// Reads the whole file into memory first, so the stream can seek and ReadChunk can check chunk
    /// lengths against the bytes left.
    /// </summary>
    public static GltfFile FromFile(string file) => new GltfFile(new MemoryStream(File.ReadAllBytes(file)));
    
    public static GltfFile FromStream(Stream stream) => new GltfFile(stream);

    public Object3D ReadToObject()
    {
        // https://registry.khronos.org/glTF/specs/2.0/glTF-2.0.html#glb-file-format-specification

        //Header
        uint magic = (uint)stream.ReadInt(4);
        if (magic != 0x46546C67)
            throw new FileFormatException("Invalid file format");
        // ReSharper disable once UnusedVariable
        uint version = (uint)stream.ReadInt(4);
        uint length = (uint)stream.ReadInt(4);
        // Kept so ReadChunk can reject a chunk that claims more bytes than the whole file.
        fileLength = length;
        
        // Json chunk
        if (!ReadChunk(out GltfChunk? jsonChunk) || jsonChunk is not JsonChunk)
            throw new FileFormatException("Invalid file format");
        // The first chunk must be JSON; ReadChunk only creates a JsonChunk for that type.
        GltfJsonFragment json = ((JsonChunk) jsonChunk).Json;
        // Only the first buffer may take its bytes from the binary chunk; a buffer with a URI
        // keeps Data empty here.
        GltfBuffer? buffer = json.Buffers.FirstOrDefault();
        if (buffer is not null && buffer.URI is null)
        {
            //bin chunk (if exists)
            if (!ReadChunk(out GltfChunk? binaryChunk) || binaryChunk is not BinaryChunk)
                throw new FileFormatException("Invalid file format");
            buffer.Data = ((BinaryChunk) binaryChunk).Data;
        }

        List<GltfChunk> customChunks = new List<GltfChunk>();
        // Remaining chunks are collected until the stream ends, so trailing chunks of any type do
        // not break loading.
        while (ReadChunk(out GltfChunk? customChunk))
        {
            customChunks.Add(customChunk);
        }

        List<Mesh> meshes = new List<Mesh>();
        // The scene index defaults to 0 when the JSON names none; roots are pushed in order, so
        // the last root is processed first and each subtree is finished before the next root.
        Stack<GltfNode> nodesStack = new Stack<GltfNode>(json.Scenes[json.Scene ?? 0].Nodes.Select(index => json.Nodes[index]));

        // Object3D Parsing
        GltfAtlas atlas = new GltfAtlas();
        while (nodesStack.TryPop(out GltfNode? node))
        {
            // Every node gets a Mesh, even without mesh data, because its children read their
            // parent's transform from it; only nodes with a mesh are added to the result.
            Mesh current = new Mesh();
            current.Name = node.Name;

            Mesh? parent = node.parent;
            // The child's translation is scaled by the parent's scale, then turned by its rotation;
            // e.g. a parent scale of 2 turns a translation of (1,0,0) into (2,0,0).
            Vector3 scaleFactor = parent?.Scale ?? Vector3.One;
            // A child starts from a copy of its parent's full transform; a root keeps the Mesh's
            // own starting values.
            if (parent != null)
            {
                current.Translation = parent.Translation;
                current.Rotation = parent.Rotation;
                current.Scale = parent.Scale;
            }

            if (node.Matrix != null || node.Translation != null || node.Rotation != null || node.Scale != null)
            {
                Vector3 translation = Vector3.Zero;
                Vector3 scale = Vector3.One;
                Quaternion rotation = Quaternion.Identity;

                // A matrix takes precedence: when present, the node's translation, rotation and
                // scale fields are ignored.
                if (node.Matrix != null)
                {
                    Matrix matrix = MatrixHelper.FromFloats(node.Matrix, false);
                    // glTF lists the matrix column by column, which is MonoGame's row order.
                    matrix.Decompose(out scale, out rotation, out translation);
                }
                else
                {
                    if (node.Translation != null)
                        translation = VectorHelper.Vector3FromFloats(node.Translation);
                    if (node.Rotation != null)
                        rotation = VectorHelper.Vector4FromFloats(node.Rotation).ToQuaternion();
                    if (node.Scale != null)
                        scale = VectorHelper.Vector3FromFloats(node.Scale);
                }

                // Example: a parent at (5,0,0) with scale 2 and identity rotation and a child
                // translation of (1,0,0) give (5,0,0) + (2,0,0) = (7,0,0).
                current.Translation += Vector3.Transform(translation * scaleFactor, current.Rotation);
                // The translation above must use only the parent's rotation, so the child's own
                // rotation is multiplied in afterwards.
                current.Rotation *= rotation;
                current.Scale *= scale;
            }
            
            if (node.Mesh != null)
            {
                GltfMesh mesh = json.Meshes[node.Mesh.Value];
                
                foreach (GltfPrimitive prim in mesh.Primitives)
                {
                    // Material
                    GltfMaterial? material = prim.Material == null ? null : json.Materials[prim.Material.Value];
                    
                    // Indices
                    GltfAccessor? indicesAccessor = prim.Indices == null ? null : json.Accessors[prim.Indices.Value];
                    // A primitive without indices gets null here, so the sub-mesh below receives a
                    // null primitive count and null indices.
                    uint[]? indices = indicesAccessor?.ToIndices(json);
                    
                    //Mesh data
                    ComplexSubMesh subMesh = new ComplexSubMesh(indices?.Length != null ? prim.Topology.CalculatePrimitiveCount(indices.Length) : null, indices)
                    {
                        // Node name is the actual name of the mesh, mesh i.e. UV'ed Sphere
                        // mesh name is how blender names the instanced mesh's data, i.e. Sphere.001
                        // this condition should basically only happen when the mesh was duplicated in blender
                        Name = node?.Name ?? mesh.Name,
                        Material = material?.ToLycorisMaterial(json, atlas, prim.Material!.Value),
                        TopologyType = prim.Topology
                    };
                    
                    // Each attribute names an accessor index, and its name decides the buffer
                    // kind; numbered sets pass the digits after the prefix as the set index, e.g.
                    // TEXCOORD_1 gives 1.
                    foreach ((string attribute, int accessor) in prim.Attributes)
                    {
                        switch (attribute)
                        {
                            case "POSITION":
                                subMesh.AddBuffer(json.Accessors[accessor].ToVec3Array(json), VertexBufferType.Position);
                                // continue moves on to the next attribute and skips the COLOR_
                                // check below.
                                continue;
                            case "NORMAL":
                                subMesh.AddBuffer(json.Accessors[accessor].ToVec3Array(json), VertexBufferType.Normal);
                                continue;
                            case "TANGENT":
                                subMesh.AddBuffer(json.Accessors[accessor].ToVec4Array(json), VertexBufferType.Tangent);
                                continue;
                            default:
                                if (attribute.StartsWith("TEXCOORD_"))
                                {
                                    subMesh.AddBuffer(json.Accessors[accessor].ToVec2Array(json), VertexBufferType.TexCoord, int.Parse(attribute.Replace("TEXCOORD_", string.Empty)));
                                    continue;
                                }
                                // Leaving the switch here lets COLOR_ names reach the check below;
                                // any other name throws, so one unsupported attribute stops the
                                // whole file from loading.
                                break;
                        }
                        if (attribute.StartsWith("COLOR_"))
                        {
                            subMesh.AddBuffer(json.Accessors[accessor].ToColorArray(json), VertexBufferType.Color, int.Parse(attribute.Replace("COLOR_", string.Empty)));
                        }
                        else
                        {
                            throw new NotImplementedException(attribute);
                        }
                    }
                    
                    current.Add(subMesh);
                }
                
                meshes.Add(current);
                node.calculatedMesh = current;
            }

            // Children are linked to the Mesh built for this node before being pushed, so they
            // inherit its transform when popped.
            foreach (GltfNode child in node.Children.Select(index => json.Nodes[index]))
            {
                child.parent = current;
                nodesStack.Push(child);
            }
        }
        
        return new Object3D(meshes);
    }

    /// <summary>
    /// Returns false when the 4-byte length cannot be read, which ReadToObject treats as the end of
    /// the chunks; a bad length throws instead.
    /// </summary>
    private bool ReadChunk(out GltfChunk? chunk)
    {
        chunk = null;
        uint chunkLength;
        try
        {
            chunkLength = (uint)stream.ReadInt(4);
        }
        catch (FileFormatException e)
        {
            return false;
        }
        catch (EndOfStreamException e)
        {
            return false;
        }
        // chunkLength counts only the data after the 4-byte type field, hence the 4 subtracted: 40
        // bytes left after the length field allow at most 36. A length above int.MaxValue is
        // rejected before the cast to int below.
        if (chunkLength > int.MaxValue || chunkLength > fileLength
            || (stream.CanSeek && (long) chunkLength > stream.Length - stream.Position - 4))
            throw new FileFormatException("Invalid chunk length");
        int length = (int) chunkLength;
        // The 4-byte type selects the chunk kind; an unknown type still returns true with an empty
        // GltfChunk, so the loop in ReadToObject moves on to the next chunk.
        switch (stream.ReadInt(4))
        {
            case 0x4E4F534A:
                chunk = new JsonChunk(stream, length);
                break;
            case 0x004E4942:
                chunk = new BinaryChunk(stream, length);
                break;
            default:
                // Chunks of other types are skipped, as the format requires.
                stream.ReadExactly(new byte[length]);
                chunk = new GltfChunk();
                break;
        }

        return true;
    }

    private class GltfChunk
    {
        
    }
    
    private class JsonChunk : GltfChunk
    {
        public readonly GltfJsonFragment Json;

        /// <summary>
        /// Reads length bytes and deserializes them as the JSON fragment; a JSON error is rethrown
        /// as FileFormatException with the original as its inner exception.
        /// </summary>
        public JsonChunk(ResourceStream stream, int length)
        {
            byte[] data = new byte[length];
            stream.ReadAtLeast(data, length);
            try
            {
                Json = JsonSerializer.Deserialize<GltfJsonFragment>(data)!;
            }
            catch (JsonException e)
            {
                throw new FileFormatException("Invalid JSON chunk", e);
            }
        }
    }
    
    private class BinaryChunk : GltfChunk
    {
        public byte[] Data { get; }

        public BinaryChunk(ResourceStream stream, int length)
        {
            Data = new byte[length];
            stream.ReadAtLeast(Data, length);
        }
    }
}
