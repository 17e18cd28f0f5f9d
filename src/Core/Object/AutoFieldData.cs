/*
 * Record struct describing one auto-attached member: its name, declaring type, member kind, and
 * whether it holds a component or a child object.
 */
using System;
using Lycoris.Backend.Reflections;

namespace Lycoris.Core.Object;

internal record struct AutoFieldData(
    string Name, 
    Type DeclaringType, 
    DataMemberType MemberType, 
    AutoFieldType AutoFieldType
) : IEquatable<AutoFieldData>
{
    public string Name { get; set; } = Name;
    public Type DeclaringType { get; set; } = DeclaringType;
    public DataMemberType MemberType { get; set; } = MemberType;
    public AutoFieldType AutoFieldType { get; set; } = AutoFieldType;
}
