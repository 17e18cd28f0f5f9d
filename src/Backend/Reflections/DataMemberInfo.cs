using System.Reflection;

namespace Lycoris.Backend.Reflections;

/// <summary>
/// A field or a property, read through one shape: its data type and a setter.
/// </summary>
public class DataMemberInfo
{
    private readonly FieldInfo? fieldInfo;
    private readonly PropertyInfo? propertyInfo;

    public DataMemberInfo(FieldInfo field) => fieldInfo = field;

    public DataMemberInfo(PropertyInfo property) => propertyInfo = property;

    public Type DataType => fieldInfo?.FieldType ?? propertyInfo!.PropertyType;

    public void SetValue(object instance, object? value)
    {
        if (fieldInfo != null)
            fieldInfo.SetValue(instance, value);
        else
            propertyInfo!.SetValue(instance, value);
    }
}
