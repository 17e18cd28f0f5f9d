using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;

/// <summary>
/// How a texture is filtered and wrapped, in GL's terms (the enum values are GL's constants). A
/// new sampler has glTF's defaults: linear filters and repeat wrapping.
/// </summary>
public class TextureSampler
{
    private static readonly Dictionary<(MinificationFilter, MagnificationFilter, TextureWrap, TextureWrap), SamplerState> SamplerStates = new();

    public MinificationFilter MinFilter { get; set; } = MinificationFilter.Linear;
    public MagnificationFilter MagFilter { get; set; } = MagnificationFilter.Linear;
    public TextureWrap WrapS { get; set; } = TextureWrap.Repeat;
    public TextureWrap WrapT { get; set; } = TextureWrap.Repeat;

    /// <summary>
    /// True when the minification filter reads mip levels.
    /// </summary>
    public bool GenerateMipmaps => MinFilter is MinificationFilter.NearestMipmapNearest or MinificationFilter.LinearMipmapNearest
        or MinificationFilter.NearestMipmapLinear or MinificationFilter.LinearMipmapLinear;

    /// <summary>
    /// Nearest filtering both ways; a new instance on every read.
    /// </summary>
    public static TextureSampler Nearest => new()
    {
        MinFilter = MinificationFilter.Nearest,
        MagFilter = MagnificationFilter.Nearest
    };

    /// <summary>
    /// glTF's default sampler; a new instance on every read.
    /// </summary>
    public static TextureSampler Default => new();

    /// <summary>
    /// The matching MonoGame sampler state, made once per combination.
    /// </summary>
    internal SamplerState ToSamplerState()
    {
        var key = (MinFilter, MagFilter, WrapS, WrapT);
        if (SamplerStates.TryGetValue(key, out var state))
            return state;

        var minLinear = MinFilter is MinificationFilter.Linear or MinificationFilter.LinearMipmapNearest
            or MinificationFilter.LinearMipmapLinear;
        // A filter without mip levels takes the matching mip mode; MonoGame ignores it on
        // textures without mip levels.
        var mipLinear = MinFilter is MinificationFilter.Linear or MinificationFilter.NearestMipmapLinear
            or MinificationFilter.LinearMipmapLinear;
        var filter = (minLinear, MagFilter == MagnificationFilter.Linear, mipLinear) switch
        {
            (true, true, true) => TextureFilter.Linear,
            (true, true, false) => TextureFilter.LinearMipPoint,
            (true, false, true) => TextureFilter.MinLinearMagPointMipLinear,
            (true, false, false) => TextureFilter.MinLinearMagPointMipPoint,
            (false, true, true) => TextureFilter.MinPointMagLinearMipLinear,
            (false, true, false) => TextureFilter.MinPointMagLinearMipPoint,
            (false, false, true) => TextureFilter.PointMipLinear,
            (false, false, false) => TextureFilter.Point
        };
        return SamplerStates[key] = new SamplerState
        {
            Filter = filter,
            AddressU = ToAddressMode(WrapS),
            AddressV = ToAddressMode(WrapT)
        };
    }

    private static TextureAddressMode ToAddressMode(TextureWrap wrap) => wrap switch
    {
        TextureWrap.ClampToEdge => TextureAddressMode.Clamp,
        TextureWrap.MirroredRepeat => TextureAddressMode.Mirror,
        _ => TextureAddressMode.Wrap
    };

    public enum MinificationFilter
    {
        Nearest = 9728,
        Linear = 9729,
        NearestMipmapNearest = 9984,
        LinearMipmapNearest = 9985,
        NearestMipmapLinear = 9986,
        LinearMipmapLinear = 9987
    }

    public enum MagnificationFilter
    {
        Nearest = 9728,
        Linear = 9729
    }

    public enum TextureWrap
    {
        Repeat = 10497,
        ClampToEdge = 33071,
        MirroredRepeat = 33648
    }
}
