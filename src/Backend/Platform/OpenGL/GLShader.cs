using System.Reflection;
using Lycoris.Backend.Reflections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend.Platform.OpenGL;

/// <summary>
/// An effect whose parameters are looked up by name as <see cref="Parameter"/>s. A shader made
/// from another effect (e.g. a BasicEffect) works through that effect: lookups return its
/// parameters and drawing applies it, so settings made on the source take effect.
/// </summary>
public abstract class GLShader : Effect
{
    /// <summary>
    /// Holds the parameters and is applied for drawing: this shader, or the effect it was made
    /// from.
    /// </summary>
    private readonly Effect effect;

    protected readonly Dictionary<string, int> ShaderIndexMap = new();
    protected readonly Parameter[] ShaderParameters;

    protected GLShader(GraphicsDevice device, byte[] bytecode, int technique) : base(device, bytecode)
    {
        effect = this;
        CurrentTechnique = Techniques[technique];
        ShaderParameters = IndexParameters();
    }

    protected GLShader(Effect cloneSource, int technique) : base(cloneSource)
    {
        effect = cloneSource;
        CurrentTechnique = Techniques[technique];
        ShaderParameters = IndexParameters();
    }

    /// <summary>
    /// Runs before each draw, ahead of the effect's own apply.
    /// </summary>
    protected internal virtual void OnLycorisApply()
    {
    }

    /// <summary>
    /// Null when the effect has no parameter of that name.
    /// </summary>
    protected Parameter? ParameterOf(string name) =>
        ShaderIndexMap.TryGetValue(name, out var index) ? ShaderParameters[index] : null;

    /// <summary>
    /// Readies the device to draw with this shader.
    /// </summary>
    internal void ApplyForDraw()
    {
        OnLycorisApply();
        effect.CurrentTechnique.Passes[0].Apply();
    }

    private Parameter[] IndexParameters()
    {
        var parameters = effect.Parameters.Select(p => new Parameter(p)).ToArray();
        for (var i = 0; i < parameters.Length; i++)
            ShaderIndexMap[parameters[i].Target!.Name] = i;
        return parameters;
    }

    /// <summary>
    /// A shader parameter. One made with the parameterless constructor wraps nothing unless a
    /// subclass overrides <see cref="Target"/>; without a target, setters do nothing and getters
    /// return default values.
    /// </summary>
    public class Parameter
    {
        private static readonly PropertyInfo DataProperty = Properties.Find(typeof(EffectParameter), "Data");

        private readonly EffectParameter? parameter;

        public Parameter()
        {
        }

        internal Parameter(EffectParameter parameter) => this.parameter = parameter;

        protected internal virtual EffectParameter? Target => parameter;

        /// <summary>
        /// True for a missing parameter: null, or one without a target.
        /// </summary>
        public static bool operator !(Parameter? parameter) => parameter?.Target == null;

        /// <summary>
        /// The value as stored, e.g. the texture set on a texture parameter.
        /// </summary>
        public T GetDynamic<T>() => Target == null ? default! : Properties.Read<T>(Target, DataProperty);

        public bool GetValueBoolean() => Target?.GetValueBoolean() ?? default;
        public int GetValueInt32() => Target?.GetValueInt32() ?? default;
        public float GetValueSingle() => Target?.GetValueSingle() ?? default;
        public Vector3 GetValueVector3() => Target?.GetValueVector3() ?? default;
        public Texture GetValueTexture() => GetDynamic<Texture>();

        public virtual void SetValue(int value) => Target?.SetValue(value);
        public virtual void SetValue(int[] value) => Target?.SetValue(value);
        public virtual void SetValue(bool value) => Target?.SetValue(value);
        public virtual void SetValue(float value) => Target?.SetValue(value);
        public virtual void SetValue(Texture? value) => Target?.SetValue(value);
        public virtual void SetValue(Vector2 value) => Target?.SetValue(value);
        public virtual void SetValue(Vector3 value) => Target?.SetValue(value);
        public virtual void SetValue(Vector4 value) => Target?.SetValue(value);
        public virtual void SetValue(Vector2[] value) => Target?.SetValue(value);
        public virtual void SetValue(Vector3[] value) => Target?.SetValue(value);
        public virtual void SetValue(Vector4[] value) => Target?.SetValue(value);
        public virtual void SetValue(Matrix value) => Target?.SetValue(value);
    }
}
