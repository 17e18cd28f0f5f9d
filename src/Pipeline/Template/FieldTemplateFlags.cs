using System;

namespace Lycoris.Pipeline.Template;

/// <summary>
/// Additional flags for <see cref="FieldTemplate"/> to control
/// deserialization behavior.
/// </summary>
[Flags]
internal enum FieldTemplateFlags
{
    /// <summary>
    /// None is zero and the only member, so a default-initialised field already holds it.
    /// </summary>
    None = 0b0000_0000,
}
