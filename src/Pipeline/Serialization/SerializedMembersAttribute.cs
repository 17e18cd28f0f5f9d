/*
 * Attribute for classes and structs, exposing a read-only Flags value and a parameterless
 * constructor.
 */
using System;

namespace Lycoris.Pipeline.Serialization;

[AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class)]
public class SerializedMembersAttribute : System.Attribute
{
    public SerializedFlags Flags { get; }

    public SerializedMembersAttribute()
    {
    }
}
