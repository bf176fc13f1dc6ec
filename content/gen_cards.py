"""Placeholder card data: writes OUT/CARD_DATA/<name>.crd, one file per card, in the layout
CardDeck.LoadFullDeck reads (.NET BinaryWriter: Int32 little-endian, strings 7-bit-length-prefixed
UTF-8): Int32 version 2; CardName; CardTexture; Int32 element; CardModel; Int32 North, East, South,
West; Artist.

The deck meets what the code needs of it: cards of border <= SILVER (starting cards), one each of
SAPPHIRE, RUBY and DIAMOND (prize cards), at least 11 of level <= 5 (the shop's rows), every element,
and edge values that make plain captures, Same, Plus and Lucky 12 happen. Each card's texture is
DATA_2D/CARDS/<name> (see content/Content.mgcb); the texture's name equals the card's name."""
import os
import struct
from xnb import sstr

# CARD_ELEMENTS
NONE, FIRE, WATER, EARTH, WIND, SHADOW, HOLY = range(7)

# name, border (model "Card" + border), element, north, east, south, west
CARDS = [
    ("Mudling",     "Iron",     EARTH,  3, 2, 5, 4),
    ("Sparkmite",   "Iron",     FIRE,   2, 6, 1, 3),
    ("Dewdrop",     "Iron",     WATER,  5, 3, 2, 2),
    ("Pebblekin",   "Iron",     NONE,   4, 3, 4, 3),
    ("Gustling",    "Bronze",   WIND,   6, 2, 4, 3),
    ("Shadepup",    "Bronze",   SHADOW, 3, 5, 3, 5),
    ("Candlewisp",  "Bronze",   HOLY,   5, 5, 2, 4),
    ("Cinderfox",   "Bronze",   FIRE,   2, 4, 6, 5),
    ("Tidecrab",    "Silver",   WATER,  7, 3, 5, 2),
    ("Stonewarden", "Silver",   EARTH,  5, 7, 3, 4),
    ("Nightowl",    "Silver",   SHADOW, 4, 6, 6, 3),
    ("Skyhawk",     "Gold",     WIND,   7, 5, 3, 6),
    ("Sunpriest",   "Gold",     HOLY,   6, 4, 7, 4),
    ("Frostwolf",   "Gold",     WATER,  4, 7, 5, 6),
    ("Ironclad",    "Platinum", EARTH,  8, 4, 6, 5),
    ("Emberdrake",  "Platinum", FIRE,   5, 8, 4, 6),
    ("Stormcaller", "Platinum", WIND,   6, 5, 8, 4),
    ("Voidseer",    "Amethyst", SHADOW, 8, 6, 3, 8),
    ("Grovekeeper", "Emerald",  EARTH,  7, 8, 7, 5),
    ("Leviathan",   "Sapphire", WATER,  9, 5, 8, 7),
    ("Phoenix",     "Ruby",     FIRE,   8, 9, 6, 9),
    ("Seraph",      "Diamond",  HOLY,  10, 8, 9, 7),
]


def write(out_dir):
    folder = os.path.join(out_dir, "CARD_DATA")
    os.makedirs(folder, exist_ok=True)
    for name, border, element, north, east, south, west in CARDS:
        data = (struct.pack("<i", 2) + sstr(name) + sstr(name + ".png")
                + struct.pack("<i", element) + sstr("Card" + border)
                + struct.pack("<4i", north, east, south, west) + sstr("Placeholder"))
        with open(os.path.join(folder, name + ".crd"), "wb") as f:
            f.write(data)


if __name__ == "__main__":
    import sys
    write(sys.argv[1])
