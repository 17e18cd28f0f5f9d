/*
 * Sets up the graphics device and draws a frame through one camera. Initialize sets the HiDef
 * profile and multisampling, and creates the shaders and a blank texture; it must run before
 * Shaders or BlankTexture are used. Draw(GameTime) starts a new frame, clearing the screen and
 * running pre- and post-process hooks. The other Draw overload renders an extra camera with
 * neither.
 */
using System.Runtime.CompilerServices;
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Core;
using Lycoris.Core.Hooks;
using Lycoris.Core.Object;
using Lycoris.Graphics.Shader;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IDrawable = Lycoris.Core.Object.IDrawable;

namespace Lycoris.Graphics;

internal class Graphics : GraphicsApi
{
	public static TextureS BlankTexture { get; private set; }
    
	public override GraphicsDevice Device => Manager.GraphicsDevice;

	public override LycorisShaderCollection Shaders => shaders;

	private Engine engine;
	private LycorisShaderCollection? shaders;
	private readonly EngineHooks hooks;
	private const float NearPlane = 0f;
	private const float FarPlane = 1f;

	internal Graphics(Engine engine, GraphicsDeviceManager manager, EngineHooks hooks) : base(manager)
	{
		this.engine = engine;
		this.hooks = hooks;
	}

	public void Initialize()
	{
		Manager.GraphicsProfile = GraphicsProfile.HiDef;
		Manager.PreferMultiSampling = true;
		Manager.ApplyChanges();

		shaders = new();

		// A 2x2 black and magenta checker; nearest sampling keeps its cells sharp when stretched.
		BlankTexture = CreateTextureS(2, 2);
		BlankTexture.SetData([
			Color.Black, Color.Magenta,
			Color.Magenta, Color.Black
		]);
		BlankTexture.Sampler = TextureSampler.Nearest;
	}

	internal override void Draw(DeltaTime deltaTime, Camera camera) => Draw(deltaTime, camera, false);

	internal void Draw(GameTime gameTime)
	{
		var deltaTime = new DeltaTime(gameTime);
		engine.CamerasInternal.DrawCamera = engine.CamerasInternal.Current;
		Draw(deltaTime, engine.CamerasInternal.Current, true);
	}

	protected override void Draw(DeltaTime deltaTime, Camera camera, bool isNewDraw)
	{
		// Set again here so the extra-camera overload also records which camera is drawing.
		engine.CamerasInternal.DrawCamera = camera;
		// Both projections follow the viewport, so they keep up with a resize. The UI's has its
		// origin at the bottom left with Y up.
		camera.AspectRatio = Device.Viewport.AspectRatio;
		OrthographicProjection = Matrix.CreateOrthographicOffCenter(0f, Width, 0f, Height, NearPlane, -FarPlane);
		// Only a new frame clears, so extra cameras draw on top of what is already there.
		if (isNewDraw)
		{
			LyGLApi.Clear(Background);
			Device.Clear(Background);
		}

		var renderSpan = camera.View.CreateSpan(deltaTime);
		if (isNewDraw)
		{
			hooks.InvokeDrawHooks(HookStep.PreProcess, renderSpan);
		}

		// Skips hidden objects and layers the camera hides, then draws in descending order of
		// IDrawable.Comparer.
		var drawables = engine.ObjectsInternal.FindAll<GameObject>()
			.Where(go => !go.Hidden)
			.SelectMany(go => go.Drawables)
			.Where(d => !camera.HiddenLayers.Contains(d.DrawLayer))
			.OrderDescending(IDrawable.Comparer);

		foreach (var d in drawables)
		{
			d.Draw(renderSpan);
		}

		// Runs after all drawables on every draw, new frame or not.
		Engine.Physics.Draw();
		camera.PostDraw();

		if (isNewDraw)
		{
			hooks.InvokeDrawHooks(HookStep.PostProcess, renderSpan);
		}

		// Checks the GL error once per draw, so the exception can't tell which step failed.
		var glError = LyGLApi.Error();
		if (glError != 0)
		{
			throw new($"Encountered GL Error {glError}");
		}
	}
}
