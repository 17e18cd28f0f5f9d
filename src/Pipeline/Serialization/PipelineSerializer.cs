/*
 * Forwards Serialize to a single implementation, built by Constructors.ConstructImplementation on
 * the first call and reused afterwards.
 */
using Lycoris.Backend.Reflections;

namespace Lycoris.Pipeline.Serialization;

public abstract class PipelineSerializer
{
    private static PipelineSerializer? Implementation;

    protected abstract void SerializeInternal(object obj);

    public static void Serialize(object obj)
    {
        (Implementation ??= Constructors.ConstructImplementation<PipelineSerializer>()).SerializeInternal(obj);
    }
}
