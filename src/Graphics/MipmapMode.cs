/*
 * Mipmap handling options; Present is an alias that shares the value of GenerateMipmaps.
 */
namespace Lycoris.Graphics;

public enum MipmapMode
{
    None,
    GenerateLevels,
    GenerateMipmaps,
    GenerateMipmapsIgnoreExisting,
    Present = GenerateMipmaps
}
