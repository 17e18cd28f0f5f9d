using Lycoris.Core;
using Lycoris.Graphics.Shader;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lycoris.Graphics.Rendering;
using Lycoris.Util;

namespace Lycoris.Graphics;

/// <summary>
/// Shared graphics surface: window and device settings, default effects and helpers to build
/// textures and vertices.
/// </summary>
public abstract class GraphicsApi
{
	public Matrix OrthographicProjection { get; protected set; }

	public GraphicsDeviceManager Manager { get; }

	public GraphicsSettings Settings { get; }

	public Color Background { get; set; } = Color.CornflowerBlue;

	/// <summary>
	/// Reads the current viewport, so the values change after a resize or a viewport change.
	/// </summary>
	public int Width => Device.Viewport.Width;
	public int Height => Device.Viewport.Height;

	public float GlobalTextureScaling = 1f;

	public bool IsFullScreen => Manager.IsFullScreen;

	public abstract LycorisShaderCollection Shaders { get; }

	public abstract GraphicsDevice Device { get; }

	protected GraphicsApi(GraphicsDeviceManager graphicsDeviceManager)
	{
		Manager = graphicsDeviceManager;
		Settings = new(this);
	}

	internal abstract void Draw(DeltaTime deltaTime, Camera camera);

	protected abstract void Draw(DeltaTime deltaTime, Camera camera, bool isNewDraw);

	public BasicEffect CreateBasicEffect(GraphicsDevice? device = null)
	{
		return new BasicEffect(device ?? Device);
	}

	public BasicEffect CreateBasicEffect(IRenderSpan renderSpan, GraphicsDevice? device = null)
	{
		return new BasicEffect(device ?? Device)
		{
			Projection = renderSpan.ProjectionMatrix,
			View = renderSpan.ViewMatrix
		};
	}

	/// <summary>
	/// Fills every pixel with one color, white by default; e.g. 4x2 gives an 8-pixel array.
	/// </summary>
	public Texture2D CreateTexture2D(int width, int height, Color? color = null)
	{
		var colorToUse = color ?? Color.White;

		var texture = new Texture2D(Device, width, height);
		var pixels = new Color[width * height];
		for (var i = 0; i < width * height; i++)
		{
			pixels[i] = colorToUse;
		}

		texture.SetData(pixels);

		return texture;
	}

	public TextureS CreateTextureS(int width, int height, Color? color = null, TextureSampler? sampler = null,
		string? name = null)
	{
		var colorToUse = color ?? Color.White;

		var pixels = new Color[width * height];
		for (var i = 0; i < width * height; i++)
		{
			pixels[i] = colorToUse;
		}

		// Uses Engine.Graphics instead of this instance's device.
		return TextureS.Create(Engine.Graphics, new(width, height), pixels, sampler, name: name);
	}

	public VertexPositionColorTexture[] CreateVertices(Vector2[] vertices2D, Texture2D texture, Color color,
		bool updateBuffer = false)
	{
		// UVs divide the vertex position by the texture size, with V counted down from the top row
		// as Y points up, so a vertex at (32, 16) on a 64x64 texture gets UV (0.5, 0.75).
		var vertices = vertices2D
			.Select(vertex =>
				new VertexPositionColorTexture(vertex.ToVector3(), color,
					new Vector2(vertex.X / texture.Width, 1 - vertex.Y / texture.Height)))
			.ToArray();
		// With updateBuffer, a new write-only buffer is made and bound to the device on each call.
		if (!updateBuffer)
			return vertices;
		var buffer = new VertexBuffer(Device, typeof(VertexPositionColorTexture), vertices.Length, BufferUsage.WriteOnly);
		buffer.SetData(vertices);
		Device.SetVertexBuffer(buffer);
		return vertices;
	}

	/// <summary>
	/// Set the Width and Height of the window to the given size.
	/// </summary>
	public void SetWindowSize(Size size) => SetWindowSize(size.Width, size.Height);

	/// <summary>
	/// Set the Width and Height of the window to the given arguments.
	/// </summary>
	public void SetWindowSize(int width, int height)
	{
		// Multisampling is requested again on every resize.
		Manager.PreferMultiSampling = true;
		Manager.PreferredBackBufferWidth = width;
		Manager.PreferredBackBufferHeight = height;
		Manager.ApplyChanges();
	}

	/// <summary>
	/// Whether the game should be in fullscreen mode
	/// </summary>
	public void SetFullScreen(bool fullscreen)
	{
		Manager.IsFullScreen = fullscreen;
		Manager.ApplyChanges();
	}
}
