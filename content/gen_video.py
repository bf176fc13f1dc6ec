"""The splash video's content file for the video stand-in (stubs/Video.cs): writes
Content/HS_Splash.xnb naming the reader Microsoft.Xna.Framework.Media.VideoReader in the game's
assembly (Duodecad), followed by the video's file name, its duration in milliseconds (3 s of blank
frames) and its frame size (1280x720)."""
import os
import struct

READER = "Microsoft.Xna.Framework.Media.VideoReader, Duodecad"


def _string(s):
    data = s.encode("utf-8")
    assert len(data) < 128
    return bytes([len(data)]) + data


def write(out_dir):
    content = os.path.join(out_dir, "Content")
    os.makedirs(content, exist_ok=True)
    body = (b"\x01" + _string(READER) + struct.pack("<i", 0)   # one type reader, version 0
            + b"\x00"                                          # no shared resources
            + b"\x01"                                          # the asset: type reader 1
            + _string("HS_Splash.wmv") + struct.pack("<iii", 3000, 1280, 720))
    with open(os.path.join(content, "HS_Splash.xnb"), "wb") as f:
        f.write(b"XNBd" + bytes([5, 0]) + struct.pack("<I", 10 + len(body)) + body)


if __name__ == "__main__":
    import sys
    write(sys.argv[1])
