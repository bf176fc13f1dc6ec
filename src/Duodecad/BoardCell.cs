/*
 * Plain data holder for one board square: a card ID that defaults to -1, owner values, an element,
 * a 2D position, flip and effect state, a 3D quad and a debug highlight colour, all public and
 * mutable.
 */
using Microsoft.Xna.Framework;
using SyvoNia;
namespace Duodecad
{
    public class BoardCell
    {
        public int CardID = -1;
        public int Owner = 0;
        public int OriginalOwner;
        public CARD_ELEMENTS CellElement = CARD_ELEMENTS.NONE;

        public float Xpos = 0.0f;
        public float Ypos = 0.0f;

        public bool FlipSfx = false;
        public bool FlipCard = false;
        public float FlipValue = 0.0f;
        public bool FlipGfx = false;
        public CARD_ELEMENTS ElementalEffect = CARD_ELEMENTS.NONE;
        public HS_Object3D ElementQuad = null;
        public Color HighlightDebug = Color.White;
        public bool Brothers = false;
        public bool Bully = false;
    }
}
