/*
 * Turns keyboard or gamepad input into a shared set of per-frame flags and analog values, which
 * game code polls after calling Update once per frame. Each Update clears its button flags and
 * rebuilds them from the current state. It also keeps the previous state, so some buttons report
 * only the frame they go down while directions report every frame they are held. The keyboard
 * handler imitates the triggers and right stick with fixed values, while the pad handler copies
 * the real analog readings.
 */
using SyvoNia;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;

namespace Duodecad
{
    public class KeyboardControlHandler
    {
        // Keyboard Key Defination
        public Keys DefUpKey = Keys.Up;
        public Keys DefRightKey = Keys.Right;
        public Keys DefDownKey = Keys.Down;
        public Keys DefLeftKey = Keys.Left;
        public Keys DefButtonOne = Keys.Enter;
        public Keys DefButtonTwo = Keys.RightShift;
        public Keys DefButtonThree = Keys.Space;
        public Keys DefButtonFour = Keys.RightControl;
        public Keys DefButtonLT = Keys.A;
        public Keys DefButtonRT = Keys.S;
        public Keys DefButtonAnalog2RT = Keys.G;
        public Keys DefButtonAnalog2LT = Keys.J;
        public Keys DefButtonAnalog2UP = Keys.Y;
        public Keys DefButtonAnalog2DOWN = Keys.H;
        public Keys DefButtonStart = Keys.Q;
        public Keys DefButtonShoulder = Keys.W;

        /// <summary>
        /// These flags hold the results of the last Update. The bindings above are plain public
        /// fields read on each call, so a rebinding takes effect on the next Update.
        /// </summary>
        public bool KeyUp;
        public bool KeyRight;
        public bool KeyDown;
        public bool KeyLeft;

        public bool KeyButtonOne;
        public bool KeyButtonTwo;
        public bool KeyButtonThree;
        public bool KeyButtonFour;
        public bool KeyButtonStart;
        public bool KeyButtonShoulder;

        public float AnalogBtnL;
        public float AnalogBtnR;

        public float AnalogRightX;
        public float AnalogRightY;

        /// <summary>
        /// Holds the keyboard state from the end of the previous Update. It starts with no keys
        /// down, so a key already held on the first call counts as a fresh press.
        /// </summary>
        private KeyboardState OldState;

        public void Update()
        {
            // Key States
            KeyUp = KeyRight = KeyDown = KeyLeft = KeyButtonOne = KeyButtonTwo = KeyButtonThree = KeyButtonFour = KeyButtonStart = KeyButtonShoulder = false;

            // Get Key Presses
            if (Keyboard.GetState().IsKeyDown(DefButtonStart))
                KeyButtonStart = true;

            // On the keyboard, Start, shoulder and button four are true on every frame they are
            // held. The pad handler, by contrast, reports button four and Start only on the press.
            if (Keyboard.GetState().IsKeyDown(DefButtonShoulder))
                KeyButtonShoulder = true;

            if (Keyboard.GetState().IsKeyDown(DefButtonFour))
                KeyButtonFour = true;

            if (Keyboard.GetState().IsKeyDown(DefButtonLT))
                AnalogBtnL = 1.0f;
            else
                AnalogBtnL = 0.0f;

            if (Keyboard.GetState().IsKeyDown(DefButtonRT))
                AnalogBtnR = 1.0f;
            else
                AnalogBtnR = 0.0f;
            // Analog Right Stick Emulation
            AnalogRightX = AnalogRightY = 0.0f;

            // When both horizontal keys are held, the later check wins, so left plus right gives
            // 1. Likewise, up plus down gives -1.
            if (Keyboard.GetState().IsKeyDown(DefButtonAnalog2LT))
                AnalogRightX = -1.0f;
            if (Keyboard.GetState().IsKeyDown(DefButtonAnalog2RT))
                AnalogRightX = 1.0f;
            if (Keyboard.GetState().IsKeyDown(DefButtonAnalog2UP))
                AnalogRightY = 1.0f;
            if (Keyboard.GetState().IsKeyDown(DefButtonAnalog2DOWN))
                AnalogRightY = -1.0f;

            if (Keyboard.GetState().IsKeyDown(DefUpKey))
                KeyUp = true;
            else
                KeyUp = false;

            if (Keyboard.GetState().IsKeyDown(DefRightKey))
                KeyRight = true;
            else
                KeyRight = false;

            if (Keyboard.GetState().IsKeyDown(DefDownKey))
                KeyDown = true;
            else
                KeyDown = false;

            if (Keyboard.GetState().IsKeyDown(DefLeftKey))
                KeyLeft = true;
            else
                KeyLeft = false;

            // True only on the frame the key goes from up in OldState to down now, so holding
            // Enter confirms once.
            if (Keyboard.GetState().IsKeyDown(DefButtonOne) && OldState.IsKeyUp(DefButtonOne))
                KeyButtonOne = true;
            else
                KeyButtonOne = false;

            if (Keyboard.GetState().IsKeyDown(DefButtonTwo) && OldState.IsKeyUp(DefButtonTwo))
                KeyButtonTwo = true;
            else
                KeyButtonTwo = false;

            if (Keyboard.GetState().IsKeyDown(DefButtonThree) && OldState.IsKeyUp(DefButtonThree))
                KeyButtonThree = true;
            else
                KeyButtonThree = false;

            // This has to stay last so the next call compares against this frame's keys. Without
            // it, OldState would keep showing these keys as up and they would report true on every
            // frame they are held.
            OldState = Keyboard.GetState();
        }
    }

    public class PadControlHandler
    {
        public Buttons DefUpBtn = Buttons.DPadUp;
        public Buttons DefRightBtn = Buttons.DPadRight;
        public Buttons DefDownBtn = Buttons.DPadDown;
        public Buttons DefLeftBtn = Buttons.DPadLeft;
        public Buttons DefButtonOne = Buttons.A;
        public Buttons DefButtonTwo = Buttons.B;
        public Buttons DefButtonThree = Buttons.Y;
        public Buttons DefButtonFour = Buttons.X;
        public Buttons DefButtonStart = Buttons.Start;
        public Buttons DefButtonShoulder = Buttons.RightShoulder;

        public bool BtnUp;
        public bool BtnRight;
        public bool BtnDown;
        public bool BtnLeft;

        public bool BtnButtonOne;
        public bool BtnButtonTwo;
        public bool BtnButtonThree;
        public bool BtnButtonFour;
        public bool BtnButtonStart;
        public bool BtnButtonShoulder;

        public float AnalogLeftX;
        public float AnalogLeftY;
        public float AnalogRightX;
        public float AnalogRightY;

        public float AnalogBtnL;
        public float AnalogBtnR;

        /// <summary>
        /// Keeps one previous state per PlayerIndex, with One to Four stored as 0 to 3, so Update
        /// calls that alternate between pads do not disturb each other's press detection. The
        /// public result fields are shared, though, and hold the values of whichever pad was
        /// updated last.
        /// </summary>
        private GamePadState[] OldState = new GamePadState[4];

        public void Update(PlayerIndex PadIndex)
        {
            GamePadState GPState = GamePad.GetState(PadIndex);

            // The sticks range from -1 to 1 on each axis and the triggers from 0 to 1.
            AnalogLeftX = GPState.ThumbSticks.Left.X;
            AnalogLeftY = GPState.ThumbSticks.Left.Y;
            AnalogRightX = GPState.ThumbSticks.Right.X;
            AnalogRightY = GPState.ThumbSticks.Right.Y;

            AnalogBtnL = GPState.Triggers.Left;
            AnalogBtnR = GPState.Triggers.Right;

            BtnUp = GPState.IsButtonDown(DefUpBtn) ? true : false;
            BtnRight = GPState.IsButtonDown(DefRightBtn) ? true : false;
            BtnDown = GPState.IsButtonDown(DefDownBtn) ? true : false;
            BtnLeft = GPState.IsButtonDown(DefLeftBtn) ? true : false;

            // BtnButtonShoulder is left out of this reset because it is assigned unconditionally
            // below.
            BtnButtonOne = BtnButtonTwo = BtnButtonThree = BtnButtonFour = BtnButtonStart = false;

            // Each of these is true only when this pad had the button up at the last Update and
            // has it down now, so a held A registers once.
            if (OldState[(int)PadIndex].IsButtonUp(DefButtonOne))
                BtnButtonOne = GPState.IsButtonDown(DefButtonOne) ? true : false;
            if (OldState[(int)PadIndex].IsButtonUp(DefButtonTwo))
                BtnButtonTwo = GPState.IsButtonDown(DefButtonTwo) ? true : false;
            if (OldState[(int)PadIndex].IsButtonUp(DefButtonThree))
                BtnButtonThree = GPState.IsButtonDown(DefButtonThree) ? true : false;
            if (OldState[(int)PadIndex].IsButtonUp(DefButtonFour))
                BtnButtonFour = GPState.IsButtonDown(DefButtonFour) ? true : false;

            // Level-triggered: true on every frame the shoulder button is held.
            BtnButtonShoulder = GPState.IsButtonDown(DefButtonShoulder) ? true : false;
            
            if (OldState[(int)PadIndex].IsButtonUp(DefButtonStart))
                BtnButtonStart = GPState.IsButtonDown(DefButtonStart) ? true : false;

            // Stored only after every comparison above, in this pad's own slot.
            OldState[(int)PadIndex] = GPState;
        }
    }

    public class NetworkControlHandler
    {
    }
}
