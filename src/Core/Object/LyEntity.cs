/*
 * Base for engine entities: each one gets an id from Engine.NextEntityID keyed by its type, its
 * own logger, and a name defaulting to its runtime type name.
 */
using System;
using Lycoris.Discovery.Annotations;
using Lycoris.Logging;
using Lycoris.Pipeline.Serialization;

namespace Lycoris.Core.Object
{
    public abstract class LyEntity
    {
        [Serialized(
            SerializedFlags.Ignore
        )]
        public string Name { get; set; }

        protected internal Logger Logger { get; } = LoggerFactory.GetLogger();
        public readonly ulong UUID;

        protected LyEntity()
        {
            Name = GetType().Name;
            UUID = Engine.NextEntityID(GetType());
        }

        public abstract bool Enabled { get; set; }
        
        
        
        protected internal virtual void InitializeFromPipeline(Pipeline.PipelineInitializer pipelineInitializer)
        {
            return;
        }
        

        public override string ToString()
        {
            // Shows the type only when the name differs from it; for example, a Player renamed
            // Hero prints "Hero (Player)".
            return Name != GetType().Name ? $"{Name} ({GetType().Name})" : Name;
        }
    }
}
