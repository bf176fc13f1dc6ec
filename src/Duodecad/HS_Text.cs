/*
 * Queues text for drawing and renders it through a shared SpriteBatch, and also measures and
 * word-wraps strings. InitText must run first: it loads the preset fonts and the fallback font and
 * stores the SpriteBatch that every draw uses. All the AddText overloads funnel into the full
 * overload, which appends a TextLine to TextBatch, using the font set by SetTextFont when none is
 * given. RenderText draws every queued entry inside one Begin/End pair, splitting on newlines and
 * applying alignment and an optional black outline, then clears the queue. When measuring or
 * drawing with an entry's font throws, the fallback font is tried if enabled, and WriteText
 * bypasses the queue to draw at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Duodecad
{
    public static class HS_Text
    {
        //enumerations for justifying text
        public enum TEXT_ALIGN
        {
            ALIGN_LEFT = 0, //left-justified text
            ALIGN_CENTER, //center-justified text
            ALIGN_RIGHT, //right-justified text
        }

        //structure for the global text list
        private struct TextLine
        {
            /// <summary>
            /// Font is captured when the line is queued, so a later SetTextFont call does not
            /// change it.
            /// </summary>
            public String Text;
            /// <summary>
            /// Outline makes RenderText draw a one-pixel black border before the coloured text.
            /// </summary>
            public bool Bold, Underline, Italic, Outline;
            public SpriteFont Font;
            public Color Colour;
            /// <summary>
            /// Anchor point: the left edge, middle or right edge of each line according to Align,
            /// and the top of the first line.
            /// </summary>
            public int LineX, LineY;
            public TEXT_ALIGN Align;
        }

        /// <summary>
        /// preset fonts with 2 styles: Normal and Simple
        /// </summary>
        public static SpriteFont ScoreFont = null;
        public static SpriteFont ScoreBigFont = null;
        public static SpriteFont DebugFont = null;
        public static SpriteFont DialogFont = null;
        public static SpriteFont MenuMainFont = null;
        public static SpriteFont MenuMainFontBig = null;
        public static SpriteFont MenuSmallFont = null;
        public static SpriteFont GameCommentryFont = null;
        public static SpriteFont MenuHeaderFont = null;
        public static SpriteFont MenuMainFontSimple = null;
        public static SpriteFont MenuMainFontBigSimple = null;
        public static SpriteFont MenuSmallFontSimple = null;
        public static SpriteFont MenuHeaderFontSimple = null;

        /// <summary>
        /// Used in RenderText only while UseFallbackFont is true and the entry's own font throws.
        /// </summary>
        private static SpriteFont FallbackFont = null;
        private static bool UseFallbackFont = false;

        /// <summary>
        /// list of text lines that is drawn and cleared by RenderText()
        /// </summary>
        private static List<TextLine> TextBatch = new List<TextLine>();
        /// <summary>
        /// Set by InitText; RenderText and WriteText both draw through it.
        /// </summary>
        private static SpriteBatch TextPanel = null;
        /// <summary>
        /// Font read by the AddText overloads without a font argument and by WrapTextToWidth; it
        /// stays null until SetTextFont is called.
        /// </summary>
        private static SpriteFont GlobalFont = null;
        private static ContentManager ContentHandler = null;

        /// <summary>
        /// Loads fonts in the order below; a missing asset makes ContentManager.Load throw and
        /// leaves the later fonts and the SpriteBatch unset.
        /// </summary>
        public static void InitText(ContentManager content, GraphicsDevice gfxdevice, SpriteBatch textpanel)
        {
            ContentHandler = content;
            //font loading is pretty simple:
            ScoreFont = ContentHandler.Load<SpriteFont>("FONTS\\Score");
            ScoreBigFont = ContentHandler.Load<SpriteFont>("FONTS\\ScoreBig");
            DebugFont = ContentHandler.Load<SpriteFont>("FONTS\\Debug");
            DialogFont = ContentHandler.Load<SpriteFont>("FONTS\\Dialog");
            MenuMainFont = ContentHandler.Load<SpriteFont>("FONTS\\MenuMain");
            MenuMainFontBig = ContentHandler.Load<SpriteFont>("FONTS\\MenuMain_BIG");
            MenuSmallFont = ContentHandler.Load<SpriteFont>("FONTS\\MenuSmall");
            GameCommentryFont = ContentHandler.Load<SpriteFont>("FONTS\\InGameMessage");
            MenuHeaderFont = ContentHandler.Load<SpriteFont>("FONTS\\MenuHeader");
            MenuHeaderFontSimple = ContentHandler.Load<SpriteFont>("FONTS\\MenuHeaderSimple");
            MenuMainFontSimple = ContentHandler.Load<SpriteFont>("FONTS\\MenuMainSimple");
            MenuMainFontBigSimple = ContentHandler.Load<SpriteFont>("FONTS\\MenuMain_BIGSimple");
            MenuSmallFontSimple = ContentHandler.Load<SpriteFont>("FONTS\\MenuSmallSimple");
            FallbackFont = ContentHandler.Load<SpriteFont>("FONTS\\EasternFallback");
            // The loaded fallback is on by default; DisableFallbackFont turns it off without
            // dropping the font.
            UseFallbackFont = true;

            TextPanel = textpanel;
            // Any lines queued before this call are dropped.
            TextBatch = new List<TextLine>(); //create & destroy previous list

            // Changes the shared font object, so every later user of MenuMainFont gets 24-pixel
            // line spacing.
            HS_Text.MenuMainFont.LineSpacing = 24;
        }

        /// <summary>
        /// set a new font for all further text prints
        /// </summary>
        public static void SetTextFont(SpriteFont TxtFont)
        {
            // Lines already queued keep the font they were given.
            GlobalFont = TxtFont;
        }

        public static void EnableFallbackFont(SpriteFont FallbackSpriteFont)
        {
            // Replaces the font loaded in InitText and turns the fallback back on.
            FallbackFont = FallbackSpriteFont;
            UseFallbackFont = true;
        }

        /// <summary>
        /// With the fallback off, a line whose font throws is measured as 8 pixels high and 0 wide
        /// and is not drawn.
        /// </summary>
        public static void DisableFallbackFont()
        {
            UseFallbackFont = false;
        }

        /// <summary>
        /// adds text to the text list
        /// </summary>
        public static void AddText(String TxtString, int TxtX, int TxtY, Color TxtColour)
        {
            // Overloads without a font read GlobalFont at the moment they are called.
            AddText(GlobalFont, TxtString, TxtX, TxtY, TxtColour, false, TEXT_ALIGN.ALIGN_LEFT, false, false, false);
        }

        public static void AddText(String TxtString, int TxtX, int TxtY, Color TxtColour, TEXT_ALIGN TxtAlign)
        {
            AddText(GlobalFont, TxtString, TxtX, TxtY, TxtColour, false, TxtAlign, false, false, false);
        }

        public static void AddText(String TxtString, int TxtX, int TxtY, Color TxtColour, bool TxtOutline)
        {
            AddText(GlobalFont, TxtString, TxtX, TxtY, TxtColour, TxtOutline, TEXT_ALIGN.ALIGN_LEFT, false, false, false);
        }

        public static void AddText(String TxtString, int TxtX, int TxtY, Color TxtColour, TEXT_ALIGN TxtAlign, bool TxtOutline)
        {
            AddText(GlobalFont, TxtString, TxtX, TxtY, TxtColour, TxtOutline, TxtAlign, false, false, false);
        }
        
        public static void AddText(SpriteFont TxtFont, String TxtString, int TxtX, int TxtY, Color TxtColour)
        {
            AddText(TxtFont, TxtString, TxtX, TxtY, TxtColour, false, TEXT_ALIGN.ALIGN_LEFT, false, false, false);
        }

        public static void AddText(SpriteFont TxtFont, String TxtString, int TxtX, int TxtY, Color TxtColour, TEXT_ALIGN TxtAlign)
        {
            AddText(TxtFont, TxtString, TxtX, TxtY, TxtColour, false, TxtAlign, false, false, false);
        }

        public static void AddText(SpriteFont TxtFont, String TxtString, int TxtX, int TxtY, Color TxtColour, TEXT_ALIGN TxtAlign, bool TxtOutline)
        {
            AddText(TxtFont, TxtString, TxtX, TxtY, TxtColour, TxtOutline, TxtAlign, false, false, false);
        }

        /// <summary>
        /// adds a text line with all properties to text list
        /// </summary>
        public static void AddText(SpriteFont TxtFont, String TxtString, int TxtX, int TxtY, Color TxtColour, bool TxtOutline, TEXT_ALIGN TxtAlign, bool TxtBold, bool TxtUnderline, bool TxtItalic)
        {
            // Every field is set before Add, as a struct local must be fully assigned before use.
            TextLine NewLine;
            NewLine.Text = TxtString;
            NewLine.Font = TxtFont;
            NewLine.LineX = TxtX;
            NewLine.LineY = TxtY;
            NewLine.Colour = TxtColour;
            NewLine.Align = TxtAlign;
            NewLine.Bold = TxtBold;
            NewLine.Italic = TxtItalic;
            NewLine.Underline = TxtUnderline;
            NewLine.Outline = TxtOutline;
            // Entries keep call order and are drawn in that order, so later text lands on top of
            // earlier text.
            TextBatch.Add(NewLine); //add line structure to list
        }

        /// <summary>
        /// renders a list of text to the screen
        /// </summary>
        public static void RenderText()
        {
            // With nothing queued it returns before Begin, so no empty batch is opened.
            if (TextBatch == null)
                return;

            if (TextBatch.Count <= 0)
                return;

            int PointX = 0;
            int PointY = 0;

            //handle each text
            TextPanel.Begin();
            for (int i = 0; i < TextBatch.Count; i++)
            {
                // Each '\n'-separated part is drawn as its own line with the entry's alignment, so
                // centred text is centred line by line.
                String[] Lines = TextBatch[i].Text.Split('\n');
                int LineOffsetY = 0;
                // MaxLineHeight is the tallest part of this entry, and every line steps down by
                // that same amount.
                int MaxLineHeight = 0;
                int LineHeight = 0;

                //find the maximum height of the given lines
                for (int j = 0; j < Lines.Length; j++)
                {
                    // A font that cannot measure a character throws here; the fallback is tried
                    // next, and 8 is used if that also fails.
                    try
                    { LineHeight = (int)TextBatch[i].Font.MeasureString(Lines[j]).Y; }
                    catch
                    {
                        //this is likely to result in bad looking text if this set of symbols is 
                        //part of the fallback font and yet there's no fallback font loaded.
                        if (UseFallbackFont == true)
                        {
                            try
                            { LineHeight = (int)FallbackFont.MeasureString(Lines[j]).Y; }
                            catch
                            { LineHeight = 8; } //just a guesstimate
                        }
                        else
                            LineHeight = 8; //just a guesstimate
                    }

                    if (LineHeight > MaxLineHeight)
                        MaxLineHeight = LineHeight;
                }

                for (int j = 0; j < Lines.Length; j++)
                {
                    int StringLength = 0;
                    // If no font can measure the line, a width of 0 makes centred and
                    // right-aligned text start at LineX.
                    try
                    { StringLength = (int)TextBatch[i].Font.MeasureString(Lines[j]).X; }
                    catch
                    {
                        //this is likely to result in bad looking text if this set of symbols is 
                        //part of the fallback font and yet there's no fallback font loaded.
                        if (UseFallbackFont == true)
                        {
                            try
                            { StringLength = (int)FallbackFont.MeasureString(Lines[j]).X; }
                            catch
                            { StringLength = 0; } //just a guesstimate
                        }
                        else
                            StringLength = 0; //just a guesstimate
                    }

                    //Figure out alignment
                    switch (TextBatch[i].Align)
                    {
                        case TEXT_ALIGN.ALIGN_LEFT:
                            PointX = TextBatch[i].LineX;
                            PointY = TextBatch[i].LineY + LineOffsetY;
                            break;

                        case TEXT_ALIGN.ALIGN_CENTER:
                            // Integer division: a 101-pixel line anchored at x 400 starts at 350.
                            PointX = TextBatch[i].LineX - (StringLength / 2);
                            PointY = TextBatch[i].LineY + LineOffsetY;
                            break;

                        case TEXT_ALIGN.ALIGN_RIGHT:
                            // The line ends at LineX.
                            PointX = TextBatch[i].LineX - StringLength;
                            PointY = TextBatch[i].LineY + LineOffsetY;
                            break;
                    }

                    // The outline goes first, as black copies shifted one pixel diagonally, so the
                    // coloured pass lands on top.
                    if (TextBatch[i].Outline == true)
                    {
                        try
                        {
                            TextPanel.DrawString(TextBatch[i].Font, Lines[j], new Vector2(PointX - 1, PointY - 1), Color.Black);
                            TextPanel.DrawString(TextBatch[i].Font, Lines[j], new Vector2(PointX + 1, PointY - 1), Color.Black);
                            TextPanel.DrawString(TextBatch[i].Font, Lines[j], new Vector2(PointX + 1, PointY + 1), Color.Black);
                            TextPanel.DrawString(TextBatch[i].Font, Lines[j], new Vector2(PointX - 1, PointY + 1), Color.Black);
                            TextPanel.DrawString(TextBatch[i].Font, Lines[j], new Vector2(PointX - 1, PointY + 1), Color.Black);
                        }
                        catch
                        {
                            //this is likely to result in bad looking text if this set of symbols is 
                            //part of the fallback font and yet there's no fallback font loaded.
                            if (UseFallbackFont == true)
                            {
                                // If even the fallback cannot draw it, the outline is skipped and
                                // the coloured pass still runs.
                                try
                                {
                                    TextPanel.DrawString(FallbackFont, Lines[j], new Vector2(PointX - 1, PointY - 1), Color.Black);
                                    TextPanel.DrawString(FallbackFont, Lines[j], new Vector2(PointX + 1, PointY - 1), Color.Black);
                                    TextPanel.DrawString(FallbackFont, Lines[j], new Vector2(PointX + 1, PointY + 1), Color.Black);
                                    TextPanel.DrawString(FallbackFont, Lines[j], new Vector2(PointX - 1, PointY + 1), Color.Black);
                                    TextPanel.DrawString(FallbackFont, Lines[j], new Vector2(PointX - 1, PointY + 1), Color.Black);
                                }
                                catch
                                { ; } //ignore this elemnt
                            }
                        }
                    }

                    try
                    {
                        TextPanel.DrawString(TextBatch[i].Font, Lines[j], new Vector2(PointX, PointY), TextBatch[i].Colour);
                    }
                    catch
                    {
                        //this is likely to result in bad looking text if this set of symbols is 
                        //part of the fallback font and yet there's no fallback font loaded.
                        if (UseFallbackFont == true)
                        {
                            try
                            {
                                // A line neither font can draw is left out, and the remaining
                                // lines still draw.
                                TextPanel.DrawString(FallbackFont, Lines[j], new Vector2(PointX, PointY), TextBatch[i].Colour);
                            }
                            catch
                            { ; } //ignore this element
                        }
                    }
                    // Lines step by MaxLineHeight less 9 pixels; with a 30-pixel font, three lines
                    // start at LineY, LineY + 21 and LineY + 42.
                    LineOffsetY += MaxLineHeight;
                    LineOffsetY -= 9;
                }
            }
            TextPanel.End();
            // Clearing after End means each frame must queue its text again.
            TextBatch.Clear();
        }

        // a wrapper function for writing text without worrying at all about
        // anything as it's neccesary to write messages with little overhead
        public static void WriteText(SpriteFont font, String text, int x, int y, Color colour)
        {
            // Unlike AddText, this draws at once in its own Begin/End pair, so it must not be
            // called while TextPanel is already between Begin and End.
            WriteText(font, text, x, y, colour, false);
        }

        /// <summary>
        /// There is no fallback font here: an exception from DrawString propagates to the caller.
        /// </summary>
        public static void WriteText(SpriteFont font, String text, int x, int y, Color colour, bool outline)
        {
            TextPanel.Begin();
            if (outline == true)
            {
                TextPanel.DrawString(font, text, new Vector2(x - 1, y - 1), Color.Black);
                TextPanel.DrawString(font, text, new Vector2(x + 1, y + 1), Color.Black);
                TextPanel.DrawString(font, text, new Vector2(x - 1, y + 1), Color.Black);
                TextPanel.DrawString(font, text, new Vector2(x + 1, y - 1), Color.Black);
            }
            TextPanel.DrawString(font, text, new Vector2(x, y), colour);
            TextPanel.End();
        }

        /// <summary>
        /// Truncates the measured width to whole pixels.
        /// </summary>
        public static int GetTextWidth(SpriteFont font, String text)
        {
            return (int)(font.MeasureString(text).X);
        }

        /// <summary>
        /// Inserts '\n' so that each line fits MaxWidthInPixels as measured in GlobalFont, which
        /// must be set first. A break goes at the last space in the overflowing run, and that space
        /// is dropped.
        /// </summary>
        public static String WrapTextToWidth(String text, int MaxWidthInPixels)
        {
            String ReturnVal = "";
            String TempText = "";
            // Text is rebuilt one character at a time and measured after each append.
            for (int i = 0; i < text.ToCharArray().Length; i++)
            {
                TempText = TempText + text.ToCharArray()[i];
                if (GetTextWidth(GlobalFont, TempText) > MaxWidthInPixels)
                {
                    int CharsAfterSpace = 0;
                    if (TempText.Contains(" ") == true)
                    {
                        // Scans back from the end for the last space, counting the characters
                        // after it.
                        for (int j = TempText.Length - 1; j >= 0; j--)
                        {
                            if (TempText.ToCharArray()[j] == ' ')
                            {
                                TempText = TempText.Substring(0, j);
                                ReturnVal = ReturnVal + TempText + "\n";
                                TempText = "";
                                // Rewinding i to the space makes the loop's i++ reread the
                                // characters after it on the new line; for "ab cd" with room for
                                // four characters, "ab" is emitted and reading resumes at 'c',
                                // giving "ab\ncd".
                                i -= CharsAfterSpace;
                                break;
                            }
                            CharsAfterSpace++;
                        }
                    }
                    else if (TempText.Length > 1)
                    {
                        // With no space, the overflowing character is removed and read again on
                        // the next line; a single character wider than the limit stays on a line
                        // of its own.
                        TempText = TempText.Substring(0, TempText.Length - 1);
                        ReturnVal = ReturnVal + TempText + "\n";
                        TempText = "";
                        i--;
                    }
                }
            }
            // Leftover characters end the result; otherwise a trailing '\n' is trimmed, and empty
            // input returns an empty string.
            if (TempText.Length > 0)
                ReturnVal += TempText;
            else if (ReturnVal != "")
                ReturnVal = ReturnVal.Substring(0, ReturnVal.Length - 1);
            return ReturnVal;
        }

        public static int GetTextHeight(SpriteFont font, String text)
        {
            return (int)(font.MeasureString(text).Y);
        }
    };
}
