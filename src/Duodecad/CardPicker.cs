/*
 * Keeps a tally of card names with a count for each, used as a pool to take cards from. AddCard
 * merges into an existing entry with the same name or appends a new entry with count 1, while
 * AddCardSeperate always appends, so one name can have several entries. RemoveCard, GetCardCount
 * and the merge in AddCard act on the first entry that matches the name. GetTotalCardCount sums
 * counts over all entries: AddCard("X") twice gives one entry of 2, AddCardSeperate("X") twice
 * gives two entries of 1, and the total is 2 either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Duodecad
{
    public class CardPickerCard
    {
        public String CardName = "null";
        public int CardCount = 1;
    }

    public class CardPicker
    {
        public List<CardPickerCard> AvailiableCards = new List<CardPickerCard>();

        /// <summary>
        /// Decrements only the first entry with this name and then stops; a name that is not
        /// present changes nothing. Without RemoveIfEmpty the entry stays in the list even at zero
        /// or below.
        /// </summary>
        public void RemoveCard(String CardName, bool RemoveIfEmpty)
        {
            if( AvailiableCards == null )
            {
                return;
            }

            for( int i = 0; i < AvailiableCards.Count; i++ )
            {
                if( AvailiableCards[i].CardName == CardName )
                {
                    AvailiableCards[i].CardCount--;
                    //if its empty, should we remove it?
                    if( RemoveIfEmpty == true )
                    {
                        if( AvailiableCards[i].CardCount <= 0 )
                        {
                            //remove it from our list
                            AvailiableCards.RemoveAt(i);
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Returns -1 when the name is absent, which tells that case apart from an entry kept at
        /// zero.
        /// </summary>
        public int GetCardCount(String CardName)
        {
            if( AvailiableCards == null )
            {
                return -1;
            }

            for( int i = 0; i < AvailiableCards.Count; i++ )
            {
                if( AvailiableCards[i].CardName == CardName )
                {
                    return AvailiableCards[i].CardCount;
                }
            }

            return -1;
        }

        public int GetTotalCardCount()
        {
            int TotalCards = 0;
            for( int i = 0; i < AvailiableCards.Count; i++ )
            {
                TotalCards += AvailiableCards[i].CardCount;
            }
            return TotalCards;
        }

        public void AddCard(String CardName)
        {
            //do we have a list?
            if( AvailiableCards == null )
            {
                AvailiableCards = new List<CardPickerCard>();
            }

            for( int i = 0; i < AvailiableCards.Count; i++ )
            {
                if( AvailiableCards[i].CardName == CardName )
                {
                    AvailiableCards[i].CardCount++;
                    return;
                }
            }
            //insert it
            CardPickerCard card = new CardPickerCard();
            card.CardName = CardName;
            card.CardCount = 1;
            AvailiableCards.Add(card);
        }

        public void AddCardSeperate(String CardName)
        {
            //do we have a list?
            if( AvailiableCards == null )
            {
                AvailiableCards = new List<CardPickerCard>();
            }

            //insert it
            CardPickerCard card = new CardPickerCard();
            card.CardName = CardName;
            card.CardCount = 1;
            AvailiableCards.Add(card);
        }
    }
}
