/*
 * Maps a glTF JSON document onto classes through System.Text.Json property names, and turns parts
 * of it into engine objects. GltfJsonFragment is the root, and its lists are indexed by the
 * integer references that other entries hold. Binary data is reached through a buffer view, which
 * names a buffer plus a byte offset, a length and an optional stride. Texture and material
 * conversion goes through a GltfAtlas keyed by index, so a texture or material referenced again
 * comes back from the atlas instead of being rebuilt.
 */
using System.Text.Json.Serialization;
using Lycoris.Core;
using Lycoris.Core.Exception;
using Lycoris.Graphics;
using Lycoris.Graphics.Material;
using Lycoris.Graphics.Shader;
using Lycoris.Logging;
using Lycoris.Physics;
using Lycoris.Util;
using Microsoft.Xna.Framework;

namespace Lycoris.Pipeline.Gltf;

/// <summary>
/// Lists default to empty, so a top-level array absent from the JSON reads as an empty list. Asset,
/// Scene, Extensions and Extras stay null when absent.
/// </summary>
public class GltfJsonFragment : IDisposable
{
  // accesors
  [JsonPropertyName("accessors")]
  public List<GltfAccessor> Accessors { get; set; } = [];

  // animations
  [JsonPropertyName("animations")]
  public List<GltfAnimation> Animations { get; set; } = [];

  [JsonPropertyName("asset")]
  public GltfAsset? Asset { get; set; }

  // buffers
  [JsonPropertyName("buffers")]
  public List<GltfBuffer> Buffers { get; set; } = [];

  [JsonPropertyName("bufferViews")]
  public List<GltfBufferView> BufferViews { get; set; } = [];

  [JsonPropertyName("cameras")]
  public List<GltfCameraSpec> Cameras { get; set; } = [];

  [JsonPropertyName("extensionsUsed")]
  public List<string> ExtensionsUsed { get; set; } = [];

  [JsonPropertyName("extensionsRequired")]
  public List<string> ExtensionsRequired { get; set; } = [];

  // images
  [JsonPropertyName("images")]
  public List<GltfImage> Images { get; set; } = [];

  // materials
  [JsonPropertyName("materials")]
  public List<GltfMaterial> Materials { get; set; } = [];

  // meshes
  [JsonPropertyName("meshes")]
  public List<GltfMesh> Meshes { get; set; } = [];

  // nodes
  [JsonPropertyName("nodes")]
  public List<GltfNode> Nodes { get; set; } = [];

  // samplers
  [JsonPropertyName("samplers")]
  public List<GltfSampler> Samplers { get; set; } = [];
  
  /// <summary>
  /// Index into Scenes of the default scene, or null when the document names none.
  /// </summary>
  [JsonPropertyName("scene")]
  public int? Scene { get; set; }

  // scenes
  [JsonPropertyName("scenes")]
  public List<GltfScene> Scenes { get; set; } = [];

  // skins
  [JsonPropertyName("skins")]
  public List<GltfSkin> Skins { get; set; } = [];
  

  // textures
  [JsonPropertyName("textures")]
  public List<GltfTexture> Textures { get; set; } = [];

  // others
  [JsonPropertyName("extensions")]
  public GltfExtensions? Extensions { get; set; }
  
  [JsonPropertyName("extras")]
  public object? Extras { get; set; }

  /// <summary>
  /// Turns the data type into its byte size and delegates, returning one slice per element.
  /// </summary>
  public Memory<byte>[] ReadFromBuffer(int index, int offset, int number, GltfDataType dataType)
  {
    return ReadFromBuffer(index, offset, number, dataType.Size());
  }
  
  /// <summary>
  /// Allocates number slots and fills them through the overload that takes an output array. A
  /// number of zero gives an empty array.
  /// </summary>
  public Memory<byte>[] ReadFromBuffer(int index, int offset, int number, int elementSize)
  {
    var res = new Memory<byte>[number];
    
    ReadFromBuffer(index, offset, elementSize, res);
    
    return res;
  }
  
  /// <summary>
  /// Resolves the view at index to its buffer and asks that buffer for a stream starting at the
  /// view's ByteOffset plus offset, with the view's ByteLength as the length.
  /// </summary>
  public MemoryStream BufferToStream(int index, int offset = 0)
  {
    var bufferWrapper = BufferViews[index];
    var viewOffset = (int)bufferWrapper.ByteOffset + offset;
    var buffer = Buffers[bufferWrapper.Buffer];
    return buffer.Stream(viewOffset, (int)bufferWrapper.ByteLength);
  }
  
  /// <summary>
  /// Fills every slot of output with elementSize bytes. Element i starts at ByteOffset + offset + i
  /// × stride, where stride is the view's ByteStride, or elementSize for tightly packed data. For
  /// example, ByteOffset 100, offset 8, elementSize 12 and ByteStride 16 read at 108, 124 and 140.
  /// Without a stride the reads are at 108, 120 and 132.
  /// </summary>
  public void ReadFromBuffer(int index, int offset, int elementSize, Memory<byte>[] output)
  {
    var bufferWrapper = BufferViews[index];
    
    
    var viewOffset = (int)bufferWrapper.ByteOffset + offset;
    var buffer = Buffers[bufferWrapper.Buffer];
    
    var stride = bufferWrapper.ByteStride ?? elementSize;

    var length = output.Length;
    for (var i = 0; i < length; i++)
    {
      output[i] = buffer.Read(viewOffset, elementSize);
      viewOffset += stride;
    }
  }

  /// <summary>
  /// Has no body, so disposing leaves the fragment's lists as they are.
  /// </summary>
  public void Dispose()
  {
  }

  /// <summary>
  /// Runs when the garbage collector finalizes the object and only writes a console line.
  /// </summary>
  ~GltfJsonFragment()
  {
    Console.WriteLine("JSON Fragment disposed");
  }
}

/// <summary>
/// Reference from a material to a texture. Index points into the root Textures list, and TexCoord
/// is passed on to that texture's conversion.
/// </summary>
public class GltfTextureInfo
{
  [JsonPropertyName("index")]
  public int Index { get; set; }
  [JsonPropertyName("texCoord")]
  public uint TexCoord { get; set; }
  [JsonPropertyName("extensions")]
  public GltfExtensions? Extensions { get; set; }
  [JsonPropertyName("extras")]
  public object? Extras { get; set; }

  /// <summary>
  /// Returns the atlas entry for Index if there is one. Otherwise it builds the texture from
  /// json.Textures[Index], stores it under Index and returns it. The key is Index alone, so a later
  /// reference with a different TexCoord gets the texture built for the first one.
  /// </summary>
  public DescribedTexture ToTexture(GltfJsonFragment json, GltfAtlas atlas)
  {
    if (atlas.TryGetTexture(Index, out var tex))
    {
      return tex;
    }
    
    var res = json.Textures[Index].ToTexture(json, atlas, TexCoord);
    atlas.Put(Index, res);
    return res;
  }
}

/// <summary>
/// Material entry whose AlphaCutoff of 0.5 and factor, scale and strength defaults of 1.0 apply
/// when the JSON omits them.
/// </summary>
public class GltfMaterial
{
  [JsonPropertyName("name")]
  public string? Name { get; set; }
  [JsonPropertyName("extensions")]
  public GltfExtensions? Extensions { get; set; }
  [JsonPropertyName("extras")]
  public object? Extras { get; set; }
  
  [JsonPropertyName("pbrMetallicRoughness")]
  public Roughness? PbrMetallicRoughness { get; set; } = new();
  
  [JsonPropertyName("normalTexture")]
  public MaterialNormalTexture? NormalTexture { get; set; }
  [JsonPropertyName("occlusionTexture")]
  public MaterialOcclusionTexture? OcclusionTexture { get; set; }
  [JsonPropertyName("emissiveTexture")]
  public GltfTextureInfo? EmissiveTexture { get; set; }
  [JsonPropertyName("emissiveFactor")]
  public List<float>? EmissiveFactor { get; set; }

  [JsonPropertyName("alphaMode")]
  public string? AlphaMode { get; set; }
  [JsonPropertyName("alphaCutoff")]
  public float AlphaCutoff { get; set; } = 0.5f;
  [JsonPropertyName("doubleSided")]
  public bool DoubleSided { get; set; }
  
  /// <summary>
  /// Returns the cached material for materialIndex, or builds one. An unknown alpha mode throws
  /// FileFormatException before anything is cached. Missing base and metallic-roughness textures
  /// fall back to BSDFMaterial defaults, while missing normal, occlusion and emissive textures stay
  /// null. Unlit is true only when the extensions contain the unlit key.
  /// </summary>
  public BSDFMaterial ToLycorisMaterial(GltfJsonFragment json, GltfAtlas atlas, int materialIndex)
  {
    if (atlas.TryGetMaterial(materialIndex, out var shader))
    {
      return shader;
    }
    
    // map alpha modes
    BSDFShader.AlphaModeType alphaMode = AlphaMode switch
    {
      null or "OPAQUE" => BSDFShader.AlphaModeType.Opaque,
      "MASK" => BSDFShader.AlphaModeType.Mask,
      "BLEND" => BSDFShader.AlphaModeType.Blend,
      _ => throw new FileFormatException("Unsupported alpha mode: " + AlphaMode),
    };
    
    
    // A material lacking PbrMetallicRoughness keeps the block's defaults.
    var material = new BSDFMaterial
    {
      Name = Name,
      BaseColor = PbrMetallicRoughness!.BaseColorFactor?.Vector4FromFloats() ?? Vector4.One,
      RoughnessFactor = PbrMetallicRoughness.RoughnessFactor,
      MetallicFactor = PbrMetallicRoughness.MetallicFactor,
      EmissiveFactor = EmissiveFactor?.Vector3FromFloats() ?? Vector3.Zero,
      AlphaMode = alphaMode,
      AlphaCutoff = AlphaCutoff,
      DoubleSided = DoubleSided,
      BaseTexture = PbrMetallicRoughness.BaseColorTexture?.ToTexture(json, atlas) ?? BSDFMaterial.DefaultBaseTexture,
      MetallicRoughnessTexture = PbrMetallicRoughness.MetallicRoughnessTexture?.ToTexture(json, atlas) ??
                                 BSDFMaterial.DefaultMetallicRoughnessTexture,
      NormalTexture = NormalTexture?.ToTexture(json, atlas),
      OcclusionTexture = OcclusionTexture?.ToTexture(json, atlas),
      EmissiveTexture = EmissiveTexture?.ToTexture(json, atlas),
      Unlit = Extensions?.ContainsKey("KHR_materials_unlit") ?? false
    };
    
    // The material enters the atlas before its scale, strength and extensions are set. Any lookup
    // of this index during extension conversion therefore gets this same object, still being
    // filled in.
    atlas.Put(materialIndex, material);

    // Scale and strength are copied only when the texture exists; otherwise the material keeps its
    // own values.
    if (NormalTexture != null)
    {
      material.NormalTextureScale = new(NormalTexture.Scale);
    }

    if (OcclusionTexture != null)
    {
      material.OcclusionStrength = OcclusionTexture.Strength;
    }

    // Each known extension is looked up by key and, if present, converted with access to the
    // material, document and atlas, then appended in the order specular, transmission, clearcoat.
    var specExt = Extensions?.Get<BSDFSpecularExtension.Definition>("KHR_materials_specular");
    if (specExt != null)
    {
      material.Extensions.Add(specExt.ToExtension(material, json, atlas));
    }
    var transExt = Extensions?.Get<BSDFTransmissionExtension.Definition>("KHR_materials_transmission");
    if (transExt != null)
    {
      material.Extensions.Add(transExt.ToExtension(material, json, atlas));
    }
    var clearExt = Extensions?.Get<BSDFClearcoatExtension.Definition>("KHR_materials_clearcoat");
    if (clearExt != null)
    {
      material.Extensions.Add(clearExt.ToExtension(material,json, atlas));
    }
    return material;
  }
  
  /// <summary>
  /// Contents of the pbrMetallicRoughness block; MetallicFactor and RoughnessFactor are 1.0 when
  /// omitted.
  /// </summary>
  public class Roughness
  {
    [JsonPropertyName("baseColorFactor")]
    public List<float>? BaseColorFactor { get; set; }
    [JsonPropertyName("baseColorTexture")]
    public GltfTextureInfo? BaseColorTexture { get; set; }
    [JsonPropertyName("metallicFactor")]
    public float MetallicFactor { get; set; } = 1.0f;
    [JsonPropertyName("roughnessFactor")]
    public float RoughnessFactor { get; set; } = 1.0f;
    [JsonPropertyName("metallicRoughnessTexture")]
    public GltfTextureInfo? MetallicRoughnessTexture { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    [JsonPropertyName("extras")]
    public object? Extras { get; set; }
  }

  public class MaterialNormalTexture : GltfTextureInfo
  {
    [JsonPropertyName("scale")]
    public float Scale { get; set; } = 1.0f;
  }
  
  public class MaterialOcclusionTexture : GltfTextureInfo
  {
    [JsonPropertyName("strength")]
    public float Strength { get; set; } = 1.0f;
  }
}


/// <summary>
/// Scene graph node whose Mesh, Camera and Skin values are indices into the root lists.
/// </summary>
public class GltfNode
{
  public Mesh? parent;

  public Mesh? calculatedMesh;
  
  [JsonPropertyName("camera")]
  public int? Camera { get; set; }
  [JsonPropertyName("skin")]
  public int? Skin { get; set; }
  
  [JsonPropertyName("matrix")]
  public List<float>? Matrix { get; set; }
  /// <summary>
  /// Weights and Children default to empty lists when the JSON omits them.
  /// </summary>
  [JsonPropertyName("weights")]
  public List<float>? Weights { get; set; } = new List<float>();
  
  [JsonPropertyName("mesh")]
  public int? Mesh { get; set; }
  [JsonPropertyName("rotation")]
  public List<float>? Rotation { get; set; }
  [JsonPropertyName("scale")]
  public List<float>? Scale { get; set; }
  [JsonPropertyName("translation")]
  public List<float>? Translation { get; set; }
  [JsonPropertyName("children")]
  public List<int>? Children { get; set; } = new List<int>();
  
  [JsonPropertyName("name")]
  public string? Name { get; set; }
  [JsonPropertyName("extensions")]
  public GltfExtensions? Extensions { get; set; }
  [JsonPropertyName("extras")]
  public object? Extras { get; set; }

  /// <summary>
  /// Returns this node followed by all its descendants, depth first in Children order. For example,
  /// node 0 with children [1, 2] and node 1 with child [3] yields nodes 0, 1, 3, 2.
  /// </summary>
  public List<GltfNode> AllNodes(GltfJsonFragment json)
  {
    var res = new List<GltfNode> { this };
    foreach (var child in Children!)
    {
      res.AddRange(json.Nodes[child].AllNodes(json));
    }

    return res;
  }
}

/// <summary>
/// Sampler settings that fall back to Linear filtering and Repeat wrapping when the JSON omits
/// them.
/// </summary>
public class GltfSampler
{
  [JsonPropertyName("magFilter")]
  public TextureSampler.MagnificationFilter MagFilter { get; set; } = TextureSampler.MagnificationFilter.Linear;
  [JsonPropertyName("minFilter")]
  public TextureSampler.MinificationFilter MinFilter { get; set; } = TextureSampler.MinificationFilter.Linear;
  [JsonPropertyName("wrapS")]
  public TextureSampler.TextureWrap WrapS { get; set; } = TextureSampler.TextureWrap.Repeat;
  [JsonPropertyName("wrapT")]
  public TextureSampler.TextureWrap WrapT { get; set; } = TextureSampler.TextureWrap.Repeat;

  [JsonPropertyName("name")]
  public string? Name { get; set; }
  [JsonPropertyName("extensions")]
  public GltfExtensions? Extensions { get; set; }
  [JsonPropertyName("extras")]
  public object? Extras { get; set; }

  /// <summary>
  /// Builds a new TextureSampler on every read, copying the four settings.
  /// </summary>
  public TextureSampler TextureSampler => new()
  {
    MagFilter = MagFilter,
    MinFilter = MinFilter,
    WrapS = WrapS,
    WrapT = WrapT
  };
}

/// <summary>
/// Nodes holds the scene's root node indices into the fragment's Nodes list.
/// </summary>
public class GltfScene
{
  [JsonPropertyName("name")]
  public string? Name { get; set; }
  [JsonPropertyName("nodes")]
  public List<int> Nodes { get; set; } = [];
  
  [JsonPropertyName("extensions")]
  public GltfExtensions? Extensions { get; set; }
  [JsonPropertyName("extras")]
  public object? Extras { get; set; }
}

/// <summary>
/// InverseBindMatrices is an accessor index, and Skeleton and Joints are node indices.
/// </summary>
public class GltfSkin
{
  [JsonPropertyName("inverseBindMatrices")]
  public int? InverseBindMatrices { get; set; }
  [JsonPropertyName("skeleton")]
  public int? Skeleton { get; set; }
  [JsonPropertyName("joints")]
  public List<int>? Joints { get; set; }
  [JsonPropertyName("name")]
  public string? Name { get; set; }
  [JsonPropertyName("extensions")]
  public GltfExtensions? Extensions { get; set; }
  [JsonPropertyName("extras")]
  public object? Extras { get; set; }
}
