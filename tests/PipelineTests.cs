/*
 * Checks the content pipeline: templates that construct object trees with configured components,
 * JSON value conversion, keyed initializer streams, the ways content is produced, and serializer
 * selection. Templates are filled with FlexPipelineInitializer streams of keyed PipelineContent
 * and with field templates, then constructed inside fixture.Run. The conversion and stream tests
 * need no frames.
 */
using System.Text.Json.Nodes;
using Lycoris.Backend.Props;
using Lycoris.Backend.Reflections;
using Lycoris.Core.Object;
using Lycoris.Graphics;
using Lycoris.Graphics.Animate;
using Lycoris.Graphics.Rendering;
using Lycoris.Pipeline;
using Lycoris.Pipeline.Serialization;
using Lycoris.Pipeline.Template;
using Microsoft.Xna.Framework;
using Xunit;

namespace Lycoris.Tests;

[Collection("Engine")]
public class PipelineTests(EngineFixture fixture)
{
    /// <summary>
    /// Every object passed to the test serializer ends up here.
    /// </summary>
    private static readonly List<object> Serialized = [];

    /// <summary>
    /// The static PipelineSerializer.Serialize call is expected to reach this subclass.
    /// </summary>
    private class RecordingSerializer : PipelineSerializer
    {
        protected override void SerializeInternal(object obj) => Serialized.Add(obj);
    }

    /// <summary>
    /// Keeps entries in the given order and allows repeated keys.
    /// </summary>
    private static FlexPipelineInitializer Stream(params (string Key, PipelineContent Content)[] entries)
    {
        var initializer = new FlexPipelineInitializer();
        foreach (var (key, content) in entries) initializer.Add(key, content);
        return initializer;
    }

    private static PipelineContent Json(string json) => PipelineContent.Json(JsonNode.Parse(json));

    /// <summary>
    /// Looks up a TextureRenderer field of that name, and a property only if no field matches.
    /// </summary>
    private static FieldTemplate Member(string name, string json) => new(typeof(TextureRenderer).GetField(name) is { } field
        ? new DataMemberInfo(field) : new DataMemberInfo(typeof(TextureRenderer).GetProperty(name)!), Json(json));

    [Fact]
    public void TemplatesBuildObjectTreesWithInitializedComponents()
    {
        var depth = new DepthTestProp(false);
        var template = new GameObjectTemplate(typeof(GameObject))
        {
            Name = "core-root", Position = new Vector3(1, 2, 3), Rotation = new Vector3(0, 90, 0), Scale = new Vector3(2)
        };
        var renderer = new ComponentTemplate(typeof(SpriteRenderer))
        {
            Name = "sprite",
            Initializer = Stream(("DrawOrder", Json("7")), ("Unknown", Json("1")), ("DrawLayer", Json("\"UI\"")),
                ("Props", PipelineContent.Static(depth)), ("DrawType", Json("\"WorldSprite\"")))
        };
        renderer.FieldTemplates.AddRange([Member("TextureScaling", "0.5"), Member("FlipX", "true")]);
        template.AddComponentTemplate(renderer);
        template.AddComponentTemplate(new ComponentTemplate(typeof(SpriteAnimator))
        {
            Initializer = Stream(("BaseAnimation", Json("\"idle\"")), ("Repeat", Json("true")),
                ("Animations", PipelineContent.Lazy(new Lazy<object>(() => Animation2D.Uniform("idle", 0.1f, Sprite.Empty)))))
        });
        template.AddChildTemplate(new GameObjectTemplate(typeof(GameObject)) { Name = "core-child", Position = new Vector3(1, 0, 0) });

        var (root, again) = fixture.Run(() =>
        {
            // The clone is constructed too, and later checked for the same draw order and one
            // child of its own.
            var built = (template.Construct(), template.Clone().Construct());
            built.Item1.Hidden = built.Item2.Hidden = true;
            return built;
        });
        fixture.Frames(2);

        var child = Assert.Single(root.GetChildren());
        var sprite = root.FindComponent<SpriteRenderer>();
        var animator = root.FindComponent<SpriteAnimator>();
        Assert.Equal(("core-root", "core-child", "sprite"), (root.Name, child.Name, sprite.Name));
        Assert.Same(root, child.Parent);
        // Local (1,0,0) scaled by 2 is (2,0,0); turned 90 degrees about Y it becomes (0,0,-2);
        // added to (1,2,3) that gives (1,2,1).
        Assert.True(Vector3.Distance(new Vector3(1, 2, 1), child.Transform.WorldPosition) < 1e-4f);
        Assert.Equal((7, DrawLayer.UI, DrawType.WorldSprite, 0.5f, true), (sprite.DrawOrder, sprite.DrawLayer, sprite.DrawType, sprite.TextureScaling, sprite.FlipX));
        Assert.Contains(depth, sprite.Props);
        Assert.Equal(("idle", true, "idle"), (animator.BaseAnimation, animator.Repeat, animator.CurrentAnimation.Name));
        // Template-built components carry no flags, unlike components added after start, which are
        // marked LateCreated.
        Assert.Equal(ComponentFlags.None, sprite.Flags);
        Assert.Equal(State.Active, fixture.Run(() => child.State));
        Assert.Equal(7, again.FindComponent<SpriteRenderer>().DrawOrder);
        Assert.Single(again.GetChildren());
        fixture.Run(() =>
        {
            GameObject.Destroy(root);
            GameObject.Destroy(again);
        });
    }

    [Theory]
    [InlineData("5", typeof(int), 5)]
    [InlineData("true", typeof(bool), true)]
    [InlineData("\"UI\"", typeof(DrawLayer), DrawLayer.UI)]
    [InlineData("\"x\"", typeof(char), 'x')]
    [InlineData("\"text\"", typeof(string), "text")]
    public void JsonValuesConvertToTheMemberType(string json, Type type, object expected)
    {
        Assert.Equal(expected, JsonNode.Parse(json).Convert(type));
    }

    [Fact]
    public void ValuesBuiltInCodeConvertToo()
    {
        Assert.Equal(5f, JsonValue.Create(5).Convert(typeof(float)));
        Assert.Equal(DrawLayer.UI, JsonValue.Create("UI").Convert<DrawLayer>());
    }

    [Theory]
    [InlineData("300", typeof(byte), typeof(FormatException))]
    [InlineData("\"ab\"", typeof(char), typeof(InvalidOperationException))]
    [InlineData("\"5\"", typeof(int), typeof(InvalidOperationException))]
    [InlineData("\"Nowhere\"", typeof(DrawLayer), typeof(ArgumentException))]
    public void JsonValuesThatDoNotFitAreRefused(string json, Type type, Type error)
    {
        Assert.IsType(error, Record.Exception(() => JsonNode.Parse(json).Convert(type)));
    }

    [Fact]
    public void KeyedStreamsReadAheadAndRewind()
    {
        var stream = Stream(("a", PipelineContent.Static(1)), ("b", PipelineContent.Static(2)), ("a", PipelineContent.Static(3)));

        // With entries a:1, b:2, a:3, asking for "b" reads ahead past the first "a" without using
        // it up.
        Assert.Equal(2, stream.Next<int>("b"));
        // The skipped "a" is still the next key.
        Assert.True(stream.NextKey(out var key) && key == "a");
        // A null key takes the next entry whatever its key.
        Assert.Equal(1, stream.Next<int>(null));
        Assert.True(stream.RequestNext<int>("a", out var third) && third == 3);
        Assert.False(stream.HasMore(null) || stream.RequestNext<int>(out _));
        // Refresh rewinds to the first entry. A missing key throws, and Skip then drops "a" so
        // that "b" comes next.
        stream.Refresh();
        Assert.Throws<ArgumentOutOfRangeException>(() => stream.Next("c"));
        stream.Skip();
        Assert.Equal(2, stream.Next("b"));
    }

    [Fact]
    public void ContentIsProducedOnceEachTimeOrConverted()
    {
        var made = 0;
        var lazy = PipelineContent.Lazy(new Lazy<object>(() => new object[] { ++made }));
        var instance = PipelineContent.Instance(() => new object[] { ++made });
        var json = Json("\"Sprite\"");

        Assert.Same(lazy.GetValue(), lazy.GetValue());
        Assert.NotSame(instance.GetValue(), instance.GetValue());
        // The lazy value is made once and the instance value on each call: 1 + 2 = 3.
        Assert.Equal(3, made);
        Assert.Equal(DrawLayer.Sprite, json.GetValue<DrawLayer>());
        // Untyped, a JSON number comes back as its text.
        Assert.Equal("12", Json("12").GetValue());
        Assert.Equal(4, PipelineContent.Scene(new Core.SceneBound<object>(() => 4)).GetValue<int>());
        // Static content is not converted, so asking for another type fails with a cast error.
        Assert.Throws<InvalidCastException>(() => PipelineContent.Static(1).GetValue<string>());
    }

    [Fact]
    public void SerializerIsTheOneTheGameSupplies()
    {
        var value = new object();
        PipelineSerializer.Serialize(value);

        Assert.Same(value, Assert.Single(Serialized));
    }

    [Fact]
    public void SerializedSkipsOnlyPrivatePropertiesByDefault()
    {
        var serialized = new SerializedAttribute();
        // Only private members are skipped.
        Assert.Equal([false, false, false, true],
            new[] { Visibility.Public, Visibility.Internal, Visibility.Protected, Visibility.Private }.Select(visibility => serialized.ShouldSkip(visibility)));
    }
}
