using Lycoris.Graphics;
using Lycoris.Pipeline.Template;

namespace Lycoris.Pipeline.Serialization.Serializers;

/// <summary>
/// All behavior comes from the generic base for TextureSampler.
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
