/*
 * A light with position, color and intensity. OnApply receives the view-projection matrix, and
 * PositionDirty is visible only inside the assembly.
 */
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Shader;

public interface IShaderLight
{
    public bool Enabled { get; set; }
    public Vector3 Position { get; set; }
    public Vector3 Color { get; set; }
    public float Intensity { get; set; }

    internal bool PositionDirty { get; }

    public void OnApply(Matrix viewProjectionMatrix);
}
