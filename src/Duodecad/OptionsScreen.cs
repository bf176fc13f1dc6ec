/*
 * Runs the options menu. InitScreen loads a 1x1 white texture and the background sprite.
 * DrawScreen then redraws the background through the brightness effect, the volume bar and every
 * option row each frame. Process takes one input action per call: it moves a selection index from
 * 0 to 4 and edits the global settings in SystemVars, which DrawScreen reads back on the next
 * frame. Nothing is drawn or processed until InitScreen succeeds, and ACTION_BUTTON_TWO stores the
 * visual settings in the player profile and returns BACK.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Duodecad
{
	public class OptionsScreen : GameScreenBase
	{
/// <summary>
/// DrawScreen and Process both return at once while this is false, so InitScreen must finish before
/// the screen does anything.
/// </summary>
bool InitSuccess = false;
Texture2D ScreenSprite;
/// <summary>
/// While true, Process ignores all input and returns NULL; InitScreen clears it.
/// </summary>
public bool Dead = false;
Texture2D FillRectTex;

/// <summary>
/// Index of the highlighted row: 0 music volume, 1 sound effects, 2 font type, 3 menu brightness, 4
/// bloom. Process clamps it to 0..4.
/// </summary>
int SelectedItem = 0;
public void InitScreen()
{
    //Initializes everthing and sets screen as active

    //If Base init Fails, do not continue
    if( !Init() )
    {
        // If base Init fails, the textures are never created, and the InitSuccess gate keeps
        // DrawScreen from touching them.
        InitSuccess = false;
        return;
    }
    Dead = false;

    //Create Generic Rect
    FillRectTex = new Texture2D(SystemVars.g_MainDevice.GraphicsDevice, 1, 1, false,
    SurfaceFormat.Color);
    FillRectTex.SetData(new[] { Color.White }); // so that we can draw whatever color we want on top of it

    ScreenSprite = Content.Load<Texture2D>("DATA_2D\\GenericScreen");

    InitSuccess = true;
}

public void DrawScreen()
{
    if( !InitSuccess )
    {
        return;
    }

    // Immediate sort mode makes the effect pass applied after Begin act on this draw, so only the
    // background sprite goes through the brightness shader.
    SpriteRender.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
    SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
    SpriteRender.Draw(ScreenSprite, new Rectangle(128, 72, ScreenSprite.Width, ScreenSprite.Height), SystemVars.g_MenuBrightness);
    SpriteRender.End();

    // This second batch uses default states without the effect, so the bar and its stroke keep
    // their plain colours.
    SpriteRender.Begin();
    //Draw some pretty colored background boxes before sprite renderer to overlay
    SpriteRender.Draw(FillRectTex, new Rectangle(311, 291, 302, 24), Color.Black); //stroke
    // The cast binds before the multiply, so a volume of 50.7 becomes 50 and then 150 px. The
    // 0..100 clamp in Process keeps the bar within 300 px, inside the 302-px black stroke.
    SpriteRender.Draw(FillRectTex, new Rectangle(312, 292, (int)SystemVars.g_BgmVolume * 3, 22), Color.White); //volume bar
    SpriteRender.End();

    HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
    HS_Text.AddText("Game Options", 302, 140, Color.White, true);

    // These are default labels, and the flag checks below overwrite them.
    string SfxText = "Off";
    string StandardFontText = "Big Fonts";
    string BloomOption = "Yes";
    if( SystemVars.g_SfxEnabled == true )
    {
        SfxText = "On";
    }

    // The two flags pick one of four fonts for the option rows: the big or standard font, each in
    // a simple or normal form.
    if( SystemVars.g_UseBigFonts == false )
    {
        StandardFontText = "Standard Fonts";

        if( SystemVars.g_UseSimpleFonts == true )
        {
            HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
        }
        else
        {
            HS_Text.SetTextFont(HS_Text.MenuMainFont);
        }
    }
    else
    {
        if( SystemVars.g_UseSimpleFonts == true )
        {
            HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
        }
        else
        {
            HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
        }
    }

    // When the simple flag is set, this label wins even if big fonts are also on.
    if( SystemVars.g_UseSimpleFonts == true )
    {
        StandardFontText = "Simple Fonts";
    }

    if( SystemVars.g_EnableBloom == false )
    {
        BloomOption = "No";
    }

    HS_Text.AddText("Audio Options", 310, 220, Color.White, true);
    // Each row turns violet when selected and stays white otherwise.
    if( SelectedItem == 0 )
    {
        HS_Text.AddText("Music Volume:", 310, 260, Color.Violet);
    }
    else
    {
        HS_Text.AddText("Music Volume:", 310, 260, Color.White);
    }

    if( SelectedItem == 1 )
    {
        HS_Text.AddText("Sound Effects: " + SfxText, 310, 320, Color.Violet);
    }
    else
    {
        HS_Text.AddText("Sound Effects: " + SfxText, 310, 320, Color.White);
    }

    HS_Text.AddText("Visibility Options [Press Start to Set Recommend Settings]", 310, 360, Color.White, true);

    if( SelectedItem == 2 )
    {
        HS_Text.AddText("Font Type: " + StandardFontText, 310, 400, Color.Violet);
    }
    else
    {
        HS_Text.AddText("Font Type: " + StandardFontText, 310, 400, Color.White);
    }

    if( SelectedItem == 3 )
    {
        HS_Text.AddText("Menu Brightness: " + SystemVars.g_MenuBrightnessRGB, 310, 430, Color.Violet);
    }
    else
    {
        HS_Text.AddText("Menu Brightness: " + SystemVars.g_MenuBrightnessRGB, 310, 430, Color.White);
    }

    if( SelectedItem == 4 )
    {
        HS_Text.AddText("Enable Bloom: " + BloomOption, 310, 460, Color.Violet);
    }
    else
    {
        HS_Text.AddText("Enable Bloom: " + BloomOption, 310, 460, Color.White);
    }

    // The SDTV hint needs both width and height below 1280x720; every other size gets the HDTV
    // hint.
    if( (SystemVars.g_VisDetectedWidth < 1280) && (SystemVars.g_VisDetectedHeight < 720) )
    {
        HS_Text.AddText("SDTV. We Suggest a Darker BG and Simple Fonts.", 310, 490, Color.White, true);
    }
    else
    {
        HS_Text.AddText("HDTV. We Suggest a Brighter BG and Standard Fonts.", 310, 490, Color.White, true);
    }

    HS_Text.AddText(LocalLanguage.NetworkOptionBack, 350, 540, Color.White, true);

    // Flushes all the text queued by the AddText calls above.
    HS_Text.RenderText();
}

//Update Logic
public OPTIONS_SCREEN_RETURN_TYPES Process(INPUT_ACTIONS Input, InputHandler Input_H)
{
    if( !InitSuccess || Dead == true )
    {
        return OPTIONS_SCREEN_RETURN_TYPES.NULL;
    }

    // Start only sets a flag on the profile; the settings themselves are not changed here.
    if( Input == INPUT_ACTIONS.ACTION_BUTTON_START )
    {
        SystemVars.g_PlayerOneProfile.NeedGraphicsSet = true;
    }

    if( Input == INPUT_ACTIONS.ACTION_UP ) { SelectedItem--; }
    if( Input == INPUT_ACTIONS.ACTION_DOWN ) { SelectedItem++; }

    // The index is clamped rather than wrapped, so pressing up on row 0 stays on row 0.
    if( SelectedItem < 0 ) { SelectedItem = 0; }
    if( SelectedItem > 4 ) { SelectedItem = 4; }

    // The volume row gets repeat rate 1 so a held left or right changes the volume quickly; every
    // other row gets 185.
    if( SelectedItem == 0 )
    {
        Input_H.nRepeatRate = 1;
    }
    else
    {
        Input_H.nRepeatRate = 185;
    }

    switch( SelectedItem )
    {
        case 0: //Music Volume
            //Change Music Volume
            if( Input == INPUT_ACTIONS.ACTION_LEFT )
            {
                // Each step moves the volume 0.3, so going from 0 to 100 takes about 334 steps.
                // The clamp after the switch keeps it in range.
                SystemVars.g_BgmVolume -= 0.3f;
            }
            if( Input == INPUT_ACTIONS.ACTION_RIGHT )
            {
                SystemVars.g_BgmVolume += 0.3f;
            }
        break;

        case 1: //Sound Effects
            if( Input == INPUT_ACTIONS.ACTION_LEFT )
            {
                SystemVars.g_SfxEnabled = false;
            }
            if( Input == INPUT_ACTIONS.ACTION_RIGHT )
            {
                SystemVars.g_SfxEnabled = true;
            }
        break;

        // Left and right walk the order Standard, Big, Simple without wrapping. Right from
        // Standard (both flags false) sets Big, and right from Big sets Simple. Left from Simple
        // sets Big, and left from Big clears both flags.
        case 2: //Big Fonts
            if( Input == INPUT_ACTIONS.ACTION_LEFT )
            {
                //if big fonts are on turn off
                if( SystemVars.g_UseBigFonts == true )
                {
                    SystemVars.g_UseBigFonts = false;
                    SystemVars.g_UseSimpleFonts = false;
                }
                else if( SystemVars.g_UseSimpleFonts == true )
                {
                    SystemVars.g_UseSimpleFonts = false;
                    SystemVars.g_UseBigFonts = true;
                }

            }

            if( Input == INPUT_ACTIONS.ACTION_RIGHT )
            {
                if( SystemVars.g_UseBigFonts == true )
                {
                    SystemVars.g_UseBigFonts = false;
                    SystemVars.g_UseSimpleFonts = true;
                }
                else if( SystemVars.g_UseSimpleFonts == false )
                {
                    SystemVars.g_UseSimpleFonts = false;
                    SystemVars.g_UseBigFonts = true;
                }
            }
        break;

        case 3: //Menu Brightness
            if( Input == INPUT_ACTIONS.ACTION_LEFT )
            {
                // A held left or right steps the brightness by 0.01 at repeat rate 5, clamped to
                // 0..1. The value is pushed into the shader's BrightnessPercent so the next
                // DrawScreen shows it.
                Input_H.nRepeatRate = 5;
                SystemVars.g_MenuBrightnessRGB = Math.Max(SystemVars.g_MenuBrightnessRGB - 0.01f, 0.0f);
                SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].SetValue(SystemVars.g_MenuBrightnessRGB);
            }
            else if( Input == INPUT_ACTIONS.ACTION_RIGHT )
            {
                Input_H.nRepeatRate = 5;
                SystemVars.g_MenuBrightnessRGB = Math.Min(SystemVars.g_MenuBrightnessRGB + 0.01f, 1.0f);
                SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].SetValue(SystemVars.g_MenuBrightnessRGB);
            }
            else
            {
                // Any other input on this row puts the repeat rate back to 185.
                Input_H.nRepeatRate = 185;
            }
        break;

        case 4: //Bloom Option
            if( Input == INPUT_ACTIONS.ACTION_LEFT )
            {
                SystemVars.g_EnableBloom = false;
            }
            if( Input == INPUT_ACTIONS.ACTION_RIGHT )
            {
                SystemVars.g_EnableBloom = true;
            }
        break;
    }

    //Bounds Checking
    if( SystemVars.g_MenuBrightnessRGB < 0.0f ) { SystemVars.g_MenuBrightnessRGB = 0.0f; }
    if( SystemVars.g_MenuBrightnessRGB > 1.0f ) { SystemVars.g_MenuBrightnessRGB = 1.0f; }
    // The volume steps in case 0 are not clamped, so these lines keep the volume in 0..100 for the
    // bar width.
    if( SystemVars.g_BgmVolume < 0.0f ) { SystemVars.g_BgmVolume = 0.0f; }
    if( SystemVars.g_BgmVolume > 100.0f ) { SystemVars.g_BgmVolume = 100.0f; }

    // Going back stores bloom, brightness and both font flags in the profile; volume and sound
    // effects stay only in SystemVars here.
    if( Input == INPUT_ACTIONS.ACTION_BUTTON_TWO )
    {
        Menu.PlayMenuSfxBack();

        SystemVars.g_PlayerOneProfile.SetBloomSetting(SystemVars.g_EnableBloom);
        SystemVars.g_PlayerOneProfile.SetMenuBrightness(SystemVars.g_MenuBrightnessRGB);
        SystemVars.g_PlayerOneProfile.SetFontsSetting(SystemVars.g_UseBigFonts);
        SystemVars.g_PlayerOneProfile.SetSimpleFontsSetting(SystemVars.g_UseSimpleFonts);

        // The default repeat rate is restored so the next screen doesn't keep the fast rate from
        // the volume or brightness rows.
        Input_H.nRepeatRate = 185;

        //Screen Complete. Move to Next Screen
        return OPTIONS_SCREEN_RETURN_TYPES.BACK;
    }

    // NULL is returned for every input other than ACTION_BUTTON_TWO.
    return OPTIONS_SCREEN_RETURN_TYPES.NULL;
}

	}
}
