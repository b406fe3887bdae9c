// Stand-in for the Quasar engine: only the members Zombie Football calls (the host window, its loop and the engine statics).
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Quasar.ContentPipeline;
using Quasar.GameUtils.Game;
using Quasar.Input;

namespace Quasar.Global
{
    /// <summary>
    /// The MonoGame window that runs a BaseGame: start order in Initialize, MainLoop in Update,
    /// Render in Draw, Dispose once at exit.
    /// </summary>
    public class XNAGame : Microsoft.Xna.Framework.Game
    {
        private readonly GraphicsDeviceManager graphics;
        private BaseGame game;
        private bool disposed;
        private bool drawn = true;

        public XNAGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.HardwareModeSwitch = false;
            Engine.Graphics = graphics;
        }

        public GraphicsDeviceManager Graphics
        {
            get { return graphics; }
        }

        public void Run(BaseGame game)
        {
            this.game = game;
            Engine.Game = game;
            Run();
            DisposeGame();
        }

        protected override void Initialize()
        {
            base.Initialize();
            Engine.GraphicsDevice = GraphicsDevice;
            Engine.ContentManager = new QuasarContentManager(Services);
            Window.TextInput += OnTextInput;
            game.Start();
        }

        private void OnTextInput(object sender, TextInputEventArgs e)
        {
            InputManager.TextInput(e.Character);
        }

        protected override void Update(GameTime gameTime)
        {
            // One MainLoop for each Draw: the catch-up updates of the fixed time step after a slow
            // frame would run frames that are never rendered (their text never reaches the console).
            if (!drawn)
                return;
            drawn = false;
            Timer.DefaultTimer.Clock();
            GamePadState[] pads = new GamePadState[]
            {
                GamePad.GetState(PlayerIndex.One),
                GamePad.GetState(PlayerIndex.Two),
                GamePad.GetState(PlayerIndex.Three),
                GamePad.GetState(PlayerIndex.Four),
            };
            InputManager.Update(Keyboard.GetState(), pads);
            game.MainLoop();

            if (game.IsFinished)
                Exit();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            drawn = true;
            GraphicsDevice.Clear(Color.Black);
            game.Render();
            base.Draw(gameTime);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            DisposeGame();
            base.OnExiting(sender, args);
        }

        private void DisposeGame()
        {
            if (disposed || game == null)
                return;
            disposed = true;
            game.Dispose();
        }
    }

    public class SimpleXNAGame : XNAGame
    {
    }

    /// <summary>
    /// The engine statics: the running game, the content manager and the graphics device (null
    /// when there is no window, as in the tests).
    /// </summary>
    public static class Engine
    {
        private static ContentManager contentManager;

        public static BaseGame Game { get; set; }

        public static GraphicsDevice GraphicsDevice { get; set; }

        public static GraphicsDeviceManager Graphics { get; set; }

        /// <summary>
        /// Created on first use when the host has not set one.
        /// </summary>
        public static ContentManager ContentManager
        {
            get
            {
                if (contentManager == null)
                    contentManager = new QuasarContentManager(new GameServiceContainer());
                return contentManager;
            }
            set { contentManager = value; }
        }

        public static Vector2 BackBufferSize
        {
            get
            {
                if (Graphics == null)
                    return new Vector2(1280, 720);
                return new Vector2(Graphics.PreferredBackBufferWidth, Graphics.PreferredBackBufferHeight);
            }
        }

        public static float AspectRatio
        {
            get { return BackBufferSize.X / BackBufferSize.Y; }
        }
    }

    /// <summary>
    /// Content from the output's Content folder; an XmlSource is the text of "name.xml".
    /// </summary>
    internal class QuasarContentManager : ContentManager
    {
        public QuasarContentManager(IServiceProvider services)
            : base(services, Path.Combine(AppContext.BaseDirectory, "Content"))
        {
        }

        public override T Load<T>(string assetName)
        {
            if (typeof(T) == typeof(XmlSource))
                return (T)(object)new XmlSource(File.ReadAllText(Path.Combine(RootDirectory, assetName + ".xml")));
            return base.Load<T>(assetName);
        }
    }
}
