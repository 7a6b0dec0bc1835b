using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace NinjaCrash.Game.Tests
{
    // One NCGame for all tests (a window under Xvfb), its saves in a fresh folder.
    public sealed class GameFixture : IDisposable
    {
        internal NCGame Game { get; private set; }

        internal VirtualPad Pad;

        public GameFixture()
        {
            // Set before the first game is made, so every game in this run saves to the same
            // unique temp folder.
            Environment.SetEnvironmentVariable("NINJACRASH_SAVE_DIR", Path.Combine(Path.GetTempPath(), "ninjacrash-tests-" + Guid.NewGuid()));
            Restart("-skiplogos");
        }

        public void Dispose() { Game.Dispose(); }

        // The game started anew with these launch parameters (one game at a time: SDL is shared), after its first
        // two frames, the second showing its first screen.
        internal NCGame Restart(params string[] args)
        {
            if (Game != null)
                Game.Dispose();
            // Launch parameters are static and must be set before the new NCGame is built.
            LaunchParameters.Initialize(new CommandLineArguments(args));
            Game = new NCGame();
            Game.RunOneFrame();
            // A new pad for each game, as the pump delegate is bound to that game's platform.
            Pad = new VirtualPad(Game);
            Game.RunOneFrame();
            return Game;
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    // A virtual SDL game controller that a test presses (these machines have no pad).
    internal sealed class VirtualPad
    {
        [DllImport("libSDL2-2.0.so.0")] private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("libSDL2-2.0.so.0")] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        private readonly IntPtr _joystick;
        private readonly Action _pumpEvents;

        // MonoGame learns of pads in its platform's SDL event loop, which a test runs itself.
        internal VirtualPad(Microsoft.Xna.Framework.Game game)
        {
            // 6 axes, 15 buttons, no hats; the 15 buttons match the table in Set.
            _joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            // Reaches MonoGame's private Platform field and SdlRunLoop method by name, so renaming
            // either breaks every test.
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            _pumpEvents = (Action)Delegate.CreateDelegate(typeof(Action), platform, "SdlRunLoop");
            _pumpEvents();
        }

        public void Set(Buttons button, bool down)
        {
            // A button's SDL index is its place in this list; a button not in it gives -1.
            int index = Array.IndexOf(new[] { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
                Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown,
                Buttons.DPadLeft, Buttons.DPadRight }, button);
            SDL_JoystickSetVirtualButton(_joystick, index, (byte)(down ? 1 : 0));
            // Events are pumped so MonoGame sees the change before the next read.
            _pumpEvents();
        }

        // Presses and releases a button; a test that updates the input source itself gives it, so it sees the edge.
        public void Tap(Buttons button, GamePadInputSource input, Action update)
        {
            Set(button, true);
            input?.Update();
            update();
            Set(button, false);
            input?.Update();
            update();
        }
    }
}
