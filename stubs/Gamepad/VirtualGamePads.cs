// Stand-in for gamepads, which these machines lack: two virtual SDL game controllers (SDL's own virtual
// joysticks, no kernel device needed) whose buttons and left stick follow the keyboard.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace NinjaCrash.Stubs
{
    public sealed class VirtualGamePads : GameComponent
    {
        private const string Sdl = "libSDL2-2.0.so.0";

        [DllImport(Sdl)] private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        // SDL game controller button numbers, in the order of the Keys below: A, B, X, Y, Back, Start.
        private static readonly int[] ButtonNumbers = { 0, 1, 2, 3, 4, 6 };

        private static readonly Pad[] Pads =
        {
            new Pad(Keys.Up, Keys.Down, Keys.Left, Keys.Right,
                new[] { Keys.Space, Keys.Z }, new[] { Keys.X }, new[] { Keys.C }, new[] { Keys.V },
                new[] { Keys.Escape, Keys.Back }, new[] { Keys.Enter }),
            new Pad(Keys.W, Keys.S, Keys.A, Keys.D,
                new[] { Keys.G }, new[] { Keys.H }, new[] { Keys.J }, new[] { Keys.K },
                new[] { Keys.Y }, new[] { Keys.T })
        };

        private readonly IntPtr[] _joysticks = new IntPtr[Pads.Length];

        public VirtualGamePads(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            // Attached one after another, the first becomes PlayerIndex.One and the second PlayerIndex.Two.
            for (int i = 0; i < Pads.Length; i++)
            {
                int deviceIndex = SDL_JoystickAttachVirtual(1, 6, 15, 0);
                _joysticks[i] = SDL_JoystickOpen(deviceIndex);
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();
            for (int i = 0; i < Pads.Length; i++)
            {
                Pad pad = Pads[i];
                for (int b = 0; b < ButtonNumbers.Length; b++)
                {
                    bool down = Array.Exists(pad.Buttons[b], keyboard.IsKeyDown);
                    SDL_JoystickSetVirtualButton(_joysticks[i], ButtonNumbers[b], (byte)(down ? 1 : 0));
                }
                SDL_JoystickSetVirtualAxis(_joysticks[i], 0, Axis(keyboard, pad.Left, pad.Right));
                SDL_JoystickSetVirtualAxis(_joysticks[i], 1, Axis(keyboard, pad.Up, pad.Down));
            }
            base.Update(gameTime);
        }

        // SDL's axes grow right and down.
        private static short Axis(KeyboardState keyboard, Keys negative, Keys positive)
        {
            int value = (keyboard.IsKeyDown(positive) ? short.MaxValue : 0) - (keyboard.IsKeyDown(negative) ? short.MaxValue : 0);
            return (short)value;
        }

        private sealed class Pad
        {
            public readonly Keys Up, Down, Left, Right;
            public readonly Keys[][] Buttons;

            public Pad(Keys up, Keys down, Keys left, Keys right, Keys[] a, Keys[] b, Keys[] x, Keys[] y, Keys[] back, Keys[] start)
            {
                Up = up;
                Down = down;
                Left = left;
                Right = right;
                Buttons = new[] { a, b, x, y, back, start };
            }
        }
    }
}
