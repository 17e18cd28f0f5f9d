/*
 * Tests the Attributes store keyed by AttributeKey<T>: typed reads and writes, and read-only keys
 * that refuse overwrites through every write path. It also covers copies independent of their
 * source, content equality, and untyped writes checked against the key's type.
 */
using System.Data;
using Lycoris.Core;
using Lycoris.Core.Object.Attributes;
using Xunit;

namespace Lycoris.Tests;

public class AttributesTests
{
    private static readonly AttributeKey<int> Count = new("Count");
    private static readonly AttributeKey<string> Label = new("Label");
    /// <summary>
    /// A read-only key: once its entry is set, every later write to it throws ReadOnlyException.
    /// </summary>
    private static readonly AttributeKey<string> Fixed = AttributeKey.ReadOnly<string>("Fixed");

    [Fact]
    public void TypedValuesArePutAndRead()
    {
        var attributes = new Attributes();

        // Put returns false when the key was absent and true when it replaced a value, which the
        // out overload hands back.
        Assert.False(attributes.Put(Count, 1));
        Assert.True(attributes.Put(Count, 2, out var original));
        Assert.Equal(1, original);
        Assert.Equal(2, attributes.Get(Count));
        Assert.Equal("none", attributes.GetOrDefault(Label, "none"));
        Assert.False(attributes.TryGet(Label, out _));
        Assert.Equal("made", attributes.GetOrAdd(Label, () => "made"));
        // GetOrAdd keeps the value already stored.
        Assert.Equal("made", attributes.GetOrAdd(Label, () => "again"));
        Assert.Throws<KeyNotFoundException>(() => attributes.Get(Fixed));
    }

    [Fact]
    public void ReadOnlyEntriesRefuseEveryOverwrite()
    {
        var attributes = Attributes.Of((Fixed, "first"), (Count, 1));
        var copy = attributes.Copy();
        var target = Attributes.Of((Label, "kept"));
        target.Merge(attributes);

        Assert.Throws<ReadOnlyException>(() => attributes.Put(Fixed, "second"));
        Assert.Throws<ReadOnlyException>(() => attributes.PutUnsafe(Fixed, "second"));
        Assert.Throws<ReadOnlyException>(() => attributes[Fixed] = "second");
        Assert.Throws<ReadOnlyException>(() => copy.Put(Fixed, "second"));
        // Merge throws at Fixed, yet Count, listed first, has already been written, as the check
        // of Count 2 below shows.
        Assert.Throws<ReadOnlyException>(() => target.Merge(Attributes.Of((Count, 2), (Fixed, "second"))));
        Assert.Equal("first", attributes.Get(Fixed));
        Assert.Equal("first", target.Get(Fixed));
        Assert.Equal("kept", target.Get(Label));
        Assert.Equal(2, target.Get(Count));
    }

    [Fact]
    public void CopiesAreIndependentAndMergeOverwritesWritableEntries()
    {
        var attributes = Attributes.Of((Count, 1));
        var copy = attributes.Copy();
        copy.Put(Count, 5);
        copy.Put(Label, "copy only");
        attributes.Merge(Attributes.Of((Count, 3)));

        Assert.Equal(3, attributes.Get(Count));
        Assert.False(attributes.Contains(Label));
        Assert.Equal(5, copy.Get(Count));
        Assert.Equal(0, new Attributes().Copy().Count);
        Assert.Equal(attributes, attributes.Copy());
        // Equality compares contents both ways: copy also holds Label, so it differs from a store
        // with only Count 5.
        Assert.NotEqual(copy, Attributes.Of((Count, 5)));
        Assert.NotEqual(Attributes.Of((Count, 5)), copy);
    }

    [Theory]
    [InlineData("text")]
    [InlineData(null)]
    public void UntypedWritesOfTheWrongTypeAreRefused(object value)
    {
        var attributes = new Attributes();

        // Null counts as the wrong type for an int key too, and a refused write leaves no entry.
        Assert.Throws<ArgumentException>(() => attributes.PutUnsafe(Count, value));
        Assert.Throws<ArgumentException>(() => Attributes.Of((Count, value)));
        Assert.False(attributes.Contains(Count));
    }
}
