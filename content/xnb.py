"""What the gen_* modules share: .NET BinaryWriter's strings and 7-bit encoded counts, and
MonoGame's XNB container (uncompressed, desktop platform 'd', version 5)."""
import struct


def s7(n):  # 7-bit encoded int, as BinaryReader.Read7BitEncodedInt
    out = b""
    while n >= 0x80:
        out += bytes([(n & 0x7F) | 0x80]); n >>= 7
    return out + bytes([n])


def sstr(s):  # BinaryWriter.Write(string): 7-bit encoded byte length, then UTF-8
    b = s.encode("utf-8"); return s7(len(b)) + b


def xnb(readers, asset, shared=0):
    """The type readers (version 0 each), the count of shared resources, then the asset and any
    shared resources (each starting with its 1-based type reader index)."""
    data = s7(len(readers)) + b"".join(sstr(r) + struct.pack("<i", 0) for r in readers) + s7(shared) + asset
    return b"XNBd" + bytes([5, 0]) + struct.pack("<I", 10 + len(data)) + data
