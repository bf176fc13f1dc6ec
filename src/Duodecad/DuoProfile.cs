/*
 * Keeps one player's profile and reads and writes it as binary files in the "Duodecad" storage
 * container. The profile holds owned and seen cards, game statistics, currency, prize countdowns,
 * display and audio settings, preferred rules and custom six-card decks. SaveProfile writes a main
 * file in a fixed field order, plus a second file named by the path with "cdeck.bin" appended that
 * holds the custom decks. LoadProfile reads both back in the same order, so the two methods must
 * change together. Its SetSettings flag decides whether the stored settings are also pushed into
 * the global SystemVars. Cards are matched by CardName throughout, and loaded decks are rebuilt
 * from cards looked up in the global main card deck.
 */
using System;
using System.IO;

using Duodecad;
using SyvoNia;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;

namespace Duodecad
{
   /// <summary>
   /// A profile entry for a card: the game card data plus the owner it was last seen with. Only
   /// CardName and LastSeenOwner go to and from the save file.
   /// </summary>
   public class ProfileGameCard : GameCard
   {
       /// <summary>
       /// Starts as the localized not-seen label, and GetLastSeenOwner returns the same label for
       /// unknown names, so an unseen card and an unknown name read alike.
       /// </summary>
       public string LastSeenOwner = LocalLanguage.LibraryNotSeen;

       /// <summary>
       /// Copies the card's display and play fields from Source. LastSeenOwner is left untouched,
       /// so a fresh copy keeps the not-seen label.
       /// </summary>
       public void CopyFromGameCard(GameCard Source)
       {
           this.Artist = Source.Artist;
           this.CardBaseModel = Source.CardBaseModel;
           this.CardBorder = Source.CardBorder;
           this.CardElement = Source.CardElement;
           this.CardModel = Source.CardModel;
           this.CardName = Source.CardName;
           this.CardTexture = Source.CardTexture;
           this.CardTopTexture = Source.CardTopTexture;
           this.CardTransitState = Source.CardTransitState;
           this.InHand = Source.InHand;
           this.NorthValue = Source.NorthValue;
           this.EastValue = Source.EastValue;
           this.SouthValue = Source.SouthValue;
           this.WestValue = Source.WestValue;
       }
   }

   /// <summary>
   /// A named custom deck of exactly six slots, filled front to back. Empty slots are null.
   /// </summary>
   public class CustomDeckInfo
   {
       private string Name;
       private GameCard[] DeckCards;

       /// <summary>
       /// New decks start named "New Deck" with six empty slots. UpdateCustomCardDeck matches decks
       /// by name, so two decks still carrying this default name would replace each other there.
       /// </summary>
       public CustomDeckInfo()
       {
           Name = "New Deck";
           DeckCards = new GameCard[6];
           ClearDeck();
       }

       public string GetDeckName()
       {
           return Name;
       }
       /// <summary>
       /// Returns false if any slot is empty, or if the deck uses more copies of a name than the
       /// profile owns. The first loop tallies copies per name and the second compares each tally
       /// with GetCardCount. Example: two slots named A against a profile owning one A gives 1 &lt;
       /// 2, so the result is false.
       /// </summary>
       public bool IsDeckComplete(DuoProfile player_prof)
       {
           System.Collections.Generic.Dictionary<string, int> Cards = new System.Collections.Generic.Dictionary<string, int>();

           for (int i = 0; i < DeckCards.Length; i++)
           {
               if (DeckCards[i] == null)
               {
                   return false;
               }
               if (Cards.ContainsKey(DeckCards[i].CardName))
               {
                   Cards[DeckCards[i].CardName] += 1;
               }
               else
               {
                   Cards.Add(DeckCards[i].CardName, 1);
               }
           }
           for (int i = 0; i < DeckCards.Length; i++)
           {
               // A name used in several slots is checked once per slot, with the same result each
               // time.
               if (player_prof.GetCardCount(DeckCards[i].CardName) < Cards[DeckCards[i].CardName])
               {
                   return false;
               }
           }

           return true;
       }
       public void SetDeckName(string NewName)
       {
           Name = NewName;
       }

       /// <summary>
       /// Empties all six slots. The array length is fixed at 6 by the constructor.
       /// </summary>
       public void ClearDeck()
       {
           for (int i = 0; i < 6; i++)
           {
               DeckCards[i] = null;
           }
       }

       /// <summary>
       /// Returns "empty slot" for a null slot, and SaveProfile writes that text as the slot's name
       /// in the deck file. An index outside 0 to 5 throws from the array access.
       /// </summary>
       public string GetCardName(int index)
       {
           if (DeckCards[index] == null)
           {
               return "empty slot";
           }

           return DeckCards[index].CardName;
       }

       /// <summary>
       /// Stores a clone in the first empty slot, so the deck never shares the caller's card
       /// object. A null card or a full deck leaves the deck unchanged.
       /// </summary>
       public void AddCardToDeck(GameCard card)
       {
           if (card == null)
           {
               return;
           }

           for (int i = 0; i < 6; i++)
           {
               if (DeckCards[i] == null && card != null)
               {
                   DeckCards[i] = card.Clone();
                   break;
               }
           }
       }
       /// <summary>
       /// Removes the card at index and shifts the later cards down so the filled slots stay
       /// contiguous. Example: removing index 2 from A,B,C,D,E,F gives A,B,D,E,F,empty. An already
       /// empty slot at index leaves the deck as it is.
       /// </summary>
       public void RemoveCardFromDeck(int index)
       {
           if (DeckCards[index] != null)
           {
               if (index < 5)
               {
                   for (int i = index; i < 5; i++)
                   {
                       DeckCards[i] = DeckCards[i + 1];
                   }
               }
               // After the shift, slot 5 still holds the card that was copied into slot 4, or the
               // removed card itself when index is 5, so it is cleared in both cases.
               DeckCards[5] = null;
           }
       }

   }

    /// <summary>
    /// Every persisted value lives in fields that SaveProfile writes and LoadProfile reads at
    /// matching positions. A new saved field needs a write and a read at the same place in both
    /// methods.
    /// </summary>
    public class DuoProfile
    {
        /// <summary>
        /// Owned cards, with one entry per copy, so duplicates count as several copies. The list is
        /// re-sorted by name after each StorePlayerCard.
        /// </summary>
        System.Collections.Generic.List<ProfileGameCard> PlayerOwnedCards = new System.Collections.Generic.List<ProfileGameCard>();
        /// <summary>
        /// Cards the player has encountered. StorePlayerSeenCard adds at most one entry per name
        /// and keeps the list sorted by name.
        /// </summary>
        System.Collections.Generic.List<ProfileGameCard> PlayerSeenCards = new System.Collections.Generic.List<ProfileGameCard>();

        /// <summary>
        /// Written first in the main file. LoadProfile treats any other value as incompatible and
        /// resets the profile instead of reading on.
        /// </summary>
        private const int SAVE_FILE_VER = 8;

        private int GamesPlayed;
        private int GamesWon;
        private int GamesDrawn;
        private string GamerName = "";
        private int Currency;

        //Preformance vars.
        public const int GAMES_FOR_LEVEL_8_PRIZE = 20;
        /// <summary>
        /// Decremented by PlayerPlayedGame, while the level 9 and 10 counters are decremented by
        /// PlayerWonGame. Nothing in this class resets these counters or stops them at zero.
        /// Example: from 20, this counter reaches 0 after 20 played games.
        /// </summary>
        public int GamesTillLevel8Prize = GAMES_FOR_LEVEL_8_PRIZE;
        public const int GAMES_FOR_LEVEL_9_PRIZE = 20;
        public int GamesTillLevel9Prize = GAMES_FOR_LEVEL_9_PRIZE;
        public const int GAMES_FOR_LEVEL_10_PRIZE = 50;
        public int GamesTillLevel10Prize = GAMES_FOR_LEVEL_10_PRIZE;

        private float PlayerRating = 0;

        public bool FirstRun = true;
        private bool UseBigFonts;
        private bool UseSimpleFonts;

        private GameRules RulesSettings = new GameRules();
        /// <summary>
        /// Both volumes default to 100, but SaveProfile overwrites them from SystemVars before
        /// writing, and the SFX value becomes 1 or 0.
        /// </summary>
        private float MusicVolume = 100, SFXVolume = 100;
        public bool NetPlayer;
        public bool NeedGraphicsSet = true;

        private float MenuBrightness = 1.0f;

        private bool UseBloom = true;

        /// <summary>
        /// Custom decks, matched by name in UpdateCustomCardDeck. LoadProfile replaces the whole
        /// list from the deck file.
        /// </summary>
        System.Collections.Generic.List<CustomDeckInfo> CustomCardDecks = new System.Collections.Generic.List<CustomDeckInfo>();

        public int GetCustomDeckCount()
        {
            if(CustomCardDecks != null)
                return CustomCardDecks.Count;
            return 0;
        }
        /// <summary>
        /// Returns null instead of throwing for an index outside the list, or when the list is
        /// null.
        /// </summary>
        public CustomDeckInfo GetCustomCardDeck(int index)
        {
            if (CustomCardDecks != null)
            {
                if (index >= 0 && index < CustomCardDecks.Count)
                    return CustomCardDecks[index];
                else
                    return null;
            }
            return null;
        }
        /// <summary>
        /// An out-of-range index is ignored, and any exception is swallowed.
        /// </summary>
        public void RemoveCustomCardDeck(int index)
        {
            if (CustomCardDecks != null)
            {
                try
                {
                    if (index >= 0 && index < CustomCardDecks.Count)
                    {
                        CustomCardDecks.RemoveAt(index);
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Replaces the first deck with the same name (exact, case-sensitive) or appends the deck
        /// if none matches; a null list is created first. The caller's object is stored by
        /// reference, so later edits to it change the stored deck. Exceptions are swallowed.
        /// </summary>
        public void UpdateCustomCardDeck(CustomDeckInfo CustomDeck)
        {
            try
            {
                if (CustomCardDecks != null)
                {
                    bool Updated = false;

                    for (int i = 0; i < CustomCardDecks.Count; i++)
                    {
                        if (CustomCardDecks[i].GetDeckName() == CustomDeck.GetDeckName())
                        {
                            CustomCardDecks[i] = CustomDeck;
                            Updated = true;
                            break;
                        }
                    }

                    if (!Updated)
                    {
                        CustomCardDecks.Add(CustomDeck);
                    }
                }
                else
                {
                    CustomCardDecks = new System.Collections.Generic.List<CustomDeckInfo>();
                    CustomCardDecks.Add(CustomDeck);
                }
            }
            catch
            {
            }
        }

        public float GetMenuBrightness()
        {
            return MenuBrightness;
        }
        public void SetMenuBrightness(float brightness)
        {
            MenuBrightness = brightness;
        }

        public bool GetFontsSetting()
        {
            return UseBigFonts;
        }
        public void SetFontsSetting(bool UseBig)
        {
            UseBigFonts = UseBig;
        }
        public bool GetSimpleFontsSetting()
        {
            return UseSimpleFonts;
        }
        public void SetSimpleFontsSetting(bool UseSimple)
        {
            UseSimpleFonts = UseSimple;
        }
        public bool GetBloomSetting()
        {
            return UseBloom;
        }
        public void SetBloomSetting(bool UseBloom_)
        {
            UseBloom = UseBloom_;
        }

        public int GetGamesDrawn()
        {
            return GamesDrawn;
        }
        public GameRules GetRulesPrefrence()
        {
            return RulesSettings;
        }
        public float GetMusicVolume()
        {
            return MusicVolume;
        }
        public float GetSFXVolume()
        {
            return SFXVolume;
        }
        public void SetRulesPrefrence(GameRules Rules)
        {
            RulesSettings = Rules;
        }
        public void SetMusicVolume(float vol)
        {
            MusicVolume = vol;
        }
        public void SetSFXVolume(float vol)
        {
            SFXVolume = vol;
        }

        public float GetPlayerRating()
        {
            return PlayerRating;
        }
        public int GetGamesWon()
        {
            return GamesWon;
        }
        public int GetGamesPlayed()
        {
            return GamesPlayed;
        }

        /// <summary>
        /// The modifier may be negative, and no bounds are applied to the rating.
        /// </summary>
        public void ModPlayerRating(float modifier)
        {
            PlayerRating += modifier;
        }
        public void PlayerDrewGame()
        {
            GamesDrawn++;
        }
        public void PlayerPlayedGame()
        {
            GamesPlayed++;

            GamesTillLevel8Prize--;
        }
        /// <summary>
        /// GamesPlayed rises only in PlayerPlayedGame, so a win counts as a played game only if
        /// that method is also called.
        /// </summary>
        public void PlayerWonGame()
        {
            GamesWon++;

            GamesTillLevel9Prize--;
            GamesTillLevel10Prize--;
        }

        public string GetGamerTag()
        {
            return GamerName;
        }
        /// <summary>
        /// Resets the gamer tag and the owned, seen and deck lists. Counters, currency, prize
        /// countdowns and settings keep their current values.
        /// </summary>
        public void NewProfile(string PlayerName)
        {
            GamerName = PlayerName;
            PlayerOwnedCards = new System.Collections.Generic.List<ProfileGameCard>();
            PlayerSeenCards = new System.Collections.Generic.List<ProfileGameCard>();
            CustomCardDecks = new System.Collections.Generic.List<CustomDeckInfo>();
        }

        /// <summary>
        /// The path is checked and deleted through the opened container.
        /// </summary>
        public void KillProfile(string Path, StorageDevice StorageDevice)
        {
            // Deletes only the file at Path, and a missing file is a no-op. The container is
            // disposed on both paths.
            StorageContainer dc = HS_Utilities.OpenContainer(StorageDevice, "Duodecad");

            if (!dc.FileExists(Path))
            {
                dc.Dispose();
                return;
            }

            dc.DeleteFile(Path);
            dc.Dispose();
        }

        /// <summary>
        /// Reads the main file at Path, then the deck file at Path plus "cdeck.bin". A missing main
        /// file returns with no change. A version mismatch shows a blocking dialog and resets the
        /// profile through NewProfile, which uses NewProfileFailsafeName as the gamer tag.
        /// </summary>
        public void LoadProfile(string Path, string NewProfileFailsafeName, StorageDevice StorageDevice, bool SetSettings)
        {
            System.IO.Stream stream = null;
            System.IO.BinaryReader reader = null;
            StorageContainer dc = null;

            try
            {
                dc = HS_Utilities.OpenContainer(StorageDevice, "Duodecad");
                
                if (!dc.FileExists(Path))
                {
                    dc.Dispose();
                    return;
                }

                stream = dc.OpenFile(Path, FileMode.Open);
                reader = new System.IO.BinaryReader(stream);

                if (stream == null || reader == null)
                {
                    dc.Dispose();
                    return;
                }

                // Cleared first so the file's list replaces the owned cards rather than extending
                // them.
                PlayerOwnedCards.Clear();

                int FileVer = reader.ReadInt32();

                if (FileVer != SAVE_FILE_VER)
                {
                    //Not returning back to the game seen as an alert message takes 
                    //precedence and should be obtained to acknoleged.
                    SystemVars.g_BlockingDialogShow = true;
                    SystemVars.g_DialogText = "Incompatiable Save File Version.\nNew profile created.";
                    NewProfile(NewProfileFailsafeName);
                    reader.Close();
                    stream.Close();
                    dc.Dispose();
                    return;
                }

                //now we read our settings accordingly
                GamerName = reader.ReadString();
                // Values must be read in exactly the order SaveProfile writes them. The format has
                // no field tags, so one mismatch shifts every later value.
                GamesPlayed = reader.ReadInt32();
                GamesWon = reader.ReadInt32();
                GamesDrawn = reader.ReadInt32();
                this.Currency = reader.ReadInt32();
                PlayerRating = reader.ReadSingle();

                // A count-prefixed list of name and last-seen-owner pairs. Only these two fields
                // are restored, and the other card fields keep their defaults.
                int CardCount = reader.ReadInt32();

                for (int i = 0; i < CardCount; i++)
                {
                    ProfileGameCard ThisCard = new ProfileGameCard();
                    ThisCard.CardName = reader.ReadString();
                    ThisCard.LastSeenOwner = reader.ReadString();
                    PlayerOwnedCards.Add(ThisCard);
                }

                //Now read the settings in.
                bool GameRule_Brothers = reader.ReadBoolean();
                // The rules are read into locals even when SetSettings is false, so the stream
                // still advances past them to the volume fields.
                bool GameRule_Bully = reader.ReadBoolean();
                bool GameRule_Combo = reader.ReadBoolean();
                bool GameRule_Elemental = reader.ReadBoolean();
                bool GameRule_Lucky12 = reader.ReadBoolean();
                bool GameRule_Open = reader.ReadBoolean();
                bool GameRule_Plus = reader.ReadBoolean();
                bool GameRule_Same = reader.ReadBoolean();
                bool GameRule_TradeAll = reader.ReadBoolean();
                bool GameRule_TradeDifference = reader.ReadBoolean();
                bool GameRule_TradeDirect = reader.ReadBoolean();
                bool GameRule_TradeNone = reader.ReadBoolean();
                bool GameRule_TradeOne = reader.ReadBoolean();
                bool GameRule_TradeRandom = reader.ReadBoolean();
                MusicVolume = reader.ReadSingle();
                SFXVolume = reader.ReadSingle();

                // The seen cards in the file are appended to the current seen list.
                CardCount = reader.ReadInt32();

                for (int i = 0; i < CardCount; i++)
                {
                    ProfileGameCard ThisCard = new ProfileGameCard();
                    ThisCard.CardName = reader.ReadString();
                    ThisCard.LastSeenOwner = reader.ReadString();
                    PlayerSeenCards.Add(ThisCard);
                }

                FirstRun = reader.ReadBoolean();
                GamesTillLevel8Prize = reader.ReadInt32();
                GamesTillLevel9Prize = reader.ReadInt32();
                GamesTillLevel10Prize = reader.ReadInt32();

                UseBloom = reader.ReadBoolean();//bloom
                UseBigFonts = reader.ReadBoolean();//fonts
                MenuBrightness = reader.ReadSingle();//brightness
                UseSimpleFonts = reader.ReadBoolean();//fonts
                NeedGraphicsSet = reader.ReadBoolean();

                // The profile's own fields are set either way. SetSettings additionally pushes
                // them into SystemVars and the rules object.
                if (SetSettings)
                {
                    SystemVars.g_SfxEnabled = true;
                    // Sound effects are only on or off. SaveProfile stores 1 or 0, so a loaded 0
                    // falls below 1 and disables them.
                    if (SFXVolume < 1.0f)
                    {
                        SystemVars.g_SfxEnabled = false;
                    }

                    SystemVars.g_BgmVolume = MusicVolume;
                    SystemVars.g_UseBigFonts = UseBigFonts;
                    SystemVars.g_EnableBloom = UseBloom;
                    SystemVars.g_MenuBrightnessRGB = MenuBrightness;
                    // g_BrightnessEffect must exist before a load with SetSettings true, or this
                    // line throws and the catch block reports the error.
                    SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].SetValue(SystemVars.g_MenuBrightnessRGB);
                    SystemVars.g_UseSimpleFonts = UseSimpleFonts;

                    //load up the rules
                    RulesSettings.GameRule_Brothers = GameRule_Brothers;
                    RulesSettings.GameRule_Bully = GameRule_Bully;
                    RulesSettings.GameRule_Combo = GameRule_Combo;
                    RulesSettings.GameRule_Elemental = GameRule_Elemental;
                    RulesSettings.GameRule_Lucky12 = GameRule_Lucky12;
                    RulesSettings.GameRule_Open = GameRule_Open;
                    RulesSettings.GameRule_Plus = GameRule_Plus;
                    RulesSettings.GameRule_Same = GameRule_Same;
                    RulesSettings.GameRule_TradeAll = GameRule_TradeAll;
                    RulesSettings.GameRule_TradeDifference = GameRule_TradeDifference;
                    RulesSettings.GameRule_TradeDirect = GameRule_TradeDirect;
                    RulesSettings.GameRule_TradeNone = GameRule_TradeNone;
                    RulesSettings.GameRule_TradeOne = GameRule_TradeOne;
                    RulesSettings.GameRule_TradeRandom = GameRule_TradeRandom;
                }

                reader.Close();
                stream.Close();


                //Open the custom deck file.
                stream = dc.OpenFile(Path + "cdeck.bin", FileMode.Open);

                if(stream != null)
                {
                    reader = new System.IO.BinaryReader(stream);

                    // The deck file's version is read, but the loop below does not depend on it.
                    // Each deck is a name followed by six card names.
                    int DiskFileVer = reader.ReadInt32();
                    int DeckCount = reader.ReadInt32();

                    // A new list replaces any decks already in memory.
                    CustomCardDecks = new System.Collections.Generic.List<CustomDeckInfo>();
                    CustomCardDecks.Clear();

                    for (int i = 0; i < DeckCount; i++)
                    {
                        CustomDeckInfo NewDeck = new CustomDeckInfo();
                        NewDeck.SetDeckName(reader.ReadString());
                        // If a lookup returns null, AddCardToDeck skips it, and the next card
                        // found moves into the earlier free slot.
                        NewDeck.AddCardToDeck(SystemVars.g_MainCardDeck.GetCardByName(reader.ReadString()));
                        NewDeck.AddCardToDeck(SystemVars.g_MainCardDeck.GetCardByName(reader.ReadString()));
                        NewDeck.AddCardToDeck(SystemVars.g_MainCardDeck.GetCardByName(reader.ReadString()));
                        NewDeck.AddCardToDeck(SystemVars.g_MainCardDeck.GetCardByName(reader.ReadString()));
                        NewDeck.AddCardToDeck(SystemVars.g_MainCardDeck.GetCardByName(reader.ReadString()));
                        NewDeck.AddCardToDeck(SystemVars.g_MainCardDeck.GetCardByName(reader.ReadString()));

                        CustomCardDecks.Add(NewDeck);
                    }

                    reader.Close();
                    stream.Close();
                }

                dc.Dispose();
            }
            catch (Exception e)
            {
                if(stream != null)
                    stream.Close();
                if(reader != null)
                    reader.Close();
                if(dc != null)
                    dc.Dispose();
                SystemVars.g_DialogText = "ERR.1d: " + e.Message;
                SystemVars.g_BlockingDialogShow = true;
            }

            return;
        }

        /// <summary>
        /// Writes the main file, deleting any existing one first, and then the deck file. A failure
        /// closes what is open and shows a blocking dialog prefixed "ERR.1c".
        /// </summary>
        public void SaveProfile(string FileName, StorageDevice StorageDevice)
        {
            System.IO.Stream stream = null;
            System.IO.BinaryWriter writer = null;
            string Path = "";
            StorageContainer dc = null;

            try
            {
                dc = HS_Utilities.OpenContainer(StorageDevice, "Duodecad");
                
                Path = FileName;

                if (dc.FileExists(Path))
                {
                    dc.DeleteFile(Path);
                }

                stream = dc.CreateFile(Path);
                writer = new System.IO.BinaryWriter(stream);

                if (stream == null || writer == null)
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    dc.Dispose();
                    return;
                }

                // The version comes first so LoadProfile can reject another format before reading
                // anything else.
                writer.Write(SAVE_FILE_VER); //version to read.

                writer.Write(GamerName);
                writer.Write(GamesPlayed);
                writer.Write(GamesWon);
                writer.Write(GamesDrawn);
                writer.Write(this.Currency);
                writer.Write(PlayerRating);
                // The count precedes the pairs so the reader knows how many to read.
                writer.Write(PlayerOwnedCards.Count);

                for (int i = 0; i < PlayerOwnedCards.Count; i++)
                {
                    writer.Write(PlayerOwnedCards[i].CardName);
                    writer.Write(PlayerOwnedCards[i].LastSeenOwner);
                }

                //now write the games settings in.
                writer.Write(RulesSettings.GameRule_Brothers);
                writer.Write(RulesSettings.GameRule_Bully);
                writer.Write(RulesSettings.GameRule_Combo);
                writer.Write(RulesSettings.GameRule_Elemental);
                writer.Write(RulesSettings.GameRule_Lucky12);
                writer.Write(RulesSettings.GameRule_Open);
                writer.Write(RulesSettings.GameRule_Plus);
                writer.Write(RulesSettings.GameRule_Same);
                writer.Write(RulesSettings.GameRule_TradeAll);
                writer.Write(RulesSettings.GameRule_TradeDifference);
                writer.Write(RulesSettings.GameRule_TradeDirect);
                writer.Write(RulesSettings.GameRule_TradeNone);
                writer.Write(RulesSettings.GameRule_TradeOne);
                writer.Write(RulesSettings.GameRule_TradeRandom);

                // The audio values are taken from the live SystemVars before writing, so the saved
                // volumes follow the current game state rather than the profile fields. Sound
                // effects collapse to 1 or 0.
                MusicVolume = SystemVars.g_BgmVolume;
                if (SystemVars.g_SfxEnabled)
                {
                    SFXVolume = 1.0f;
                }
                else
                {
                    SFXVolume = 0.0f;
                }

                writer.Write(MusicVolume);
                writer.Write(SFXVolume);

                writer.Write(PlayerSeenCards.Count);

                for (int i = 0; i < PlayerSeenCards.Count; i++)
                {
                    writer.Write(PlayerSeenCards[i].CardName);
                    writer.Write(PlayerSeenCards[i].LastSeenOwner);
                }

                // These trailing fields end the main file. Adding a field means appending it here
                // and reading it at the same point in LoadProfile.
                writer.Write(FirstRun);
                writer.Write(GamesTillLevel8Prize);
                writer.Write(GamesTillLevel9Prize);
                writer.Write(GamesTillLevel10Prize);

                writer.Write(UseBloom);
                writer.Write(UseBigFonts);
                writer.Write(MenuBrightness);
                writer.Write(UseSimpleFonts);
                writer.Write(NeedGraphicsSet);


                writer.Close();
                stream.Close();

                //Write the custom deck file.
                stream = dc.CreateFile(Path + "cdeck.bin");
                writer = new System.IO.BinaryWriter(stream);

                // The deck file holds version 1, the deck count, then per deck its name and six
                // slot names in slot order, with "empty slot" for empty slots.
                writer.Write(1); //deck file version. incase of increment
                writer.Write(this.CustomCardDecks.Count);
                for (int i = 0; i < CustomCardDecks.Count; i++)
                {
                    writer.Write(CustomCardDecks[i].GetDeckName());
                    writer.Write(CustomCardDecks[i].GetCardName(0));
                    writer.Write(CustomCardDecks[i].GetCardName(1));
                    writer.Write(CustomCardDecks[i].GetCardName(2));
                    writer.Write(CustomCardDecks[i].GetCardName(3));
                    writer.Write(CustomCardDecks[i].GetCardName(4));
                    writer.Write(CustomCardDecks[i].GetCardName(5));
                }

                writer.Close();
                stream.Close();

                dc.Dispose();
            }
            catch (Exception e)
            {
                if (stream != null)
                    stream.Close();
                if (writer != null)
                    writer.Close();
                if (dc != null)
                    dc.Dispose();
                SystemVars.g_DialogText = "ERR.1c: " + e.Message;
                SystemVars.g_BlockingDialogShow = true;
            }
        }

        /// <summary>
        /// Records the card as seen, adds one copy to the owned list and re-sorts by name, so
        /// GetCardFromIndex follows alphabetical order. Duplicates are kept as separate entries.
        /// The card overlay is then told about the new card.
        /// </summary>
        public void StorePlayerCard(GameCard NewCard)
        {
            ProfileGameCard NewProfileCard = new ProfileGameCard();
            NewProfileCard.CopyFromGameCard(NewCard);

            StorePlayerSeenCard(NewCard);

            PlayerOwnedCards.Add(NewProfileCard);
            PlayerOwnedCards.Sort((a, b) => a.CardName.CompareTo(b.CardName));

            SystemVars.g_CardOverlay.AddCard(NewCard.CardName);
        }
        /// <summary>
        /// Adds a card only if no seen entry has exactly this name. With a null list, nothing is
        /// recorded.
        /// </summary>
        public void StorePlayerSeenCard(GameCard NewCard)
        {
            ProfileGameCard NewProfileCard = new ProfileGameCard();
            NewProfileCard.CopyFromGameCard(NewCard);

            if (PlayerSeenCards == null)
            {
                return;
            }

            if (!HaveSeenCard(NewProfileCard.CardName))
            {
                PlayerSeenCards.Add(NewProfileCard);
                PlayerSeenCards.Sort((a, b) => a.CardName.CompareTo(b.CardName));
            }
        }

        /// <summary>
        /// Removes one copy: the first case-insensitive name match. The overlay is notified, with
        /// true as the second argument, before removal. No match does nothing.
        /// </summary>
        public void RemovePlayerCard(string CardName)
        {
            for (int i = 0; i < PlayerOwnedCards.Count; i++)
            {
                if (PlayerOwnedCards[i].CardName.ToLower() == CardName.ToLower())
                {
                    SystemVars.g_CardOverlay.AddCard(PlayerOwnedCards[i].CardName, true);
                    PlayerOwnedCards.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Uses an exact, case-sensitive name match. The string overload below ignores case, so the
        /// two can disagree on names that differ only in case.
        /// </summary>
        public bool DoesPlayerOwnCard(GameCard ThisCard)
        {
            for (int i = 0; i < PlayerOwnedCards.Count; i++)
            {
                if (PlayerOwnedCards[i].CardName == ThisCard.CardName)
                {
                    return true;
                }
            }
            return false;
        }
        public bool DoesPlayerOwnCard(string ThisCard)
        {
            for (int i = 0; i < PlayerOwnedCards.Count; i++)
            {
                if (PlayerOwnedCards[i].CardName.ToLower() == ThisCard.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the owner on every seen entry with this exact name. Unknown names are ignored.
        /// </summary>
        public void SetCardLastSeen(string CardName, string Owner)
        {
            if (PlayerSeenCards == null)
            {
                return;
            }

            for (int i = 0; i < PlayerSeenCards.Count; i++)
            {
                if (PlayerSeenCards[i].CardName == CardName)
                {
                    PlayerSeenCards[i].LastSeenOwner = Owner;
                }
            }
        }

        public bool HaveSeenCard(string CardName)
        {
            for (int i = 0; i < PlayerSeenCards.Count; i++)
            {
                if (PlayerSeenCards[i].CardName == CardName)
                {
                    return true;
                }
            }
            return false;
        }

        public string GetLastSeenOwner(string CardName)
        {
            for (int i = 0; i < PlayerSeenCards.Count; i++)
            {
                if (PlayerSeenCards[i].CardName == CardName)
                {
                    return PlayerSeenCards[i].LastSeenOwner;
                }
            }
            return LocalLanguage.LibraryNotSeen;
        }

        /// <summary>
        /// Counts owned copies by exact name, while the string overload ignores case. Example:
        /// owning A, A, B gives 2 for A.
        /// </summary>
        public int GetCardCount(GameCard ThisCard)
        {
            int Count = 0;
            for (int i = 0; i < PlayerOwnedCards.Count; i++)
            {
                if (PlayerOwnedCards[i].CardName == ThisCard.CardName)
                {
                    Count++;
                }
            }
            return Count;
        }
        public int GetCardCount(string ThisCard)
        {
            int Count = 0;
            for (int i = 0; i < PlayerOwnedCards.Count; i++)
            {
                if (PlayerOwnedCards[i].CardName.ToLower() == ThisCard.ToLower())
                {
                    Count++;
                }
            }
            return Count;
        }
        /// <summary>
        /// Counts distinct names with an exact match, so A, A, B gives 2.
        /// </summary>
        public int GetUniqueCardCount()
        {
            System.Collections.Generic.List<string> UniqueNames = new System.Collections.Generic.List<string>();
            for (int i = 0; i < PlayerOwnedCards.Count; i++)
            {
                if (!UniqueNames.Contains(PlayerOwnedCards[i].CardName))
                {
                    UniqueNames.Add(PlayerOwnedCards[i].CardName);
                }
            }
            return UniqueNames.Count;
        }
        public void ClearOwnedCards()
        {
            if (PlayerOwnedCards != null)
            {
                PlayerOwnedCards.Clear();
            }
        }

        /// <summary>
        /// Indexes the name-sorted owned list and returns null when out of range.
        /// </summary>
        public string GetCardFromIndex(int Index)
        {
            if (Index < 0 || Index >= PlayerOwnedCards.Count)
            {
                return null;
            }
            return PlayerOwnedCards[Index].CardName;
        }
        public int TotalOwnedCards()
        {
            return PlayerOwnedCards.Count;
        }

        public void AddCurrency(int Amount)
        {
            this.Currency += Amount;
        }

        /// <summary>
        /// Subtracts and clamps at zero: 50 minus 80 leaves 0, not -30. AddCurrency applies no
        /// bound.
        /// </summary>
        public void RemoveCurrency(int Amount)
        {
            this.Currency -= Amount;

            if (this.Currency < 0)
            {
                this.Currency = 0;
            }
        }

        public int GetCurrency()
        {
            return this.Currency;
        }
    }

    /// <summary>
    /// Fixed currency amounts for game events and two multipliers. Only GivePlayerCurrency acts on
    /// a profile here, by forwarding to AddCurrency.
    /// </summary>
    public static class Currency
    {
        public static readonly int CAPTURE_WORTH = 20;
        public static readonly int COMBO_WORTH = 200;
        public static readonly int SAME_WORTH = 350;
        public static readonly int PLUS_WORTH = 350;
        public static readonly int LUCKY12_WORTH = 312;

        public static readonly int WinMultiplier = 21;
        public static readonly int LoseMultiplier = 6;

        public static void GivePlayerCurrency(DuoProfile Profile, int Amount)
        {
            Profile.AddCurrency(Amount);
        }
    }
}
