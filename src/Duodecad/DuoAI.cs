/*
 * Chooses a move for a computer player in a grid card game, then plays it out as a stream of
 * simulated input actions. The caller copies in both decks and the board through SetCardAndBoard
 * and reports the cursor through SetCursor. MakeAiMove scores every empty cell for every card
 * still in hand with CalculateMoveScore. That score comes from DoesMoveCapture, which counts the
 * neighbours the card would beat, weighted by the personality's row in AiScoreTable. Once a move
 * is decided, each later call returns one paced cursor step or a button press until the card is
 * placed; the call after that decides again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Duodecad
{
    public class DuoAI
    {
        /// <summary>
        /// A grid 4 cells wide by 3 high, indexed [x, y], matching the neighbour bounds checked in
        /// DoesMoveCapture; SetCardAndBoard replaces it with a copy of the game's board.
        /// </summary>
        public BoardCell[,] BoardState = new BoardCell[4, 3];
        /// <summary>
        /// Indexed by hand slot 0 to 5; MakeAiMove only considers entries whose InHand is true.
        /// </summary>
        public GameCard[] AiDeck = new GameCard[6];
        /// <summary>
        /// Read by DoesMoveCapture when a neighbouring cell's OriginalOwner is not this AI.
        /// </summary>
        public GameCard[] EnemyDeck = new GameCard[6];
        public int AiPlayerNumber;
        /// <summary>
        /// Cursor position last reported by SetCursor; while in the hand Cursor_Y is the hand slot,
        /// on the board the pair is the cell.
        /// </summary>
        public int Cursor_X, Cursor_Y;
        /// <summary>
        /// MoveDecided switches MakeAiMove between searching for a move and stepping the cursor
        /// toward it.
        /// </summary>
        public bool CursorInHand, MoveDecided;
        /// <summary>
        /// Target of the decided move: the hand slot and the board cell.
        /// </summary>
        public int MoveDestCard, MoveDestX, MoveDestY;

        public enum AI_PERSONALITIES
        {
            AI_CAPTURE,
            AI_TECHNICAL,
            AI_JACK
        }

        /// <summary>
        /// Cast to int to index AiScoreTable, so the enum order must match the table rows.
        /// </summary>
        public AI_PERSONALITIES AiPersonality;

        /// <summary>
        /// Environment.TickCount of the last decision or emitted step, used to space steps at least
        /// 550 ms apart.
        /// </summary>
        public int LastMoveTime;

        #region "ai scoring table"
        /// <summary>
        /// Per-personality weights; CalculateMoveScore multiplies CardCapture by the capture count.
        /// </summary>
        public struct AiScoreData
        {
            public int CardCapture, CardCombo, Elemental;

            public AiScoreData(int CardCapture, int CardCombo, int Elemental)
            {
                this.CardCapture = CardCapture;
                this.CardCombo = CardCombo;
                this.Elemental = Elemental;
            }
        }

        /// <summary>
        /// Rows follow AI_PERSONALITIES order: capture, technical, jack. For example, a technical
        /// AI whose card beats two neighbours scores 15 * 2 = 30, while a capture AI scores 5 * 2 =
        /// 10 for the same move.
        /// </summary>
        public static readonly AiScoreData[] AiScoreTable = new AiScoreData[3]{
        new AiScoreData(5, 10, 2),
        new AiScoreData(15, 10, 2),
        new AiScoreData(10, 10, 2)
        };
        #endregion

        #region "ai names"
        /// <summary>
        /// The declared size must equal the number of initializers, 44; SetAiName can pick any of
        /// them.
        /// </summary>
        public static readonly string[] AiNames = new string[44] {
        "AI_Bert",
        "AI_Rancid",
        "AI_Tommy",
        "AI_Elin",
        "AI_Vicky",
        "AI_Alex",
        "AI_Dave",
        "AI_Paul",
        "AI_Swag",
        "AI_Jazz",
        "AI_Zephyrus",
        "AI_Trogdor",
        "AI_Vimes",
        "AI_Scranner",
        "AI_StrongArm",
        "AI_Destructor",
        "AI_Terminator",
        "AI_Tegid",
        "AI_SilverHand",
        "AI_Cyan",
        "AI_Meldryn",
        "AI_Lyd",
        "AI_Goewyn",
        "AI_Ollathir",
        "AI_Llew",
        "AI_Rufus",
        "AI_Nobby",
        "AI_Colon",
        "AI_Carrot",
        "AI_Agnua",
        "AI_Cheri",
        "AI_Dibbler",
        "AI_Picard",
        "AI_Riker",
        "AI_Data",
        "AI_Sousuke",
        "AI_Kaname",
        "AI_Teletha",
        "AI_Vincent",
        "AI_Katrine",
        "AI_Maria",
        "AI_Trine",
        "AI_Mir",
        "AI_Edward"
    };
        #endregion

        public string AiName = "AI";
        /// <summary>
        /// Array.Clone gives the AI its own arrays, so swapping which element sits in a slot stays
        /// local. GameCard is a reference type (it is compared with null), so the card objects
        /// themselves are still shared with the caller.
        /// </summary>
        public void SetCardAndBoard(GameCard[] AiDeck_, GameCard[] EnemyDeck_, BoardCell[,] GameBoard, int AiPlayerNum)
        {
            this.BoardState = (BoardCell[,])GameBoard.Clone();
            this.AiDeck = (GameCard[])AiDeck_.Clone();
            this.EnemyDeck = (GameCard[])EnemyDeck_.Clone();
            this.AiPlayerNumber = AiPlayerNum;
        }
        public void SetAiName()
        {
            // Random.Next excludes its upper bound, so every index from 0 to 43 can come up.
            AiName = AiNames[SystemVars.g_RandomGenerator.Next(0, AiNames.Count<string>())];
        }
        public string GetAiName()
        {
            return AiName;
        }
        public void SetCursor(int x, int y, bool InHand)
        {
            Cursor_X = x;
            Cursor_Y = y;
            CursorInHand = InHand;
        }
        /// <summary>
        /// Returns one input action per call. The first call after a placement searches and returns
        /// ACTION_NULL. Later calls, at most one every 550 ms, steer the cursor and press button
        /// one: first to pick the card, then again to drop it on the cell.
        /// </summary>
        public INPUT_ACTIONS MakeAiMove()
        {
            int BestCard = 0, BestX = 0, BestY = 0;
            // BestScore starts at -1, so any empty cell (score 0 or more) wins and an occupied
            // cell at -100000 never does; with no card in hand or every cell occupied, the move
            // stays slot 0 at (0, 0).
            int BestScore = -1, TempScore = 0;
            if (MoveDecided == false)
            {
                //go through all cards
                for (int i = 0; i < 6; i++)
                {
                    if (AiDeck[i].InHand == true)
                    {
                        //go through all targets
                        for (int x = 0; x < CardGame.BOARD_WIDTH; x++)
                        {
                            for (int y = 0; y < CardGame.BOARD_HEIGHT; y++)
                            {
                                //calculate move score
                                TempScore = CalculateMoveScore(i, x, y);
                                //check to see if it is the best move
                                if (TempScore > BestScore)
                                {
                                    // Strict greater-than keeps the first best move found, so ties
                                    // go to the lowest slot, then lowest x, then lowest y; for
                                    // slot 0, equal scores at (1,0) and (0,2) resolve to (0,2).
                                    BestCard = i;
                                    BestX = x;
                                    BestY = y;
                                    BestScore = TempScore;
                                }
                            }
                        }
                    }
                }
                MoveDestCard = BestCard;
                MoveDestX = BestX;
                MoveDestY = BestY;
                MoveDecided = true;
                // Starting the pace timer here puts the first cursor step at least 550 ms after
                // the decision.
                LastMoveTime = Environment.TickCount;
            }
            else
            {
                //controlled pace
                if (Environment.TickCount - LastMoveTime < 550)
                {
                    // Too soon since the last step, so nothing is sent this frame and the timer is
                    // left alone.
                    return INPUT_ACTIONS.ACTION_NULL;
                }
                else
                {
                    LastMoveTime = Environment.TickCount;
                }

                // In the hand only the vertical position matters, because Cursor_Y is compared
                // with the hand slot.
                if (CursorInHand == true)
                {
                    if (Cursor_Y != MoveDestCard)
                    {
                        // A larger slot index lies further down, so reaching a smaller one takes
                        // ACTION_UP.
                        if(Cursor_Y > MoveDestCard)
                            return INPUT_ACTIONS.ACTION_UP;
                        else
                            return INPUT_ACTIONS.ACTION_DOWN;
                    }
                    else
                    {
                        // Button one on the right slot selects the card; this press repeats on
                        // each paced call until SetCursor reports InHand false.
                        return INPUT_ACTIONS.ACTION_BUTTON_ONE;
                    }
                }
                else
                {
                    // On the board the cursor is aligned on x first, then on y, one cell per call;
                    // from (0,0) to (2,1) the steps are RIGHT, RIGHT, DOWN, then the button.
                    if (Cursor_X != MoveDestX)
                    {
                        if (Cursor_X > MoveDestX)
                            return INPUT_ACTIONS.ACTION_LEFT;
                        else
                            return INPUT_ACTIONS.ACTION_RIGHT;
                    }
                    else if (Cursor_Y != MoveDestY)
                    {
                        if (Cursor_Y > MoveDestY)
                            return INPUT_ACTIONS.ACTION_UP;
                        else
                            return INPUT_ACTIONS.ACTION_DOWN;
                    }
                    else
                    {
                        // Clearing MoveDecided before the final press makes the next call search
                        // the stored BoardState again, so it needs the updated board by then.
                        MoveDecided = false;
                        return INPUT_ACTIONS.ACTION_BUTTON_ONE;
                    }
                }

            }
            // Reached only by the deciding call, so a decision frame sends no input.
            return INPUT_ACTIONS.ACTION_NULL;
        }
        /// <summary>
        /// Scores placing hand slot CardID at (BoardX, BoardY): -100000 for an occupied cell,
        /// otherwise the personality's CardCapture weight times the number of captures.
        /// </summary>
        public int CalculateMoveScore(int CardID, int BoardX, int BoardY)
        {
            int score = 0;

            //occupied cells are not valid moves
            if (BoardState[BoardX, BoardY].CardID != -1)
                return -100000;

            #region "scoring"
            //capture scoring
            score += AiScoreTable[(int)AiPersonality].CardCapture * DoesMoveCapture(CardID, BoardX, BoardY);

            #endregion

            return score;
        }
        /// <summary>
        /// Counts neighbours that are occupied, not owned by this AI, and have a lower facing edge
        /// than the placed card; equal values do not count.
        /// </summary>
        public int DoesMoveCapture(int CardID, int x, int y)
        {
            GameCard AiCard = null;
            GameCard EnemyCard = null;
            int captures = 0;

            // CardID is a slot in AiDeck, so the placed card is always one of the AI's own.
            AiCard = AiDeck[CardID]; //get card

            #region "check proposed cell"
            //check cell on the left
            if (x > 0)
            {
                // CardID -1 marks an empty cell; the board's CardID indexes the deck of the
                // player who placed the card.
                if (BoardState[x - 1, y].Owner != AiPlayerNumber && BoardState[x - 1, y].CardID != -1)
                {
                    //get enemy card
                    EnemyCard = (BoardState[x - 1, y].OriginalOwner == AiPlayerNumber ? AiDeck : EnemyDeck)[BoardState[x - 1, y].CardID];
                    // A null entry in the looked-up deck counts as no capture.
                    if (EnemyCard != null)
                    {
                        //check west value
                        if (AiCard.WestValue > EnemyCard.EastValue)
                        {
                            //capture found
                            captures++;
                        }
                    }
                }
            }
            //check cell on the right
            if (x < 3)
            {
                // The right-hand check stops below x = 3 because the board is 4 wide; the card's
                // east edge meets the neighbour's west edge.
                if (BoardState[x + 1, y].Owner != AiPlayerNumber && BoardState[x + 1, y].CardID != -1)
                {
                    //get enemy card
                    EnemyCard = (BoardState[x + 1, y].OriginalOwner == AiPlayerNumber ? AiDeck : EnemyDeck)[BoardState[x + 1, y].CardID];
                    if (EnemyCard != null)
                    {
                        //check east value
                        if (AiCard.EastValue > EnemyCard.WestValue)
                        {
                            //capture found
                            captures++;
                        }
                    }
                }
            }
            //check cell above
            if (y > 0)
            {
                // Row 0 is the top, so the cell above is y - 1 and the card's north edge meets
                // that card's south edge.
                if (BoardState[x, y - 1].Owner != AiPlayerNumber && BoardState[x, y - 1].CardID != -1)
                {
                    //get enemy card
                    EnemyCard = (BoardState[x, y - 1].OriginalOwner == AiPlayerNumber ? AiDeck : EnemyDeck)[BoardState[x, y - 1].CardID];
                    if (EnemyCard != null)
                    {
                        //check north value
                        if (AiCard.NorthValue > EnemyCard.SouthValue)
                        {
                            //capture found
                            captures++;
                        }
                    }
                }
            }
            //check cell below
            if (y < 2)
            {
                // The bound y < 2 keeps the check inside the 3 rows.
                if (BoardState[x, y + 1].Owner != AiPlayerNumber && BoardState[x, y + 1].CardID != -1)
                {
                    //get enemy card
                    EnemyCard = (BoardState[x, y + 1].OriginalOwner == AiPlayerNumber ? AiDeck : EnemyDeck)[BoardState[x, y + 1].CardID];
                    if (EnemyCard != null)
                    {
                        //check south value
                        if (AiCard.SouthValue > EnemyCard.NorthValue)
                        {
                            //capture found
                            captures++;
                        }
                    }
                }
            }

            #endregion
            // Ranges from 0 to 4. For example, a card with west 7 beside an enemy with east 5, and
            // north 3 under an enemy with south 3, returns 1, since a tie does not capture.
            return captures;
        }
    }
}
