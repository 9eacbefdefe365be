// Stand-in for XNA Framework 3.1: the game loop (no window), components, services and the graphics device manager.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        private readonly GameComponentCollection components = new GameComponentCollection();
        private readonly GameServiceContainer services = new GameServiceContainer();
        private readonly Stopwatch realClock = new Stopwatch();
        private TimeSpan lastRealTime, totalGameTime;
        private bool started, exitRequested;
        internal GraphicsDeviceManager graphicsDeviceManager;

        public Game()
        {
            Content = new ContentManager(services);
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            IsFixedTimeStep = true;
        }

        public GameComponentCollection Components { get { return components; } }
        public GameServiceContainer Services { get { return services; } }
        public ContentManager Content { get; set; }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }
        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)services.GetService(typeof(IGraphicsDeviceService));
                return service == null ? null : service.GraphicsDevice;
            }
        }

        /// <summary>Initializes the game, then runs frames at 60 a second of wall-clock time until Exit().</summary>
        public void Run()
        {
            if (!started) StartUp();
            Input.ConsoleInput.Start();
            Stopwatch clock = Stopwatch.StartNew();
            long frames = 0;
            while (!exitRequested)
            {
                Frame();
                frames++;
                // IsFixedTimeStep is never read in this stub, so frames are always paced to
                // TargetElapsedTime. When a frame runs late, the clock restarts and the lag is
                // dropped. XNA instead runs extra Updates to catch up, or runs variable-length
                // frames when the flag is false.
                TimeSpan wait = TimeSpan.FromTicks(TargetElapsedTime.Ticks * frames) - clock.Elapsed;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                else { clock.Restart(); frames = 0; }
            }
            OnExiting(this, EventArgs.Empty);
            UnloadContent();
        }

        /// <summary>Stand-in only, for tests: runs one frame (the first call initializes the game first).</summary>
        public void Tick()
        {
            if (!started) StartUp();
            Frame();
        }

        public void Exit() { exitRequested = true; }

        private void StartUp()
        {
            started = true;
            if (graphicsDeviceManager != null) graphicsDeviceManager.CreateDevice();
            Initialize();
            OnActivated(this, EventArgs.Empty);
            realClock.Start();
        }

        private void Frame()
        {
            TimeSpan real = realClock.Elapsed;
            totalGameTime += TargetElapsedTime;
            GameTime time = new GameTime(real, real - lastRealTime, totalGameTime, TargetElapsedTime);
            lastRealTime = real;
            Update(time);
            if (BeginDraw())
            {
                Draw(time);
                EndDraw();
            }
        }

        protected virtual void Initialize()
        {
            // Only components present at startup are initialized. XNA also initializes a component
            // added while the game runs.
            foreach (IGameComponent component in new List<IGameComponent>(components)) component.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            // Components update and draw in insertion order, unlike XNA, which sorts them by
            // UpdateOrder and DrawOrder.
            foreach (IGameComponent component in new List<IGameComponent>(components))
            {
                GameComponent updateable = component as GameComponent;
                if (updateable != null && updateable.Enabled) updateable.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent component in new List<IGameComponent>(components))
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null && drawable.Visible) drawable.Draw(gameTime);
            }
        }

        protected virtual bool BeginDraw() { return true; }

        protected virtual void EndDraw()
        {
            if (GraphicsDevice != null) GraphicsDevice.Present();
        }

        protected virtual void OnActivated(object sender, EventArgs args) { }
        protected virtual void OnExiting(object sender, EventArgs args) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            foreach (IGameComponent component in components)
            {
                IDisposable disposable = component as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            if (Content != null) Content.Dispose();
            if (graphicsDeviceManager != null) graphicsDeviceManager.Dispose();
        }
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game) { Game = game; Enabled = true; }
        public Game Game { get; private set; }
        public bool Enabled { get; set; }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { Dispose(true); }
        /// <summary>
        /// This does nothing. XNA's GameComponent also removes itself from Game.Components and
        /// raises Disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { Visible = true; }
        public bool Visible { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public override void Initialize() { LoadContent(); }
        public virtual void Draw(GameTime gameTime) { }
        protected virtual void LoadContent() { }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent> { }

    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public void AddService(Type type, object provider) { services.Add(type, provider); }
        public object GetService(Type type)
        {
            object provider;
            return services.TryGetValue(type, out provider) ? provider : null;
        }
    }

    /// <summary>Makes the null graphics device when the game starts, before Game.Initialize.</summary>
    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 1280;
            PreferredBackBufferHeight = 720;
            SynchronizeWithVerticalRetrace = true;
            game.graphicsDeviceManager = this;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public DepthFormat PreferredDepthStencilFormat { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }

        internal void CreateDevice()
        {
            PresentationParameters parameters = new PresentationParameters();
            parameters.BackBufferWidth = PreferredBackBufferWidth;
            parameters.BackBufferHeight = PreferredBackBufferHeight;
            GraphicsDevice = new GraphicsDevice(parameters);
        }

        public void ApplyChanges()
        {
            if (GraphicsDevice == null) return;
            GraphicsDevice.PresentationParameters.BackBufferWidth = PreferredBackBufferWidth;
            GraphicsDevice.PresentationParameters.BackBufferHeight = PreferredBackBufferHeight;
        }

        public void Dispose()
        {
            if (GraphicsDevice != null) GraphicsDevice.Dispose();
        }
    }
}
