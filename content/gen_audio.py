"""Placeholder audio: silent sounds in the forms MonoGame reads (MonoGame's content builder cannot
process WAV files here: it needs ffmpeg/ffprobe; and only the Windows XACT tool authors XACT banks).

Writes beside the executable:
- Content/AUDIO/SFX/{CardPlaced, CardFlick, CardFly, CardCapture}.xnb: SoundEffect content files,
  0.1 s of silence each.
- Content/Xact Project.xgs: the XACT settings: categories Global, Default, Music; the cue variables
  InteractiveMusic_Layer2 and InteractiveMusic_Layer3 (0-100) and the global variable
  VolumeKnob_Music (0-100), all public; no RPC curves, no DSP.
- Content/Menu.xsb + Menu.xwb and Content/Gameplay.xsb + Gameplay.xwb: a sound bank with one sound
  per cue the code names, each playing from its in-memory wave bank a silent 16-bit PCM wave: the
  SFX_ cues a 0.1 s wave once, the Music_ cues a 1 s wave looped for ever (the code restarts music
  whenever a music cue is not playing).
The layouts follow MonoGame 3.8's readers (AudioEngine, SoundBank, XactSound, XactClip, WaveBank,
SoundEffectReader)."""
import os
import struct
from xnb import xnb

RATE = 22050
SFX = b"\0\0" * (RATE // 10)    # 0.1 s, mono, 16-bit
MUSIC = b"\0\0" * RATE          # 1 s, looped

BANKS = {
    "Menu": ["Music_Menu", "SFX_Menu_Navigate", "SFX_Menu_Back", "SFX_MenuSelect", "SFX_Menu_CardScroll"],
    "Gameplay": ["SFX_Gameplay_Capture", "SFX_Gameplay_NavigateCardField", "SFX_Gameplay_PlaceCard",
                 "SFX_Gameplay_SelectCard", "Music_Gameplay", "Music_BattleEndLoop"],
}
CATEGORIES = ["Global", "Default", "Music"]
# name, flags (1 public, 4 cue instance), initial, min, max
VARIABLES = [("InteractiveMusic_Layer2", 5, 0.0, 0.0, 100.0),
             ("InteractiveMusic_Layer3", 5, 0.0, 0.0, 100.0),
             ("VolumeKnob_Music", 1, 100.0, 0.0, 100.0)]
ZERO_DB = 180  # XACT's volume byte for 0 dB


def _settings():
    head = 77
    cats = b"".join(struct.pack("<BHHBHBB", 255, 0, 0, 0, 0xFFFF if i == 0 else 0, ZERO_DB,
                                3 if n == "Music" else 2) for i, n in enumerate(CATEGORIES))
    cat_names = b"".join(n.encode() + b"\0" for n in CATEGORIES)
    var = b"".join(struct.pack("<Bfff", f, init, lo, hi) for _, f, init, lo, hi in VARIABLES)
    var_names = b"".join(v[0].encode() + b"\0" for v in VARIABLES)
    cat_off = head
    var_off = cat_off + len(cats)
    cat_names_off = var_off + len(var)
    var_names_off = cat_names_off + len(cat_names)
    header = (b"XGSF" + struct.pack("<HHHIIB", 46, 42, 0, 0, 0, 1)
              + struct.pack("<7H", len(CATEGORIES), len(VARIABLES), 0, 0, 0, 0, 0)
              + struct.pack("<11I", cat_off, var_off, 0, 0, 0, 0, cat_names_off, var_names_off, 0, 0, 0))
    assert len(header) == head
    return header + cats + var + cat_names + var_names


def _sound(cue, at):
    """One XACT sound record at file offset `at`, playing track 0 (SFX) or 1 (music, looped)."""
    if cue.startswith("Music_"):
        # complex sound: one clip with one play-wave event, loop count 255 = for ever
        rec = struct.pack("<BHBhBHB", 1, 2, ZERO_DB, 0, 0, 19, 1)
        rec += struct.pack("<BIHH", ZERO_DB, at + 19, 0, 0)
        rec += struct.pack("<BIHBBHBBHH", 1, 1, 0, 0, 0, 1, 0, 255, 0, 0)
        return rec
    return struct.pack("<BHBhBHHB", 0, 1, ZERO_DB, 0, 0, 12, 0, 0)


def _sound_bank(bank, cues):
    head = 138
    names = b"".join(c.encode() + b"\0" for c in cues)
    wave_banks = bank.encode().ljust(64, b"\0")
    cue_off = head
    names_off = cue_off + 5 * len(cues)
    wb_off = names_off + len(names)
    sounds_off = wb_off + len(wave_banks)
    sounds, offsets = b"", []
    for c in cues:
        offsets.append(sounds_off + len(sounds))
        sounds += _sound(c, offsets[-1])
    cue_table = b"".join(struct.pack("<BI", 4, o) for o in offsets)
    header = (b"SDBK" + struct.pack("<HHHIIB", 46, 43, 0, 0, 0, 1)
              + struct.pack("<HHHHBHHH", len(cues), 0, 0, len(cues), 1, len(cues), len(names), 0)
              + struct.pack("<10I", cue_off, 0, names_off, 0, 0, 0, wb_off, 0, 0, sounds_off)
              + bank.encode().ljust(64, b"\0"))
    assert len(header) == head
    return header + cue_table + names + wave_banks + sounds


def _wave_bank(bank):
    waves = [SFX, MUSIC]
    bank_data_off, bank_data_len = 52, 96
    meta_off = bank_data_off + bank_data_len
    data_off = meta_off + 24 * len(waves)
    # PCM, 1 channel, RATE, block align 2, 16-bit
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    meta, data = b"", b""
    for w in waves:
        samples = len(w) // 2
        meta += struct.pack("<IIIIII", samples << 4, fmt, len(data), len(w), 0, samples)
        data += w
    header = b"WBND" + struct.pack("<ii", 46, 44) + struct.pack(
        "<10i", bank_data_off, bank_data_len, meta_off, len(meta), 0, 0, 0, 0, data_off, len(data))
    bank_data = (struct.pack("<ii", 0, len(waves)) + bank.encode().ljust(64, b"\0")
                 + struct.pack("<iiiiQ", 24, 0, 4, 0, 0))
    assert len(header) == bank_data_off and len(bank_data) == bank_data_len
    return header + bank_data + meta + data


def _sound_effect_xnb(pcm):
    samples = len(pcm) // 2
    return xnb(["Microsoft.Xna.Framework.Content.SoundEffectReader"], b"\x01"
            + struct.pack("<i", 18) + struct.pack("<HHIIHHH", 1, 1, RATE, RATE * 2, 2, 16, 0)
            + struct.pack("<i", len(pcm)) + pcm
            + struct.pack("<iii", 0, samples, samples * 1000 // RATE))


def write(out_dir):
    content = os.path.join(out_dir, "Content")
    sfx = os.path.join(content, "AUDIO", "SFX")
    os.makedirs(sfx, exist_ok=True)
    for name in ("CardPlaced", "CardFlick", "CardFly", "CardCapture"):
        with open(os.path.join(sfx, name + ".xnb"), "wb") as f:
            f.write(_sound_effect_xnb(SFX))
    with open(os.path.join(content, "Xact Project.xgs"), "wb") as f:
        f.write(_settings())
    for bank, cues in BANKS.items():
        with open(os.path.join(content, bank + ".xsb"), "wb") as f:
            f.write(_sound_bank(bank, cues))
        with open(os.path.join(content, bank + ".xwb"), "wb") as f:
            f.write(_wave_bank(bank))


if __name__ == "__main__":
    import sys
    write(sys.argv[1])
