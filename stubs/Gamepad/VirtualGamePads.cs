// Stand-in for gamepads: two virtual SDL joysticks whose buttons and left stick follow the keyboard.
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

        // Keys of each pad: up, down, left, right, then A, B, X, Y, Back, Guide, Start (SDL buttons 0 to 6).
        private static readonly Keys[][][] Pads =
        {
            new[] { new[] { Keys.Up }, new[] { Keys.Down }, new[] { Keys.Left }, new[] { Keys.Right },
                new[] { Keys.Space, Keys.Z }, new[] { Keys.X }, new[] { Keys.C }, new[] { Keys.V },
                new[] { Keys.Escape, Keys.Back }, new[] { Keys.F1 }, new[] { Keys.Enter } },
            new[] { new[] { Keys.W }, new[] { Keys.S }, new[] { Keys.A }, new[] { Keys.D },
                new[] { Keys.G }, new[] { Keys.H }, new[] { Keys.J }, new[] { Keys.K },
                new[] { Keys.Y }, new[] { Keys.F2 }, new[] { Keys.T } }
        };

        private readonly IntPtr[] _joysticks = new IntPtr[Pads.Length];

        public VirtualGamePads(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            for (int i = 0; i < Pads.Length; i++)
                _joysticks[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();
            for (int i = 0; i < Pads.Length; i++)
            {
                int[] down = Array.ConvertAll(Pads[i], keys => Array.Exists(keys, keyboard.IsKeyDown) ? 1 : 0);
                for (int b = 0; b < 7; b++)
                    SDL_JoystickSetVirtualButton(_joysticks[i], b, (byte)down[b + 4]);
                // Unlike a real analog stick, each axis here takes only -32767, 0 or 32767, and
                // opposite keys held together cancel to 0.
                SDL_JoystickSetVirtualAxis(_joysticks[i], 0, (short)((down[3] - down[2]) * short.MaxValue));
                SDL_JoystickSetVirtualAxis(_joysticks[i], 1, (short)((down[1] - down[0]) * short.MaxValue));
            }
            base.Update(gameTime);
        }
    }
}
