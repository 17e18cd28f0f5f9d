/*
 * Marks a field, property or class for serialization and decides which members are skipped. A
 * class-level attribute can pass its flags and visibility to members through CloneForMember. The
 * ShouldSkip overloads test a member's flags, read-only state, visibility and value.
 */
using System;
using Lycoris.Backend.Reflections;
using Lycoris.Discovery.Context;

namespace Lycoris.Pipeline.Serialization;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
public class SerializedAttribute : System.Attribute
{
    public Type? CustomSerializer { get; }

    public SerializedFlags Flags { get; private init; }

    public Visibility Visibility { get; private init; } = Visibility.All & ~Visibility.Private;

    public SerializedAttribute()
    {
    }

    public SerializedAttribute(SerializedFlags flags)
    {
        this.Flags = flags;
    }

    public SerializedAttribute(SerializedFlags flags, Visibility visibility)
    {
        this.Flags = flags;
        this.Visibility = visibility;
    }

    public SerializedAttribute(Visibility visibility)
    {
        this.Visibility = visibility;
    }

    public SerializedAttribute(Type serializerClass)
    {
        this.CustomSerializer = serializerClass;
    }

    public SerializedAttribute(Type serializerClass, Visibility visibility)
    {
        this.CustomSerializer = serializerClass;
        this.Visibility = visibility;
    }

    public SerializedAttribute(Type serializerClass, SerializedFlags flags, Visibility visibility)
    {
        this.CustomSerializer = serializerClass;
        this.Flags = flags;
        this.Visibility = visibility;
    }

    /// <summary>
    /// Returns null under Manual, so no attribute is derived for members; otherwise it copies Flags
    /// and Visibility but not CustomSerializer.
    /// </summary>
    internal SerializedAttribute? CloneForMember()
    {
        if (this.Flags.HasFlag(SerializedFlags.Manual))
            return null;

        return new SerializedAttribute
        {
            Flags = this.Flags,
            Visibility = this.Visibility
        };
    }

    internal bool ShouldSkip(FieldContext fieldContext, bool isField)
    {
        if (this.Flags.HasFlag(SerializedFlags.Ignore))
            return true;

        // Read-only members are skipped unless IncludeReadOnly is set, but fields pass this test
        // regardless.
        if (fieldContext.IsReadOnly && !(this.Flags.HasFlag(SerializedFlags.IncludeReadOnly) | isField))
            return true;

        // Visibility filtering applies only to properties, so a field that got this far is never
        // skipped.
        return !isField && ShouldSkip(fieldContext.Visibility);
    }

    internal bool ShouldSkip(Visibility memberVisibility)
    {
        // Zero means no filter. Otherwise the member is kept when its visibility equals the
        // attribute's or shares at least one of Public, Private, Internal or Protected.
        if (this.Visibility == 0 || this.Visibility == memberVisibility)
            return false;

        if (this.Visibility.HasFlag(Visibility.Public) && memberVisibility.HasFlag(Visibility.Public))
            return false;
        if (this.Visibility.HasFlag(Visibility.Private) && memberVisibility.HasFlag(Visibility.Private))
            return false;
        if (this.Visibility.HasFlag(Visibility.Internal) && memberVisibility.HasFlag(Visibility.Internal))
            return false;
        if (this.Visibility.HasFlag(Visibility.Protected) && memberVisibility.HasFlag(Visibility.Protected))
            return false;

        return true;
    }

    internal bool ShouldSkip(object? value)
    {
        // Only a null value under SkipNulls is skipped; non-null values always pass.
        return value is null && this.Flags.HasFlag(SerializedFlags.SkipNulls);
    }
}
