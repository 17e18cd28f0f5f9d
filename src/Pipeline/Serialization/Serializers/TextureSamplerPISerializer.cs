using Lycoris.Graphics;
using Lycoris.Pipeline.Template;

namespace Lycoris.Pipeline.Serialization.Serializers;

/// <summary>
/// Writes a TextureSampler's filters and wrap modes, each under its member's name.
/// </summary>
public class TextureSamplerPISerializer : PipelineInitializer.Serializer<TextureSampler>
{
    public override void Serialize(TextureSampler value, PipelineInitializer.Writer writer)
    {
        writer.Write("MinFilter", value.MinFilter);
        writer.Write("MagFilter", value.MagFilter);
        writer.Write("WrapS", value.WrapS);
        writer.Write("WrapT", value.WrapT);
    }
}
