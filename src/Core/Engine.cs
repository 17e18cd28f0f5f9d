using Lycoris.Core.Async;
using Lycoris.Core.Hooks;
using Lycoris.Core.Object;
using Lycoris.Graphics;
using Microsoft.Xna.Framework;

namespace Lycoris.Core;

/// <summary>
/// The MonoGame game that runs the engine. A game creates it with the action that puts its objects
/// in the scene, which runs once the device exists, and then calls Run(). Each frame runs the update
/// hooks, the async tasks, the objects, the fixed updates with physics, and draws through Graphics.
/// </summary>
public class Engine : Game
{
    private static Engine? instance;
    private static readonly Dictionary<Type, ulong> EntityIds = new();

    public static GraphicsApi Graphics { get; private set; }
    public static DeltaTime Time { get; private set; } = new(new GameTime());
    public static Cameras Cameras { get; private set; }
    public static Objects Objects { get; private set; }
    public static IAsyncTaskManager TaskManager => instance!.taskManager;
    public static Lycoris.Physics.PhysicsEngine Physics { get; private set; }

    /// <summary>
    /// Whether the window of the running engine has the focus; false when none runs.
    /// </summary>
    public static bool IsFocused => instance?.IsActive ?? false;

    internal Cameras CamerasInternal { get; }
    internal Objects ObjectsInternal { get; }

    private readonly Lycoris.Graphics.Graphics graphics;
    private readonly EngineHooks hooks = new();
    private readonly AsyncTaskManager taskManager = new();
    private readonly Action? scene;
    private float fixedUpdateTime;

    public Engine(Action? scene = null)
    {
        instance = this;
        this.scene = scene;
        graphics = new Lycoris.Graphics.Graphics(this, new GraphicsDeviceManager(this), hooks);
        Graphics = graphics;
        Cameras = CamerasInternal = new Cameras();
        Objects = ObjectsInternal = new Objects();
        Physics = new Lycoris.Physics.SimplePhysicsEngine();
        ObjectsInternal.OnObjectEnabled += Physics.OnObjectEnable;
        ObjectsInternal.OnObjectDisabled += Physics.OnObjectDisable;
    }

    /// <summary>
    /// Ids count up from 1 for each runtime type; safe from any thread, with or without an engine.
    /// </summary>
    public static ulong NextEntityID(Type type)
    {
        lock (EntityIds)
        {
            EntityIds.TryGetValue(type, out var id);
            return EntityIds[type] = id + 1;
        }
    }

    protected override void Initialize()
    {
        HookRegistrarAttribute.RegisterHooks(hooks);
        hooks.InvokeInitHooks(HookStep.PreProcess);
        base.Initialize();
        graphics.Initialize();
        Physics.Initialize();
        Physics.Start();
        hooks.InvokeInitHooks(HookStep.PostProcess);
        scene?.Invoke();
    }

    protected override void Update(GameTime gameTime)
    {
        Time = new DeltaTime(gameTime);
        hooks.InvokeUpdateHooks(HookStep.PreProcess, Time);
        taskManager.Update();
        ObjectsInternal.Update();

        // Fixed updates catch up with the frame time in steps of FixedUpdateInterval.
        for (fixedUpdateTime += Time.DeltaSeconds; fixedUpdateTime >= DeltaTime.FixedUpdateInterval; fixedUpdateTime -= DeltaTime.FixedUpdateInterval)
        {
            hooks.InvokeFixedUpdateHooks(HookStep.PreProcess, Time);
            ObjectsInternal.FixedUpdate();
            Physics.FixedUpdate();
            hooks.InvokeFixedUpdateHooks(HookStep.PostProcess, Time);
        }

        Physics.Update();
        hooks.InvokeUpdateHooks(HookStep.PostProcess, Time);
        base.Update(gameTime);
    }

    protected override void Draw(GameTime gameTime)
    {
        taskManager.Draw();
        graphics.Draw(gameTime);
        base.Draw(gameTime);
    }

    protected override void Dispose(bool disposing)
    {
        Physics.Stop();
        base.Dispose(disposing);
    }
}
