using System;

namespace Lycoris.Pipeline.Serialization;

/// <summary>
/// Represents flags that can be used to customize the serialization process.
/// </summary>
[Flags]
public enum SerializedFlags
{
    /// <summary>
    /// Every other member is a single distinct bit, so they combine with | and are tested with
    /// &amp;. None is zero, so HasFlag(None) is true for every value and cannot tell whether any
    /// flag is set; compare against None instead. New members need an unused single bit to avoid
    /// overlapping existing flags.
    /// </summary>
    None = 0b0000_0000,

    /// <summary>
    /// Skips serialization of null fields.
    /// </summary>
    SkipNulls = 0b0000_0010,

    /// <summary>
    /// Indicates that the deserialization will be manual.
    /// Additional fields will be passed in and the object will be created manually.
    /// </summary>
    Manual = 0b0001_0000_0000,

    /// <summary>
    /// Indicates that the deserialization should only serialize properties.
    /// 
    /// This flag is ignored if <see cref="FieldsOnly"/> is also set to true.
    /// </summary>
    PropertiesOnly = 0b0010_0000_0000,

    /// <summary>
    /// Indicates that the deserialization should only serialize fields.
    /// 
    /// This flag is ignored if <see cref="PropertiesOnly"/> is also set to true.
    /// </summary>
    FieldsOnly = 0b0100_0000_0000,

    /// <summary>
    /// When true, the serialization process will serialize fields and properties from base classes as well.
    /// </summary>
    IncludeSuper = 0b1000_0000_0000,

    /// <summary>
    /// Whether to include read only fields and properties.
    /// </summary>
    IncludeReadOnly = 0b0001_0000_0000_0000,

    /// <summary>
    /// Indicates that deserialization should skip initialze as null.
    /// </summary>
    NoInitializer = 0b0001_0000_0000_0000_0000,

    /// <summary>
    /// Indicates that the serialization process should ignore private fields and properties
    /// when serializing an object.
    /// </summary>
    Ignore = 0b0100_0000_0000_0000_0000_0000_0000_0000
}
