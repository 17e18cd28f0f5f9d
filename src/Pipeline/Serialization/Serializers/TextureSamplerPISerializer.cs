using Lycoris.Graphics;
using Lycoris.Pipeline.Template;

namespace Lycoris.Pipeline.Serialization.Serializers;

/// <summary>
/// All behavior comes from the generic base for TextureSampler.
/// </summary>
public class TextureSamplerPISerializer : PipelineInitializer.Serializer<TextureSampler>
{
}
