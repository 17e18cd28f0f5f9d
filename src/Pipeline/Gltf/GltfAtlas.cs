/*
 * Caches materials, textures and images by their glTF index, each kind in its own concurrent map,
 * so work on several threads can share results already built.
 */
using System.Collections.Concurrent;
using Lycoris.Core.Async;
using Lycoris.Graphics;
using Lycoris.Graphics.Material;
using Lycoris.Graphics.Rendering;

namespace Lycoris.Pipeline.Gltf;

public class GltfAtlas
{
    private readonly ConcurrentDictionary<int, BSDFMaterial> materialAtlas = new ConcurrentDictionary<int, BSDFMaterial>();
    private readonly ConcurrentDictionary<int, DescribedTexture> textureAtlas = new ConcurrentDictionary<int, DescribedTexture>();
    private readonly ConcurrentDictionary<int, Once<TextureS>> imageAtlas = new ConcurrentDictionary<int, Once<TextureS>>();

    /// <summary>
    /// Each Put overwrites any entry at that index, so the last call wins.
    /// </summary>
    public void Put(int index, BSDFMaterial material)
    {
        this.materialAtlas[index] = material;
    }
    
    public void Put(int index, DescribedTexture texture)
    {
        this.textureAtlas[index] = texture;
    }
    
    public void Put(int index, Once<TextureS> texture)
    {
        this.imageAtlas[index] = texture;
    }

    /// <summary>
    /// On a miss these return false and leave the out value as default.
    /// </summary>
    public bool TryGetMaterial(int index, out BSDFMaterial material) => this.materialAtlas.TryGetValue(index, out material!);
    public bool TryGetTexture(int index, out DescribedTexture texture) => this.textureAtlas.TryGetValue(index, out texture!);
    public bool TryGetImage(int index, out Once<TextureS> texture) => this.imageAtlas.TryGetValue(index, out texture!);

}
