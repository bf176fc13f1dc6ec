/*
 * Runs the game setup menu of ten rows: maximum card level at row 0, trade rule at row 1 and eight
 * on/off rules at rows 2 to 9. InitScreen copies the eight rules from SystemVars.g_GameRules into
 * a local array, and Process moves the highlight and edits values. The trade rule is edited
 * directly in the global rules. The on/off rules stay local until Start, button two or button
 * three, which call SetRules and save the rules to player one's profile. In hot seat mode the
 * trade row is skipped and forced to None.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;



namespace Duodecad
{
    public class NewGameScreen : GameScreenBase
    {
        //Sprites
        private Texture2D ScreenSprite;
        private Texture2D ButtonASprite;
        private Texture2D ButtonBSprite;
        private Texture2D ButtonYSprite;
        private Texture2D ButtonStartSprite;

        private bool InitSuccess = false;

        /// <summary>
        /// Card level limit chosen on row 0, kept between 1 and 12; 12 is shown as No Limit and is
        /// copied to g_MaxCardLevel only on Start.
        /// </summary>
        private int MaxCardLevel = 12;
        /// <summary>
        /// Local copy of the eight on/off rules; entry i is edited by row i + 2 and shown as On or
        /// Off.
        /// </summary>
        private bool[] GameRules = new bool[8];

        /// <summary>
        /// Replaced by a new cue from the menu sound bank on each option change.
        /// </summary>
        private static Cue ChangeOptionSFX;

        /// <summary>
        /// Highlighted row, 0 to 9; in hot seat mode navigation steps over row 1.
        /// </summary>
        private int SelectedIndex = 0;

        /// <summary>
        /// Has to be called before DrawScreen and Process. It also resets the local rules from the
        /// global ones, discarding any local edits not yet written back by SetRules.
        /// </summary>
        public void InitScreen()
        {
            //Initialize graphics ok? Set flag, otherwise load graphics
            if (!Init())
            {
                InitSuccess = false;
                return;
            }

            ScreenSprite = Content.Load<Texture2D>("DATA_2D\\GenericScreen");
            ButtonASprite = Content.Load<Texture2D>("DATA_2D\\ButtonA");
            ButtonBSprite = Content.Load<Texture2D>("DATA_2D\\ButtonB");
            ButtonYSprite = Content.Load<Texture2D>("DATA_2D\\ButtonY");
            ButtonStartSprite = Content.Load<Texture2D>("DATA_2D\\ButtonStart");
            InitSuccess = true;

            //Set up defaults
            GameRules[0] = SystemVars.g_GameRules.GameRule_Elemental;
            // The index order here, 0 Elemental to 7 Open, must match SetRules and the label rows
            // in DrawScreen, because row SelectedIndex edits GameRules[SelectedIndex - 2].
            GameRules[1] = SystemVars.g_GameRules.GameRule_Combo;
            GameRules[2] = SystemVars.g_GameRules.GameRule_Bully;
            GameRules[3] = SystemVars.g_GameRules.GameRule_Lucky12;
            GameRules[4] = SystemVars.g_GameRules.GameRule_Plus;
            GameRules[5] = SystemVars.g_GameRules.GameRule_Brothers;
            GameRules[6] = SystemVars.g_GameRules.GameRule_Same;
            GameRules[7] = SystemVars.g_GameRules.GameRule_Open;
        }

        public void DrawScreen()
        {
            //If init failed abort trying to draw sprite, or else we get fatal error
            if (!InitSuccess)
                return;

            //Draw over background
            SpriteRender.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            // In Immediate sort mode each Draw is sent as it is made, so the brightness pass
            // applied here affects the background drawn next. The buttons then go through a
            // second, default batch without it.
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            SpriteRender.Draw(ScreenSprite, new Rectangle(128, 72, ScreenSprite.Width, ScreenSprite.Height), Color.White);

            SpriteRender.End();

            SpriteRender.Begin();
            SpriteRender.Draw(ButtonStartSprite, new Rectangle(320, 540, ButtonStartSprite.Width, ButtonStartSprite.Height), new Rectangle(0, 0, ButtonStartSprite.Width, ButtonStartSprite.Height), Color.White);
            SpriteRender.Draw(ButtonBSprite, new Rectangle(540, 540, ButtonBSprite.Width, ButtonBSprite.Height), new Rectangle(0, 0, ButtonBSprite.Width, ButtonBSprite.Height), Color.White);
            SpriteRender.Draw(ButtonYSprite, new Rectangle(680, 540, ButtonYSprite.Width, ButtonYSprite.Height), new Rectangle(0, 0, ButtonYSprite.Width, ButtonYSprite.Height), Color.White);
            SpriteRender.End();

            //Draw formatted text
            HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
            HS_Text.AddText("Game Setup", 302, 140, Color.White, true);
            // The four combinations of the big-font and simple-font flags pick the body font used
            // for both labels and values.
            if (!SystemVars.g_UseBigFonts)
            {
                if (SystemVars.g_UseSimpleFonts)
                    HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                else
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            else
            {
                if (SystemVars.g_UseSimpleFonts)
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                else
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
            }
            HS_Text.AddText("Maximum Card Level:", 325, 210, Color.White, true);
            if (SystemVars.g_ActiveGameMode == CardGame.GAME_MODES.HOTSEAT)
                HS_Text.AddText("Trade Rule:", 325, 235, Color.Gray, true);     //Gray out, unable to change, hot seat.
            else
                HS_Text.AddText("Trade Rule:", 325, 235, Color.White, true);

            HS_Text.AddText("Game Rules:", 325, 280, Color.White, true);
            HS_Text.AddText("Elemental", 325, 305, Color.White, false);
            HS_Text.AddText("Combo", 325, 330, Color.White, false);
            HS_Text.AddText("Bully", 325, 355, Color.White, false);
            HS_Text.AddText("Lucky 12", 325, 380, Color.White, false);
            HS_Text.AddText("Plus", 325, 405, Color.White, false);
            HS_Text.AddText("Brothers", 325, 430, Color.White, false);
            HS_Text.AddText("Same", 325, 455, Color.White, false);
            HS_Text.AddText("Open", 325, 480, Color.White, false);

            // Resets the running y position. Each DrawScreenText call places its value 25 pixels
            // below the previous one, so without this reset the values would move further down
            // every frame.
            LastTextYPos = -1;
            if (MaxCardLevel == 12)
                DrawScreenText("No Limit", 0, false);
            else
                DrawScreenText(MaxCardLevel.ToString(), 0, false);
            // In hot seat the trade value is drawn gray, matching its label, since navigation
            // steps over row 1 there.
            if (SystemVars.g_ActiveGameMode == CardGame.GAME_MODES.HOTSEAT)
                DrawScreenText(GetTradeRule(), 1, false, true);
            else
                DrawScreenText(GetTradeRule(), 1, false);

            // The extra 45 pixels clear the Game Rules heading. Trace: level at 210, trade at 235,
            // Elemental at 235 + 25 + 45 = 305, then 330 and so on up to Open at 480, each
            // matching its label row.
            DrawScreenText(GetRuleSetting(0), 2, false, 45, false);
            DrawScreenText(GetRuleSetting(1), 3, false);
            DrawScreenText(GetRuleSetting(2), 4, false);
            DrawScreenText(GetRuleSetting(3), 5, false);
            DrawScreenText(GetRuleSetting(4), 6, false);
            DrawScreenText(GetRuleSetting(5), 7, false);
            DrawScreenText(GetRuleSetting(6), 8, false);
            DrawScreenText(GetRuleSetting(7), 9, false);

            HS_Text.AddText("Start New Game", 350, 540, Color.White, true);
            HS_Text.AddText(LocalLanguage.NetworkOptionBack, 570, 540, Color.White, true);
            HS_Text.AddText("Custom Deck Manager", 710, 540, Color.White, true);

            HS_Text.RenderText();
        }

        /// <summary>
        /// Checks the six trade flags in turn and keeps the last one set. If several are true,
        /// Random outranks One, One outranks None and so on; with none set the initial string is
        /// returned.
        /// </summary>
        private string GetTradeRule()
        {
            string ReturnValue = "nub";
            if (SystemVars.g_GameRules.GameRule_TradeAll)
                ReturnValue = "Trade All";
            if (SystemVars.g_GameRules.GameRule_TradeDifference)
                ReturnValue = "Difference";
            if (SystemVars.g_GameRules.GameRule_TradeDirect)
                ReturnValue = "Direct";
            if (SystemVars.g_GameRules.GameRule_TradeNone)
                ReturnValue = "None";
            if (SystemVars.g_GameRules.GameRule_TradeOne)
                ReturnValue = "One";
            if (SystemVars.g_GameRules.GameRule_TradeRandom)
                ReturnValue = "Random";

            return ReturnValue;
        }

        /// <summary>
        /// Maps a local rule to On or Off; ID must be 0 to 7 or the array access throws.
        /// </summary>
        private string GetRuleSetting(int ID)
        {
            string ReturnValue = "On";
            if (GameRules[ID] == false)
                ReturnValue = "Off";

            return ReturnValue;
        }

        /// <summary>
        /// Y of the last value drawn, or -1 before the first one of a frame; shared by every
        /// DrawScreenText call.
        /// </summary>
        private int LastTextYPos = -1;
        /// <summary>
        /// Draws a value that is not disabled and has no extra offset.
        /// </summary>
        private void DrawScreenText(string Text, int Index, bool Outline)
        {
            DrawScreenText(Text, Index, Outline, false);
        }
        /// <summary>
        /// Draws a value with no extra vertical offset.
        /// </summary>
        private void DrawScreenText(string Text, int Index, bool Outline, bool Disabled)
        {
            DrawScreenText(Text, Index, Outline, 0, Disabled);
        }
        /// <summary>
        /// Places the value at x 585, 25 pixels below the previous one (or at 210 for the first),
        /// plus ExtraOffset. The highlighted row is violet, but Disabled overrides that with gray.
        /// </summary>
        private void DrawScreenText(string Text, int Index, bool Outline, int ExtraOffset, bool Disabled)
        {
            int XPos = 585;
            int YPosStart = 210;
            int YPos = 0;
            if (LastTextYPos == -1)
                YPos = YPosStart;
            else
                YPos = LastTextYPos + 25;

            YPos += ExtraOffset;

            LastTextYPos = YPos;

            Color TextColour = Color.White;
            if (Index == SelectedIndex)
                TextColour = Color.Violet;
            if (Disabled)
                TextColour = Color.Gray;
            HS_Text.AddText(Text, XPos, YPos, TextColour, Outline);
        }

        /// <summary>
        /// Handles one input per call and returns a screen result. Only Start, button two and
        /// button three leave the screen, and all three first copy the local rules into the globals
        /// and save them to player one's profile.
        /// </summary>
        public NEWGAME_SCREEN_RETURN_TYPES Process(INPUT_ACTIONS Input)
        {
            //It would be bad to try and process input before variables are init, so don't process is flag is false.
            if (!InitSuccess)
                return NEWGAME_SCREEN_RETURN_TYPES.NULL;

            // Only Start stores the chosen card level; leaving with button two or three keeps it
            // just in this object.
            if (Input == INPUT_ACTIONS.ACTION_BUTTON_START)
            {
                //Set game rules from menu
                SetRules();

                //Save rules to player one deck.
                SystemVars.g_PlayerOneProfile.SetRulesPrefrence(SystemVars.g_GameRules);

                //Store maximum level
                SystemVars.g_MaxCardLevel = MaxCardLevel;

                if (SystemVars.g_SfxEnabled)
                    Menu.PlayMenuSfxSelect();
                return NEWGAME_SCREEN_RETURN_TYPES.START_GAME;
            }

            if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
            {
                //Set game rules from menu
                SetRules();

                //Save rules to player one deck.
                SystemVars.g_PlayerOneProfile.SetRulesPrefrence(SystemVars.g_GameRules);

                if (SystemVars.g_SfxEnabled)
                    Menu.PlayMenuSfxBack();
                return NEWGAME_SCREEN_RETURN_TYPES.BACK;
            }

            // Button three goes to the deck manager, using the back sound.
            if (Input == INPUT_ACTIONS.ACTION_BUTTON_THREE)
            {
                //Set game rules from menu
                SetRules();

                //Save rules to player one deck.
                SystemVars.g_PlayerOneProfile.SetRulesPrefrence(SystemVars.g_GameRules);

                if (SystemVars.g_SfxEnabled)
                    Menu.PlayMenuSfxBack();
                return NEWGAME_SCREEN_RETURN_TYPES.DECK_MGR;
            }

            // Up and down stay within rows 0 to 9. In hot seat mode, landing on row 1 moves one
            // row further, so up from 2 reaches 0 and down from 0 reaches 2. The navigation sound
            // plays only when the row changes.
            if (Input == INPUT_ACTIONS.ACTION_UP)
            {
                if (SelectedIndex - 1 >= 0)
                {
                    SelectedIndex--;
                    if (SystemVars.g_ActiveGameMode == CardGame.GAME_MODES.HOTSEAT && SelectedIndex == 1)
                        SelectedIndex--;
                    if (SystemVars.g_SfxEnabled)
                        Menu.PlayMenuSfxNavigate();
                }
            }
            if (Input == INPUT_ACTIONS.ACTION_DOWN)
            {
                if (SelectedIndex + 1 <= 9)
                {
                    SelectedIndex++;
                    if (SystemVars.g_ActiveGameMode == CardGame.GAME_MODES.HOTSEAT && SelectedIndex == 1)
                        SelectedIndex++;
                    if (SystemVars.g_SfxEnabled)
                        Menu.PlayMenuSfxNavigate();
                }
            }

            // On a rule row, left, right and button one all just flip the rule, so both directions
            // act the same. SelectedIndex - 2 is 0 to 7 here, since rows stop at 9.
            if (Input == INPUT_ACTIONS.ACTION_LEFT || Input == INPUT_ACTIONS.ACTION_RIGHT || Input == INPUT_ACTIONS.ACTION_BUTTON_ONE)
            {
                //Check for one of the "rule" items to the menu has been selected
                if (SelectedIndex >= 2)
                {
                    // The cue is fetched even when sound effects are off; it is played only when
                    // g_SfxEnabled is set.
                    ChangeOptionSFX = SystemVars.g_XActMenuSoundBank.GetCue("SFX_Menu_CardScroll");
                    if (SystemVars.g_SfxEnabled)
                        ChangeOptionSFX.Play();
                    GameRules[SelectedIndex - 2] = !GameRules[SelectedIndex - 2];
                }
            }

            if (Input == INPUT_ACTIONS.ACTION_LEFT)
            {
                //Left side based items
                if (SelectedIndex == 0)     //Max card level
                {
                    // Left lowers the level by one but not below 1.
                    if (MaxCardLevel - 1 >= 1)
                    {
                        ChangeOptionSFX = SystemVars.g_XActMenuSoundBank.GetCue("SFX_Menu_CardScroll");
                        if (SystemVars.g_SfxEnabled)
                            ChangeOptionSFX.Play();
                        MaxCardLevel--;
                    }
                }
                // Left on row 1 steps the trade rule backwards: All, Random, One, None, Direct,
                // Difference and back to All. The else-if chain moves only the first set flag, and
                // with no flag set nothing changes though the sound still plays.
                if (SelectedIndex == 1)
                {
                    ChangeOptionSFX = SystemVars.g_XActMenuSoundBank.GetCue("SFX_Menu_CardScroll");
                    if (SystemVars.g_SfxEnabled)
                        ChangeOptionSFX.Play();
                    if (SystemVars.g_GameRules.GameRule_TradeAll)
                    {
                        SystemVars.g_GameRules.GameRule_TradeAll = false;
                        SystemVars.g_GameRules.GameRule_TradeRandom = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeDifference)
                    {
                        SystemVars.g_GameRules.GameRule_TradeDifference = false;
                        SystemVars.g_GameRules.GameRule_TradeAll = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeDirect)
                    {
                        SystemVars.g_GameRules.GameRule_TradeDirect = false;
                        SystemVars.g_GameRules.GameRule_TradeDifference = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeNone)
                    {
                        SystemVars.g_GameRules.GameRule_TradeNone = false;
                        SystemVars.g_GameRules.GameRule_TradeDirect = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeOne)
                    {
                        SystemVars.g_GameRules.GameRule_TradeOne = false;
                        SystemVars.g_GameRules.GameRule_TradeNone = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeRandom)
                    {
                        SystemVars.g_GameRules.GameRule_TradeRandom = false;
                        SystemVars.g_GameRules.GameRule_TradeOne = true;
                    }
                }
            }

            if (Input == INPUT_ACTIONS.ACTION_RIGHT)
            {
                if (SelectedIndex == 0)     //Max card level
                {
                    // Raising stops at 12, the No Limit setting.
                    if (MaxCardLevel + 1 <= 12)
                    {
                        ChangeOptionSFX = SystemVars.g_XActMenuSoundBank.GetCue("SFX_Menu_CardScroll");
                        if (SystemVars.g_SfxEnabled)
                            ChangeOptionSFX.Play();
                        MaxCardLevel++;
                    }
                }
                // Right steps forwards: All, Difference, Direct, None, One, Random, then All
                // again.
                if (SelectedIndex == 1)
                {
                    ChangeOptionSFX = SystemVars.g_XActMenuSoundBank.GetCue("SFX_Menu_CardScroll");
                    if (SystemVars.g_SfxEnabled)
                        ChangeOptionSFX.Play();
                    if (SystemVars.g_GameRules.GameRule_TradeAll)
                    {
                        SystemVars.g_GameRules.GameRule_TradeAll = false;
                        SystemVars.g_GameRules.GameRule_TradeDifference = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeDifference)
                    {
                        SystemVars.g_GameRules.GameRule_TradeDifference = false;
                        SystemVars.g_GameRules.GameRule_TradeDirect = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeDirect)
                    {
                        SystemVars.g_GameRules.GameRule_TradeDirect = false;
                        SystemVars.g_GameRules.GameRule_TradeNone = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeNone)
                    {
                        SystemVars.g_GameRules.GameRule_TradeNone = false;
                        SystemVars.g_GameRules.GameRule_TradeOne = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeOne)
                    {
                        SystemVars.g_GameRules.GameRule_TradeOne = false;
                        SystemVars.g_GameRules.GameRule_TradeRandom = true;
                    }
                    else if (SystemVars.g_GameRules.GameRule_TradeRandom)
                    {
                        SystemVars.g_GameRules.GameRule_TradeRandom = false;
                        SystemVars.g_GameRules.GameRule_TradeAll = true;
                    }
                }
            }

            //Small hack - if hotseat mode is enabled, always set trade rule to none
            if (SystemVars.g_ActiveGameMode == CardGame.GAME_MODES.HOTSEAT)
            {
                // Runs after any input that did not return earlier, so in hot seat every edit or
                // move leaves only TradeNone set. Calls that return for Start, button two or
                // button three skip this step.
                SystemVars.g_GameRules.GameRule_TradeNone = true;
                SystemVars.g_GameRules.GameRule_TradeOne = false;
                SystemVars.g_GameRules.GameRule_TradeRandom = false;
                SystemVars.g_GameRules.GameRule_TradeDirect = false;
                SystemVars.g_GameRules.GameRule_TradeDifference = false;
                SystemVars.g_GameRules.GameRule_TradeAll = false;
            }

            return NEWGAME_SCREEN_RETURN_TYPES.NULL;
        }

        /// <summary>
        /// Writes the eight local rules back in the same index order InitScreen read them; trade
        /// flags and card level are not touched here.
        /// </summary>
        void SetRules()
        {
            SystemVars.g_GameRules.GameRule_Elemental = GameRules[0];
            SystemVars.g_GameRules.GameRule_Combo = GameRules[1];
            SystemVars.g_GameRules.GameRule_Bully = GameRules[2];
            SystemVars.g_GameRules.GameRule_Lucky12 = GameRules[3];
            SystemVars.g_GameRules.GameRule_Plus = GameRules[4];
            SystemVars.g_GameRules.GameRule_Brothers = GameRules[5];
            SystemVars.g_GameRules.GameRule_Same = GameRules[6];
            SystemVars.g_GameRules.GameRule_Open = GameRules[7];
        }
    }
}
