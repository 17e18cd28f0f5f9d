namespace Lycoris.Graphics.Animate;
