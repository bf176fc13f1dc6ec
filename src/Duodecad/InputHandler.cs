/*
 * Turns the current keyboard or gamepad state into at most one INPUT_ACTIONS value per call, with
 * a key-repeat delay. The constructor fixes the input source. GetInput polls the matching handler,
 * copies its analog values into the public fields for callers to read, and then picks one action
 * by a fixed priority. nLastUpdate keeps, per player index, the tick count of the last action that
 * fired. A further action for that index is given only once nRepeatRate milliseconds have passed,
 * and the slot is set back to zero when nothing is held.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Duodecad
{
    public class InputHandler
    {
        //Input handlers
        private KeyboardControlHandler KeyboardInput;
        private PadControlHandler GamePadInput;


        //Options
        //How long key is held before going into auto fire mode
        public int nRepeatRate = 155;
        /// <summary>
        /// One timestamp per player index, indexed by (int)PlayerIndex, so players One to Four keep
        /// separate repeat timers; keyboard input uses the slot of the index it is called with.
        /// Zero marks a slot whose inputs were all released. nRepeatRate above is the required gap
        /// in milliseconds: with 155, a held direction gives at most one action per 155 ms.
        /// </summary>
        private int[] nLastUpdate = new int[4];

        //Variables
        private INPUT_TYPE InputType;

        //Analog variables
        public float AnalogLeftX, AnalogLeftY, AnalogRightX, AnalogRightY;
        /// <summary>
        /// GetInput refreshes these public analog fields on each call. The keyboard path sets only
        /// the right stick and the two analog buttons, so AnalogLeftX and AnalogLeftY keep whatever
        /// value they last held.
        /// </summary>
        public float AnalogBtnL, AnalogBtnR;

        /// <summary>
        /// Both handlers are created whatever the style, but GetInput polls only the one matching
        /// InputStyle.
        /// </summary>
        public InputHandler(INPUT_TYPE InputStyle)
        {
            InputType = InputStyle;
            KeyboardInput = new KeyboardControlHandler();
            GamePadInput = new PadControlHandler();
        }

        /// <summary>
        /// Returns a single action for the given player index. Earlier checks in each branch take
        /// priority, so when two inputs are held only the first listed one is reported. Any
        /// INPUT_TYPE other than pad or keyboard gives ACTION_NULL.
        /// </summary>
        public INPUT_ACTIONS GetInput(PlayerIndex PadIndex)
        {
            switch (InputType)
            {
                case INPUT_TYPE.INPUT_PAD:
                    {
                        GamePadInput.Update(PadIndex);
                        AnalogLeftX = GamePadInput.AnalogLeftX;
                        AnalogLeftY = GamePadInput.AnalogLeftY;
                        AnalogRightX = GamePadInput.AnalogRightX;
                        AnalogRightY = GamePadInput.AnalogRightY;
                        AnalogBtnL = GamePadInput.AnalogBtnL;
                        AnalogBtnR = GamePadInput.AnalogBtnR;

                        // The stick axes count as idle only when exactly zero, so any non-zero
                        // stick value, even one too small to move, keeps the method out of this
                        // branch. The shoulder button is left out of this list.
                        if (!GamePadInput.BtnLeft && !GamePadInput.BtnRight &&
                            !GamePadInput.BtnUp && !GamePadInput.BtnDown &&
                            AnalogLeftY == 0.0f && AnalogLeftX == 0.0f && 
                            AnalogRightX == 0.0f && AnalogRightY == 0.0f &&
                            !GamePadInput.BtnButtonOne &&
                            !GamePadInput.BtnButtonTwo &&
                            !GamePadInput.BtnButtonThree &&
                            !GamePadInput.BtnButtonFour &&
                            !GamePadInput.BtnButtonStart)
                        {
                            // Clearing the timer lets a fresh press fire at once, because
                            // TickCount - 0 passes the delay check unless the tick count itself is
                            // under nRepeatRate.
                            nLastUpdate[(int)PadIndex] = 0;

                            // The shoulder button is reported without touching the timer. When it
                            // is the only input held, it is returned on every call, unthrottled.
                            if (GamePadInput.BtnButtonShoulder)
                                return INPUT_ACTIONS.ACTION_BUTTON_SHOULDER;
                            else
                                return INPUT_ACTIONS.ACTION_NULL;
                        }

                        // Compared unsigned, so the delay still passes once the tick count has
                        // wrapped negative.
                        if ((uint)(System.Environment.TickCount - nLastUpdate[(int)PadIndex]) >= nRepeatRate)
                        {
                            // Face buttons and Start outrank every direction on the pad, and each
                            // stamps the timer so it repeats only after the delay. Example: a
                            // press stamped at 1000 blocks this player until TickCount reaches
                            // 1155. After a wrap, a stamp of 2147483000 with the clock at
                            // -2147483000 gives an unsigned gap of 1296, which passes.
                            if (GamePadInput.BtnButtonOne)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_ONE;
                            }

                            if (GamePadInput.BtnButtonTwo)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_TWO;
                            }

                            if (GamePadInput.BtnButtonThree)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_THREE;
                            }

                            if (GamePadInput.BtnButtonFour)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_FOUR;
                            }

                            if (GamePadInput.BtnButtonStart)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_START;
                            }

                            // With the face buttons and Start idle, a held shoulder button wins
                            // over any direction and, as above, leaves the timer alone.
                            if (GamePadInput.BtnButtonShoulder)
                                return INPUT_ACTIONS.ACTION_BUTTON_SHOULDER;

                            // Directions accept the d-pad or the left stick past a 0.2 dead zone,
                            // checked left, right, up, down, so a diagonal stick reports its
                            // horizontal part; up is positive Y.
                            if ((uint)(System.Environment.TickCount - nLastUpdate[(int)PadIndex]) >= nRepeatRate)
                            {
                                //Time elapsed, check for input...
                                if (GamePadInput.BtnLeft || AnalogLeftX < -0.2f)
                                {
                                    nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                    return INPUT_ACTIONS.ACTION_LEFT;
                                }

                                if (GamePadInput.BtnRight || AnalogLeftX > 0.2f)
                                {
                                    nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                    return INPUT_ACTIONS.ACTION_RIGHT;
                                }

                                if (GamePadInput.BtnUp || AnalogLeftY > 0.2f)
                                {
                                    nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                    return INPUT_ACTIONS.ACTION_UP;
                                }

                                if (GamePadInput.BtnDown || AnalogLeftY < -0.2f)
                                {
                                    nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                    return INPUT_ACTIONS.ACTION_DOWN;
                                }

                                if (GamePadInput.BtnButtonThree)
                                {
                                    nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                    return INPUT_ACTIONS.ACTION_BUTTON_THREE;
                                }

                                if (GamePadInput.BtnButtonStart)
                                {
                                    nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                    return INPUT_ACTIONS.ACTION_BUTTON_START;
                                }

                                // Reached when only the right stick or sub-threshold left stick
                                // values are non-zero. No action is returned and the timer is
                                // cleared as if everything were released.
                                nLastUpdate[(int)PadIndex] = 0;
                                return INPUT_ACTIONS.ACTION_NULL;
                            }
                            else
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_NULL;
                            }
                        }
                        else
                            return INPUT_ACTIONS.ACTION_NULL;
                    }

                case INPUT_TYPE.INPUT_KEYBOARD:
                    {
                        // The keyboard branch uses the same timer slot and delay, but checks
                        // directions before buttons and throttles the shoulder key like the rest.
                        KeyboardInput.Update();
                        AnalogBtnL = KeyboardInput.AnalogBtnL;
                        AnalogBtnR = KeyboardInput.AnalogBtnR;
                        AnalogRightX = KeyboardInput.AnalogRightX;
                        AnalogRightY = KeyboardInput.AnalogRightY;

                        if (!KeyboardInput.KeyLeft && !KeyboardInput.KeyDown &&
                            !KeyboardInput.KeyRight && !KeyboardInput.KeyUp &&
                            !KeyboardInput.KeyButtonOne &&
                            !KeyboardInput.KeyButtonTwo &&
                            !KeyboardInput.KeyButtonThree &&
                            !KeyboardInput.KeyButtonStart)
                        {
                            // A held shoulder key alone keeps its timer and falls through to the
                            // timed checks below, where it is throttled like the other keys.
                            if (!KeyboardInput.KeyButtonShoulder)
                            {
                                nLastUpdate[(int)PadIndex] = 0;
                                return INPUT_ACTIONS.ACTION_NULL;
                            }
                        }

                        // Example: holding only Left with a stamp 100 ms old returns ACTION_NULL
                        // and keeps the stamp. The first call 155 ms or more after it returns
                        // ACTION_LEFT and re-stamps.
                        if ((uint)(System.Environment.TickCount - nLastUpdate[(int)PadIndex]) >= nRepeatRate)
                        {
                            if (KeyboardInput.KeyLeft)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_LEFT;
                            }

                            if (KeyboardInput.KeyUp)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_UP;
                            }

                            if (KeyboardInput.KeyRight)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_RIGHT;
                            }

                            if (KeyboardInput.KeyDown)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_DOWN;
                            }

                            if (KeyboardInput.KeyButtonOne)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_ONE;
                            }

                            if (KeyboardInput.KeyButtonTwo)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_TWO;
                            }

                            if (KeyboardInput.KeyButtonThree)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_THREE;
                            }

                            if (KeyboardInput.KeyButtonStart)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_START;
                            }

                            if (KeyboardInput.KeyButtonShoulder)
                            {
                                nLastUpdate[(int)PadIndex] = System.Environment.TickCount;
                                return INPUT_ACTIONS.ACTION_BUTTON_SHOULDER;
                            }

                            nLastUpdate[(int)PadIndex] = 0;
                            return INPUT_ACTIONS.ACTION_NULL;

                        }

                        else
                            return INPUT_ACTIONS.ACTION_NULL;
                    }

                default:
                    {
                        return INPUT_ACTIONS.ACTION_NULL;
                    }
            }
        }
    }
}
