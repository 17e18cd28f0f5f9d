/*
 * Pairs a data member with pipeline content. UpdateObject asks the content for a value of the
 * member's data type and assigns it. Subclasses may override GetValue, and Clone shares both
 * parts.
 */
using Lycoris.Backend.Reflections;

namespace Lycoris.Pipeline.Template;

internal class FieldTemplate
{
    public FieldTemplate(DataMemberInfo dataMember, PipelineContent content)
    {
        this.DataMember = dataMember;
        this.Content = content;
    }

    public DataMemberInfo DataMember { get; }
    public PipelineContent Content { get; }

    public virtual void UpdateObject(object instance)
    {
        this.DataMember.SetValue(instance, this.GetValue());
    }

    protected virtual object? GetValue()
    {
        return this.Content.GetValue(this.DataMember.DataType);
    }

    public FieldTemplate Clone()
    {
        return new FieldTemplate(this.DataMember, this.Content);
    }
}
