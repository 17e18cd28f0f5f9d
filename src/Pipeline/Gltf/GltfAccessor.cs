/*
 * Describes one glTF accessor as read from JSON and turns its data into per-element byte slices.
 * ReadData builds an array with one Memory<byte> slot per element and fills it from the buffer
 * view when there is one. It then overwrites chosen slots with sparse values. The To* methods pass
 * that array and the component type to GltfBinDataConverter to get indices, vectors or colors.
 * ElementSize sets how many bytes each slot covers, and it comes from the type string and the
 * component size.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lycoris.Core;
using Lycoris.Core.Exception;
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework;

namespace Lycoris.Pipeline.Gltf;

public class GltfAccessor
{
    public const string PositionAttribute = "POSITION";
    public const string NormalAttribute = "NORMAL";
    public const string TangentAttribute = "TANGENT";
    
    /// <summary>
    /// Values the type field may hold; ComponentCount maps each to the number of components per
    /// element.
    /// </summary>
    public const string ScalarType = "SCALAR";
    public const string Vec2Type = "VEC2";
    public const string Vec3Type = "VEC3";
    public const string Vec4Type = "VEC4";
    public const string Mat2Type = "MAT2";
    public const string Mat3Type = "MAT3";
    public const string Mat4Type = "MAT4";
    
    
    /// <summary>
    /// Null when the accessor has no buffer view; ReadData then leaves every slot as an empty
    /// Memory&lt;byte&gt; unless a sparse entry replaces it.
    /// </summary>
    [JsonPropertyName("bufferView")]
    public int? BufferView { get; set; }
    [JsonPropertyName("byteOffset")]
    public int ByteOffset { get; set; }
    [JsonPropertyName("componentType")]
    public GltfDataType ComponentType { get; set; }
    [JsonPropertyName("normalized")]
    public bool Normalized { get; set; }
    [JsonPropertyName("count")]
    public int Count { get; set; }
    [JsonPropertyName("type")]
    public string? Type { get; set; }
    /// <summary>
    /// Max and Min are empty, not null, when the JSON omits them.
    /// </summary>
    [JsonPropertyName("max")]
    public List<float> Max { get; set; } = new List<float>();
    [JsonPropertyName("min")]
    public List<float> Min { get; set; } = new List<float>();
    [JsonPropertyName("sparse")]
    public AccesorSparse? Sparse { get; set; }
    [JsonPropertyName("name")]
    public string? Name { get; set; }
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    [JsonPropertyName("extras")]
    public object? Extras { get; set; }

    public uint[] ToIndices(GltfJsonFragment json) => GltfBinDataConverter.ToIndices(this.ReadData(json), this.ComponentType);
    public Vector4[] ToVec4Array(GltfJsonFragment json) => GltfBinDataConverter.ToVec4Array(this.ReadData(json), this.ComponentType);
    public Vector3[] ToVec3Array(GltfJsonFragment json) => GltfBinDataConverter.ToVec3Array(this.ReadData(json), this.ComponentType);
    public Vector2[] ToVec2Array(GltfJsonFragment json) => GltfBinDataConverter.ToVec2Array(this.ReadData(json), this.ComponentType);
    public DescribedVec3Array ToDescribedVec3Array(GltfJsonFragment json) => GltfBinDataConverter.ToDescribedVec3Array(this.ReadData(json), this.ComponentType);
    public DescribedVec2Array ToDescribedVec2Array(GltfJsonFragment json) => GltfBinDataConverter.ToDescribedVec2Array(this.ReadData(json), this.ComponentType);
    /// <summary>
    /// Colors are the only conversion also given ComponentCount, so the converter learns how many
    /// components each element carries.
    /// </summary>
    public Color[] ToColorArray(GltfJsonFragment json) => GltfBinDataConverter.ToColorArray(this.ReadData(json), this.ComponentCount, this.ComponentType);
    
    /// <summary>
    /// Returns Count slots in element order. Example: a VEC3 accessor with a 4-byte component and
    /// Count 10 gets 10 slots of 12 bytes each, requested from ByteOffset within the buffer view.
    /// </summary>
    public Memory<byte>[] ReadData(GltfJsonFragment json)
    {
        // A negative count is reported as a format error before it reaches the array allocation.
        if (this.Count < 0)
            throw new FileFormatException("Accessor count must not be negative");

        Memory<byte>[] buffers = new Memory<byte>[this.Count];
        if (this.BufferView is not null)
        {
            json.ReadFromBuffer(this.BufferView.Value, this.ByteOffset, this.ElementSize, buffers);
        }

        if (this.Sparse is null)
        {
            return buffers;
        }
        
        // replace sparse (overwrite)
        var sparseValues = this.Sparse.Values;
        var sparseIndices = this.Sparse.Indices;

        // A sparse count above Count would mean more replacements than elements. Zero is allowed:
        // nothing is read and buffers come back unchanged.
        if (this.Sparse.Count < 0 || this.Sparse.Count > this.Count)
            throw new FileFormatException("Sparse accessor count is out of range");
        
        // Indices are read as Sparse.Count entries of the index component type, and values as
        // Sparse.Count entries of ElementSize bytes, so entry i of each region belongs together.
        Memory<byte>[] indicesRegion = json.ReadFromBuffer(sparseIndices.BufferView, sparseIndices.ByteOffset, this.Sparse.Count, sparseIndices.ComponentType);
        Memory<byte>[] valuesRegion = json.ReadFromBuffer(sparseValues.BufferView, sparseValues.ByteOffset, this.Sparse.Count, this.ElementSize);

        for (int i = 0; i < this.Sparse.Count; i++)
        {
            // Each index slice is decoded by its component type and widened to uint; the uint
            // comparison below rejects anything at or past Count.
            uint index = Convert.ToUInt32(sparseIndices.ComponentType.Convert(indicesRegion[i].Span));
            if (index >= (uint)buffers.Length)
                throw new FileFormatException("Sparse accessor index is out of range");

            // The slot is replaced by the value slice itself rather than copied into, and when an
            // index repeats, the later entry wins.
            buffers[(int)index] = valuesRegion[i];
        }

        return buffers;
    }

    /// <summary>
    /// Matrix types count all their components, e.g. MAT3 is 9. A null or unknown type throws, so
    /// ElementSize throws on it too.
    /// </summary>
    public int ComponentCount => this.Type switch
    {
        ScalarType => 1,
        Vec2Type => 2,
        Vec3Type => 3,
        Vec4Type => 4,
        Mat2Type => 4,
        Mat3Type => 9,
        Mat4Type => 16,
        _ => throw new ArgumentOutOfRangeException(nameof(this.Type))
    };
    
    /// <summary>
    /// Bytes per element, e.g. VEC2 with a 2-byte component gives 2 * 2 = 4.
    /// </summary>
    public int ElementSize => this.ComponentCount * this.ComponentType.Size();

    /// <summary>
    /// Sparse storage of Count entries, each pairing an element index from Indices with a
    /// replacement value from Values.
    /// </summary>
    public class AccesorSparse
    {
        [JsonPropertyName("count")]
        public int Count { get; set; }
        [JsonPropertyName("indices")]
        public SparseIndices Indices { get; set; }
        [JsonPropertyName("values")]
        public SparseValues Values { get; set; }
        [JsonPropertyName("extensions")]
        public GltfExtensions? Extensions { get; set; }
        [JsonPropertyName("extras")]
        public object? Extras { get; set; }
        
        public class SparseIndices
        {
            [JsonPropertyName("bufferView")]
            public int BufferView { get; set; }
            [JsonPropertyName("byteOffset")] 
            public int ByteOffset { get; set; }
            [JsonPropertyName("componentType")]
            public GltfDataType ComponentType { get; set; }
            [JsonPropertyName("extensions")]
            public GltfExtensions? Extensions { get; set; }
            [JsonPropertyName("extras")]
            public object? Extras { get; set; }
        }
        
        public class SparseValues
        {
            [JsonPropertyName("bufferView")]
            public int BufferView { get; set; }
            [JsonPropertyName("byteOffset")] 
            public int ByteOffset { get; set; }
            [JsonPropertyName("extensions")]
            public GltfExtensions? Extensions { get; set; }
            [JsonPropertyName("extras")]
            public object? Extras { get; set; }
        }
    }
}
