"""The splash video's content file for the video stand-in (stubs/Video.cs): writes
Content/HS_Splash.xnb naming the reader Microsoft.Xna.Framework.Media.VideoReader in the game's
assembly (Duodecad), followed by the video's file name, its duration in milliseconds (3 s of blank
frames) and its frame size (1280x720)."""
import os
import struct
from xnb import sstr, xnb

READER = "Microsoft.Xna.Framework.Media.VideoReader, Duodecad"


def write(out_dir):
    content = os.path.join(out_dir, "Content")
    os.makedirs(content, exist_ok=True)
    asset = b"\x01" + sstr("HS_Splash.wmv") + struct.pack("<iii", 3000, 1280, 720)
    with open(os.path.join(content, "HS_Splash.xnb"), "wb") as f:
        f.write(xnb([READER], asset))


if __name__ == "__main__":
    import sys
    write(sys.argv[1])
