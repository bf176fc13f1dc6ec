/*
 * Loads card definitions from binary .crd files into a master list, hands out independent copies
 * of those cards, and sets up a card's 3D object with effects and textures for each mesh.
 * LoadFullDeck has to run before the lookups return anything. For each file it reads a version
 * header, fills a GameCard, appends it to AllCards and then derives the card's border from its
 * model name. GetCardByName, GetCardByID and GetRandomCard all read AllCards and return a Clone,
 * so a caller can move, select or place its copy without changing the master entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using SyvoNia;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Duodecad
{
    public class CardDeck
    {
        /// <summary>
        /// Master list filled by LoadFullDeck. The lookup methods below return clones of these
        /// entries rather than the entries themselves.
        /// </summary>
        public List<GameCard> AllCards = new List<GameCard>();
        public List<GameCard> PlayerDeck = new List<GameCard>();

        /// <summary>
        /// LoadFullDeck replaces this with the relative path CARD_DATA before listing any files, so
        /// this initial value is not the directory it reads.
        /// </summary>
        private String CardsPath = SystemVars.g_RootDirectory + "\\CARD_DATA\\";

        /// <summary>
        /// Loads the named model, then picks an effect, technique and texture by the lower-cased
        /// name for the border and sides meshes, and for gem cards also the gems mesh. For example,
        /// CardRuby gets the metal effect with the gold border texture, plus the sphere-map effect
        /// carrying the ruby texture on the gems. A name with no case here gets only the model load
        /// and the alpha parameter set at the end.
        /// </summary>
        static public void SetCardModel(ref HS_Object3D Obj, String CardModelName)
        {
            Obj.LoadModel("DATA_3D\\" + CardModelName);
            switch (CardModelName.ToLower())
            {
                case "cardiron":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("IronBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("IronBorder"), null);
                    break;
                case "cardamethyst":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetMeshEffect("gems", "HS_SphereMap");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("gems", HS_Textures.GetTexture("GemAmethyst"), null);
                    break;
                case "cardbronze":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("BronzeBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("BronzeBorder"), null);
                    break;
                // Diamond is the only case that puts the sphere-map effect and SphereMap technique
                // on the border and sides instead of the metal effect, and it configures no gems
                // mesh.
                case "carddiamond":
                    Obj.SetMeshEffect("border", "HS_SphereMap");
                    Obj.SetMeshEffectTechnique("border", "SphereMap");

                    Obj.SetMeshEffect("sides", "HS_SphereMap");
                    Obj.SetMeshEffectTechnique("sides", "SphereMap");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("GemDiamond"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("GemDiamond"), null);
                    break;
                case "cardemerald":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetMeshEffect("gems", "HS_SphereMap");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("gems", HS_Textures.GetTexture("GemEmerald"), null);
                    break;
                case "cardgold":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("GoldBorder"), null);
                    break;
                case "cardplatinum":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("PlatinumBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("PlatinumBorder"), null);
                    break;
                case "cardruby":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetMeshEffect("gems", "HS_SphereMap");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("gems", HS_Textures.GetTexture("GemRuby"), null);
                    break;
                case "cardsapphire":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetMeshEffect("gems", "HS_SphereMap");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("GoldBorder"), null);
                    Obj.SetCustomMeshData("gems", HS_Textures.GetTexture("GemSapphire"), null);
                    break;
                case "cardsilver":
                    Obj.SetMeshEffect("border", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("border", "Textured");

                    Obj.SetMeshEffect("sides", "NVIDIA-Metal");
                    Obj.SetMeshEffectTechnique("sides", "Textured");

                    Obj.SetCustomMeshData("border", HS_Textures.GetTexture("SilverBorder"), null);
                    Obj.SetCustomMeshData("sides", HS_Textures.GetTexture("SilverBorder"), null);
                    break;
            }
            // Runs after every branch, including unmatched names, so the gems alpha is set to
            // fully opaque whether or not the case above configured a gems mesh.
            Obj.SetMeshEffectParameter("gems", "gAlphaValue", 1.0f);
           }

        /// <summary>
        /// Maps the text after a model name's first four characters to a border ID, ignoring case.
        /// Any text not listed falls back to IRON, so every loaded card ends up with some border
        /// value.
        /// </summary>
        private CARD_BORDERS BorderStringToBorderID(String BorderString)
        {
            switch (BorderString.ToLower())
            {
                case "iron": return CARD_BORDERS.IRON;
                case "bronze": return CARD_BORDERS.BRONZE;
                case "silver": return CARD_BORDERS.SILVER;
                case "gold": return CARD_BORDERS.GOLD;
                case "platinum": return CARD_BORDERS.PLATINUM;
                case "amethyst": return CARD_BORDERS.AMETHYST;
                case "emerald": return CARD_BORDERS.EMERALD;
                case "sapphire": return CARD_BORDERS.SAPPHIRE;
                case "ruby": return CARD_BORDERS.RUBY;
                case "diamond": return CARD_BORDERS.DIAMOND;
                case "nature": return CARD_BORDERS.NATURE;
                case "mankind": return CARD_BORDERS.MANKIND;
                default: return CARD_BORDERS.IRON;
            }
        }

        /// <summary>
        /// Does a case-insensitive linear search and returns a clone of the first card whose name
        /// matches, or null when nothing matches or no cards are loaded. If cards are loaded, a
        /// null Name throws at ToLower.
        /// </summary>
        public GameCard GetCardByName(String Name)
        {
            if (AllCards.Count<=0)
                return null;

            for (int x = 0; x < AllCards.Count; x++)
                if (AllCards[x].CardName.ToLower() == Name.ToLower())
                    return AllCards[x].Clone();

            return null;
        }

        public int GetTotalCards()
        {
            return AllCards.Count;
        }

        /// <summary>
        /// n is a position in AllCards, which follows load order, not a value stored in the card.
        /// An index outside 0 to Count-1 returns null instead of throwing.
        /// </summary>
        public GameCard GetCardByID(int n)
        {
            if (n<0 || n>=AllCards.Count)
                return null;
            return AllCards[n].Clone();
        }

        public GameCard GetRandomCard()
        {
            if (AllCards.Count <= 0)
                return null;
            // Next(Count) yields 0 to Count-1, so with 12 cards any index from 0 to 11 can come
            // back, and the same card can be drawn again on later calls.
            return AllCards[SystemVars.g_RandomGenerator.Next(AllCards.Count)].Clone();
        }

        /// <summary>
        /// Appends to AllCards without clearing it, so calling this twice puts every card in the
        /// list twice.
        /// </summary>
        public void LoadFullDeck()
        {
            try
            {
                CardsPath = "CARD_DATA";

                // A relative path resolves against the process working directory. GetFiles does
                // not guarantee the order of the paths it returns, and that order becomes the card
                // order in AllCards and so the numbering GetCardByID uses.
                ICollection<string> files = Directory.GetFiles(CardsPath);
                foreach (string filepath in files)
                {
                    // This is a substring test, so any path containing .crd anywhere is opened,
                    // not only names that end with that extension.
                    if (filepath.Contains(".crd"))
                    {
                        using FileStream ReadingFile = File.Open(filepath, FileMode.Open, FileAccess.Read);
                        using BinaryReader FileReader = UtilityFunctions.CreateSafeBinaryReader(ReadingFile);

                        // The leading Int32 version selects the record layout. The fields are then
                        // read in the fixed order below, with strings as BinaryReader
                        // length-prefixed strings and numbers as little-endian Int32 values.
                        Int32 Ver = FileReader.ReadInt32();
                        GameCard TmpCard;

                        switch (Ver)
                        {
                            // Version 1 records carry no artist, so those cards keep the default
                            // Artist of Undefined.
                            case 1:
                                TmpCard = new GameCard();
                                TmpCard.CardName = FileReader.ReadString();
                                TmpCard.CardTexture = FileReader.ReadString();
                                // The raw integer is cast without a range check, so a value
                                // outside CARD_ELEMENTS is stored as it is.
                                TmpCard.CardElement = (CARD_ELEMENTS)FileReader.ReadInt32();
                                TmpCard.CardModel = FileReader.ReadString();
                                TmpCard.NorthValue = FileReader.ReadInt32();
                                TmpCard.EastValue = FileReader.ReadInt32();
                                TmpCard.SouthValue = FileReader.ReadInt32();
                                TmpCard.WestValue = FileReader.ReadInt32();

                                // The card is added before its border is set below. Because the
                                // list holds the same object, that later assignment still reaches
                                // the listed entry.
                                AllCards.Add(TmpCard);

                                FileReader.Close();
                                ReadingFile.Close();
                                break;
                            // Version 2 uses the version 1 layout with the artist string appended
                            // at the end.
                            case 2:
                                TmpCard = new GameCard();
                                TmpCard.CardName = FileReader.ReadString();
                                TmpCard.CardTexture = FileReader.ReadString();
                                TmpCard.CardElement = (CARD_ELEMENTS)FileReader.ReadInt32();
                                TmpCard.CardModel = FileReader.ReadString();
                                TmpCard.NorthValue = FileReader.ReadInt32();
                                TmpCard.EastValue = FileReader.ReadInt32();
                                TmpCard.SouthValue = FileReader.ReadInt32();
                                TmpCard.WestValue = FileReader.ReadInt32();
                                TmpCard.Artist = FileReader.ReadString();

                                AllCards.Add(TmpCard);

                                FileReader.Close();
                                ReadingFile.Close();
                                break;
                            // Unknown versions are skipped. The continue resumes the foreach,
                            // which also keeps the border step below from running on an unassigned
                            // TmpCard.
                            default:
                                FileReader.Close();
                                ReadingFile.Close();
                                continue;
                        }
                        // Drops the first four characters of the model name, so CardGold becomes
                        // Gold and maps to GOLD. A model string shorter than four characters
                        // throws here, and the catch below then abandons all the remaining files.
                        String CardModelType = (TmpCard.CardModel).Substring(4);
                        TmpCard.CardBorder = BorderStringToBorderID(CardModelType);
                    }
                    
                }
            }
            catch (Exception LoadExcep)
            {
                // Any exception ends the whole load. Cards read before it stay in AllCards, and
                // the message is shown by setting the blocking dialog flags.
                SystemVars.g_DialogText = "Unexpected Error\n" + LoadExcep.Message;
                SystemVars.g_BlockingDialogShow = true;
            }
        }
    }

    public class GameCard
    {
        public String CardName = "No Name";
        public String CardTexture = "";
        public CARD_ELEMENTS CardElement;
        public String CardModel = "";
        public CARD_BORDERS CardBorder;
        public CardGame.CARD_TRANSIT_STATE CardTransitState = CardGame.CARD_TRANSIT_STATE.TRANSIT_COMPLETE;

        /// <summary>
        /// Each GameCard builds its own 3D object from Game1's graphics device and content manager
        /// when it is constructed. Game1.graphics therefore has to be set before any card is
        /// created, including the cards LoadFullDeck creates.
        /// </summary>
        public HS_Object3D CardBaseModel = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);

        public Int32 NorthValue;
        public Int32 EastValue;
        public Int32 SouthValue;
        public Int32 WestValue;

        public Texture2D CardTopTexture = null;

        public bool InHand = true;

        public Int32 nBoardCellX = -1;
        public Int32 nBoardCellY = -1;

        public bool Selected = false;

        public String Artist = "Undefined";

        /// <summary>
        /// Copies the definition and placement fields but gives the copy a new 3D object, with no
        /// model loaded on it here, and a null top texture, so its model has to be set up again,
        /// for example with SetCardModel. CardTransitState is not copied and stays at
        /// TRANSIT_COMPLETE.
        /// </summary>
        internal GameCard Clone()
        {
            GameCard NewCard = new GameCard();

            NewCard.CardName = this.CardName;
            NewCard.CardElement = this.CardElement;
            NewCard.CardBorder = this.CardBorder;
            NewCard.CardTexture = this.CardTexture;
            NewCard.CardModel = this.CardModel;
            
            NewCard.NorthValue = this.NorthValue;
            NewCard.EastValue = this.EastValue;
            NewCard.SouthValue = this.SouthValue;
            NewCard.WestValue = this.WestValue;

            NewCard.CardBaseModel = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);
            NewCard.CardTopTexture = null;

            NewCard.InHand = this.InHand;

            NewCard.nBoardCellX = this.nBoardCellX;
            NewCard.nBoardCellY = this.nBoardCellY;

            NewCard.Selected = this.Selected;
            NewCard.Artist = this.Artist;

            return NewCard;

        }

    }
}
