using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Duodecad
{
    //This is the ruleset applied to the current game
    [Flags]
    public enum GAME_RULES_BIT_FLAGS
    {
        //No rule set applied
        GaneRule_None = 0,
        
        //This rule is a sub rule of the trading rule set
        GameRule_Elemental = 1,
        //This rule will cause 2 or more cards in a row of descending,increasing( or vice versa) values to take over the rest.
        GameRule_Combo = 2,
        //This rule allows weaker cards to beat higher value cards if the element of the encroaching card matches that of the 
        //card on the board
        GameRule_Bully = 4,
        //This rule allows the matching sum of two cards (no matter how they are placed) to end the game
        GameRule_Lucky12 = 8,
        //This rule will cause any matching sum pairs of cards to take capture cards
        GameRule_Plus = 16,
        //This rule allows cards with values matching their own placemat value to be used to flip until the other player matches the pair
        GameRule_Brothers = 32,
        //this rules states that cards with the same score that are touching get special treatment allowing them to
        //take two of their competing pair cards in the same turn
        GameRule_Same = 64,
        //This rule reveals both hands to both players
        GameRule_Open = 128
    };
    /// <summary>
    /// Holds a value with a flag marking whether it has already been matched in a pair.
    /// </summary>
    internal struct PlusRuleHelper
    {
        public int Value;
        public bool Paired;
    };

    //Rules for swapping cards in game
    /// <summary>
    /// Values start at 1, so 0 names no trade rule.
    /// </summary>
    public enum TRADE_RULES_ID
    {
        //No trade rule, card stays with original owner
        GameRule_TradeNone = 1,
        //Only carry over the winning card
        GameRule_TradeOne = 2,
        //Difference between grid item and turn card is transfered to the other player
        GameRule_TradeDifference = 3,
        //All cards flipped to opponent player
        GameRule_TradeAll = 4,
        //Random card of the cards that are flipped are transfered to other player
        GameRule_TradeRandom = 5,
        //Direct Battle is the closest thing Duodecad has to a default ruleset without rules.
        GameRule_TradeDirect = 6
    }
}
