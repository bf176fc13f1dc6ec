// A plain stand-in for the pad, which these machines lack: it takes the place of MonoGame's
// GamePad inside the game's assembly. A pad that is really connected is passed through unchanged;
// otherwise pad One follows the keyboard with the game's own key map (ControlHandler.cs) plus
// Backspace for Back, and pad Two a second block of keys on the number pad. Like the Xbox Guide,
// an open keyboard input or message box takes the keys, so the pads then press nothing.
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        static readonly Func<PlayerIndex, GamePadState> realGetState =
            (Func<PlayerIndex, GamePadState>)Delegate.CreateDelegate(typeof(Func<PlayerIndex, GamePadState>),
                typeof(GamePadState).Assembly.GetType("Microsoft.Xna.Framework.Input.GamePad")
                    .GetMethod("GetState", new[] { typeof(PlayerIndex) }));

        // Per pad: D-pad up, down, left, right; A, B, X, Y, Start, Back, right shoulder;
        // left and right trigger; right stick up, down, left, right.
        static readonly Keys[][] keyMaps =
        {
            new[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Enter, Keys.RightShift, Keys.RightControl,
                    Keys.Space, Keys.Q, Keys.Back, Keys.W, Keys.A, Keys.S, Keys.Y, Keys.H, Keys.J, Keys.G },
            new[] { Keys.NumPad8, Keys.NumPad2, Keys.NumPad4, Keys.NumPad6, Keys.NumPad0, Keys.Decimal, Keys.NumPad5,
                    Keys.NumPad7, Keys.NumPad9, Keys.NumPad1, Keys.Add, Keys.Divide, Keys.Multiply, Keys.F5, Keys.F6,
                    Keys.F7, Keys.F8 },
        };

        static readonly Buttons[] mappedButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back, Buttons.RightShoulder
        };

        public static GamePadState GetState(PlayerIndex index)
        {
            GamePadState real = realGetState(index);
            if (real.IsConnected || (int)index >= keyMaps.Length)
                return real;

            Keys[] map = keyMaps[(int)index];
            KeyboardState keys = Guide.IsVisible ? new KeyboardState() : Keyboard.GetState();
            Func<int, ButtonState> state = i => keys.IsKeyDown(map[i]) ? ButtonState.Pressed : ButtonState.Released;
            Func<int, float> axis = i => keys.IsKeyDown(map[i]) ? 1 : 0;

            Buttons buttons = 0;
            for (int i = 0; i < mappedButtons.Length; i++)
            {
                if (keys.IsKeyDown(map[4 + i])) buttons |= mappedButtons[i];
            }
            Vector2 rightStick = new Vector2(axis(16) - axis(15), axis(13) - axis(14));
            return new GamePadState(new GamePadThumbSticks(Vector2.Zero, rightStick),
                new GamePadTriggers(axis(11), axis(12)), new GamePadButtons(buttons),
                new GamePadDPad(state(0), state(1), state(2), state(3)));
        }
    }
}
