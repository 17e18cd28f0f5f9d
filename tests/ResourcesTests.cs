/*
 * Loads engine resources, game assets and textures through the Resources class. Byte loads are
 * checked by their leading text, a missing asset must throw, and textures loaded on the engine
 * thread and on a worker task must read back the same 2 by 2 pixels.
 */
using System.Text;
using Lycoris.Core;
using Lycoris.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Lycoris.Tests;

[Collection("Engine")]
public class ResourcesTests(EngineFixture fixture)
{
    /// <summary>
    /// The expected colours of the 2 by 2 test image, row by row.
    /// </summary>
    private static readonly Color[] Pixels = [Color.Red, Color.Lime, Color.Blue, Color.White];

    [Theory]
    [InlineData("Lycoris.Basic.mgfx", "MGFX")]
    [InlineData("core_asset.txt", "core resource\n")]
    public void EngineResourcesAndGameAssetsLoad(string path, string start)
    {
        // Latin-1 maps each byte to one character, so binary files can be compared by their
        // leading text.
        Assert.StartsWith(start, Encoding.Latin1.GetString(Resources.LoadBytes(path)));
    }

    [Fact]
    public void MissingAssetsFail()
    {
        Assert.Throws<FileNotFoundException>(() => Resources.LoadBytes("core_missing.bin"));
    }

    [Fact]
    public void TexturesLoadOnTheMainThreadAndOnWorkers()
    {
        // Two loads run on the engine thread and one is submitted to a worker task; Get waits for
        // the worker's texture.
        var (texture, textureS, worker) = fixture.Run(() => (Resources.LoadTexture("core_2x2.png"), Resources.LoadTextureS("core_2x2.png"),
            Engine.TaskManager.SubmitSubscribable(() => Resources.LoadTextureS("core_2x2.png"))));
        var loaded = worker.Get();
        fixture.Frames(2);

        foreach (var t in new Texture2D[] { texture, textureS, loaded })
        {
            Assert.Equal((2, 2), (t.Width, t.Height));
            var data = new Color[4];
            // Read back inside Run, like all other device work in these tests.
            fixture.Run(() => t.GetData(data));
            Assert.Equal(Pixels, data);
        }
        // A texture loaded with LoadTextureS keeps the asset path it came from.
        Assert.Equal("core_2x2.png", loaded.Path);
        fixture.Run(() =>
        {
            texture.Dispose();
            textureS.Dispose();
            loaded.Dispose();
        });
    }
}
