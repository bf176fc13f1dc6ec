namespace Duodecad
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class LocalLanguage
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal LocalLanguage()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Duodecad.LocalLanguage", typeof(LocalLanguage).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string Bonus
        {
            get { return ResourceManager.GetString("Bonus", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string CardGot
        {
            get { return ResourceManager.GetString("CardGot", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string CardLost
        {
            get { return ResourceManager.GetString("CardLost", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ChooseCards
        {
            get { return ResourceManager.GetString("ChooseCards", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string GameDraw
        {
            get { return ResourceManager.GetString("GameDraw", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string GamePraiseExcellent
        {
            get { return ResourceManager.GetString("GamePraiseExcellent", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string GamePraiseExceptional
        {
            get { return ResourceManager.GetString("GamePraiseExceptional", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string GamePraiseGood
        {
            get { return ResourceManager.GetString("GamePraiseGood", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string GamePraiseGreat
        {
            get { return ResourceManager.GetString("GamePraiseGreat", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string GameWon
        {
            get { return ResourceManager.GetString("GameWon", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string GenericNo
        {
            get { return ResourceManager.GetString("GenericNo", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string GenericYes
        {
            get { return ResourceManager.GetString("GenericYes", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string InfoButton1Continue
        {
            get { return ResourceManager.GetString("InfoButton1Continue", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryArtist
        {
            get { return ResourceManager.GetString("LibraryArtist", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryComplete
        {
            get { return ResourceManager.GetString("LibraryComplete", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryElement
        {
            get { return ResourceManager.GetString("LibraryElement", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryLastSeen
        {
            get { return ResourceManager.GetString("LibraryLastSeen", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryLevel
        {
            get { return ResourceManager.GetString("LibraryLevel", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryName
        {
            get { return ResourceManager.GetString("LibraryName", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryNotSeen
        {
            get { return ResourceManager.GetString("LibraryNotSeen", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryOwned
        {
            get { return ResourceManager.GetString("LibraryOwned", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryPreview
        {
            get { return ResourceManager.GetString("LibraryPreview", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibrarySelect
        {
            get { return ResourceManager.GetString("LibrarySelect", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryStats
        {
            get { return ResourceManager.GetString("LibraryStats", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string LibraryStatsTotal
        {
            get { return ResourceManager.GetString("LibraryStatsTotal", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string Loading
        {
            get { return ResourceManager.GetString("Loading", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuGeneric_Back
        {
            get { return ResourceManager.GetString("MenuGeneric_Back", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuGotoLibrary
        {
            get { return ResourceManager.GetString("MenuGotoLibrary", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuGotoStats
        {
            get { return ResourceManager.GetString("MenuGotoStats", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuMain_CardLib
        {
            get { return ResourceManager.GetString("MenuMain_CardLib", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuMain_Help
        {
            get { return ResourceManager.GetString("MenuMain_Help", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuMain_Options
        {
            get { return ResourceManager.GetString("MenuMain_Options", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuMain_PlayGame
        {
            get { return ResourceManager.GetString("MenuMain_PlayGame", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuMain_ProfileStats
        {
            get { return ResourceManager.GetString("MenuMain_ProfileStats", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuMain_Quit
        {
            get { return ResourceManager.GetString("MenuMain_Quit", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuMain_Shop
        {
            get { return ResourceManager.GetString("MenuMain_Shop", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuNetwork_Host
        {
            get { return ResourceManager.GetString("MenuNetwork_Host", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuNetwork_Join
        {
            get { return ResourceManager.GetString("MenuNetwork_Join", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuNewGame_Live
        {
            get { return ResourceManager.GetString("MenuNewGame_Live", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuNewGame_Local
        {
            get { return ResourceManager.GetString("MenuNewGame_Local", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuNewGame_Local2
        {
            get { return ResourceManager.GetString("MenuNewGame_Local2", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuNewGame_VersusAI
        {
            get { return ResourceManager.GetString("MenuNewGame_VersusAI", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuOptions_ControlOptions
        {
            get { return ResourceManager.GetString("MenuOptions_ControlOptions", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuOptions_GameOptions
        {
            get { return ResourceManager.GetString("MenuOptions_GameOptions", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuOptions_SoundOptions
        {
            get { return ResourceManager.GetString("MenuOptions_SoundOptions", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuProfile_text
        {
            get { return ResourceManager.GetString("MenuProfile_text", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuSignin_Please
        {
            get { return ResourceManager.GetString("MenuSignin_Please", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuSignin_Waiting
        {
            get { return ResourceManager.GetString("MenuSignin_Waiting", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string MenuSignin_Waiting1
        {
            get { return ResourceManager.GetString("MenuSignin_Waiting1", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkActiveGameRules
        {
            get { return ResourceManager.GetString("NetworkActiveGameRules", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkDetails
        {
            get { return ResourceManager.GetString("NetworkDetails", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkFoundGames
        {
            get { return ResourceManager.GetString("NetworkFoundGames", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkGameHost
        {
            get { return ResourceManager.GetString("NetworkGameHost", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkGameTradeRules
        {
            get { return ResourceManager.GetString("NetworkGameTradeRules", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkHasGameStarted
        {
            get { return ResourceManager.GetString("NetworkHasGameStarted", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkMaxCardLevel
        {
            get { return ResourceManager.GetString("NetworkMaxCardLevel", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkNoGames
        {
            get { return ResourceManager.GetString("NetworkNoGames", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkOptionBack
        {
            get { return ResourceManager.GetString("NetworkOptionBack", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkOptionJoin
        {
            get { return ResourceManager.GetString("NetworkOptionJoin", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string NetworkOptionRefresh
        {
            get { return ResourceManager.GetString("NetworkOptionRefresh", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PickCards
        {
            get { return ResourceManager.GetString("PickCards", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PickCards2
        {
            get { return ResourceManager.GetString("PickCards2", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PlayerGuest
        {
            get { return ResourceManager.GetString("PlayerGuest", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PlayerLostCards
        {
            get { return ResourceManager.GetString("PlayerLostCards", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PlayerLostGame
        {
            get { return ResourceManager.GetString("PlayerLostGame", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PlayerWonCards
        {
            get { return ResourceManager.GetString("PlayerWonCards", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PlayerWonGame
        {
            get { return ResourceManager.GetString("PlayerWonGame", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PlayerWonSpecific
        {
            get { return ResourceManager.GetString("PlayerWonSpecific", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string PressA
        {
            get { return ResourceManager.GetString("PressA", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ProfileStatsCardsOwned
        {
            get { return ResourceManager.GetString("ProfileStatsCardsOwned", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ProfileStatsCurrency
        {
            get { return ResourceManager.GetString("ProfileStatsCurrency", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ProfileStatsGamesPlayed
        {
            get { return ResourceManager.GetString("ProfileStatsGamesPlayed", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ProfileStatsGamesWon
        {
            get { return ResourceManager.GetString("ProfileStatsGamesWon", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ProfileStatsName
        {
            get { return ResourceManager.GetString("ProfileStatsName", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string SearchingNetwork
        {
            get { return ResourceManager.GetString("SearchingNetwork", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ShopAvailiableCards
        {
            get { return ResourceManager.GetString("ShopAvailiableCards", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ShopCardCost
        {
            get { return ResourceManager.GetString("ShopCardCost", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ShopCardElement
        {
            get { return ResourceManager.GetString("ShopCardElement", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ShopCardLevel
        {
            get { return ResourceManager.GetString("ShopCardLevel", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ShopCardValues
        {
            get { return ResourceManager.GetString("ShopCardValues", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ShopInfoString
        {
            get { return ResourceManager.GetString("ShopInfoString", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ShopInfoString2
        {
            get { return ResourceManager.GetString("ShopInfoString2", resourceCulture); }
        }

        /// <summary>
        ///   Returns a string
        /// </summary>
        internal static string ShopPurchaseCard
        {
            get { return ResourceManager.GetString("ShopPurchaseCard", resourceCulture); }
        }
    }
}
