using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Neutral.Game;
using Quasar.Global;
using Quasar.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZombieFootball.Tests
{
    /// <summary>
    /// Runs the game without a window the way the host does: Program's platform start, the game's start,
    /// then one MainLoop and Render per frame, with time and keys given by the test.
    /// </summary>
    static class GameRunner
    {
        public const int FrameMs = 16;

        static long now = 1000000000;

        public static ZombieFootballGame Game { get; private set; }

        /// <summary>Deletes the saved files, so each start is a first start unless a test writes them.</summary>
        public static void ClearStorage()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForDomain())
            {
                foreach (var name in store.GetFileNames("*"))
                    store.DeleteFile(name);
            }
        }

        public static ZombieFootballGame Start(bool clearStorage = true)
        {
            if (clearStorage)
                ClearStorage();
            Timer.Now = () => now;
            Timer.DefaultTimer.Reset();
            NeutralPlatformInterface.Init(null, false, "", true);
            Game = new ZombieFootballGame();
            Game.Start();
            Frame();
            return Game;
        }

        public static void Frame(params Keys[] keys)
        {
            now += FrameMs;
            Timer.DefaultTimer.Clock();
            InputManager.Update(new KeyboardState(keys), new GamePadState[4]);
            Game.MainLoop();
            Game.Render();
        }

        /// <summary>One frame with the key down, then one with it up.</summary>
        public static void Press(Keys key)
        {
            Frame(key);
            Frame();
        }

        public static void Run(int ms, params Keys[] keys)
        {
            for (int t = 0; t < ms; t += FrameMs)
                Frame(keys);
        }

        /// <summary>Drops the singleton's instance, so the next Instance is made as on a new run.</summary>
        public static void DropInstance<T>()
        {
            typeof(T).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Sends the console to the writer returned until it is disposed.</summary>
        public static StringWriter CaptureConsole()
        {
            return new ConsoleCapture();
        }

        class ConsoleCapture : StringWriter
        {
            readonly TextWriter previous = Console.Out;

            public ConsoleCapture()
            {
                Console.SetOut(this);
            }

            protected override void Dispose(bool disposing)
            {
                Console.SetOut(previous);
                base.Dispose(disposing);
            }
        }

        public static T Section<T>() where T : class
        {
            return Game.CurrentSection as T;
        }
    }
}
