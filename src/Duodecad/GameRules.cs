/*
 * Plain set of public boolean switches for match rules. Only GameRule_TradeNone starts true and
 * all others start false. Nothing here stops more than one trade flag from being set at once.
 */
namespace Duodecad
{
    public class GameRules
    {
        public bool GameRule_TradeNone = true;
        public bool GameRule_TradeOne = false;
        public bool GameRule_TradeDifference = false;
        public bool GameRule_TradeAll = false;
        public bool GameRule_TradeRandom = false;
        public bool GameRule_TradeDirect = false;
        public bool GameRule_Elemental = false;
        public bool GameRule_Combo = false;
        public bool GameRule_Bully = false;
        public bool GameRule_Brothers = false;
        public bool GameRule_Lucky12 = false;
        public bool GameRule_Plus = false;
        public bool GameRule_Same = false;
        public bool GameRule_Open = false;
    }
}
