"""Writes the placeholder effects Content/EFFECTS/<name>.xnb: HS_2DBrightness, NVIDIA-Metal,
HS_SphereMap, NVIDIA-ReliefMapping, HS_DefaultRender, BloomExtract, GaussianBlur, BloomCombine.
Each is an XNB (EffectReader) holding MonoGame's MGFX effect for OpenGL (version 10, profile 0):
constant buffers, GLSL shaders (sources in effects/), parameters and techniques, in the order
Microsoft.Xna.Framework.Graphics.Effect reads them. Each constant buffer is a GLSL
`uniform vec4 <name>[n]`; this script prepends that declaration and a #define per parameter."""
import os, struct, zlib
from xnb import s7, sstr, xnb

HERE = os.path.join(os.path.dirname(os.path.abspath(__file__)), "effects")

# EffectParameterClass / EffectParameterType / VertexElementUsage values
SCALAR, VECTOR, MATRIX, OBJECT = 0, 1, 2, 3
SINGLE, TEXTURE2D = 3, 7
POSITION, TEXCOORD, NORMAL = 0, 2, 3
SAMPLE_COUNT = 15


def p_float(name, default=0.0, sem=""):
    return dict(name=name, sem=sem, cls=SCALAR, rows=1, cols=1, data=[default])

def p_vec(name, n, sem=""):
    return dict(name=name, sem=sem, cls=VECTOR, rows=1, cols=n, data=[0.0] * n)

def p_mat(name, sem):
    ident = [1.0 if r == c else 0.0 for r in range(4) for c in range(4)]
    return dict(name=name, sem=sem, cls=MATRIX, rows=4, cols=4, data=ident)

def p_tex(name):
    return dict(name=name, sem="", cls=OBJECT, type=TEXTURE2D, rows=0, cols=0)

def p_array(elem, count):
    e = dict(elem, name="", sem="")
    return dict(elem, data=None, elements=[dict(e) for _ in range(count)])


MATRICES = [p_mat("World", "WORLD"), p_mat("WorldInverseTranspose", "WorldInverseTranspose"),
            p_mat("Projection", "PROJECTION"), p_mat("View", "VIEW"),
            p_mat("ViewInverse", "VIEWINVERSE"), p_mat("WorldViewProjection", "WORLDVIEWPROJECTION"),
            p_mat("WorldView", "WORLDVIEW")]
VS_MESH = dict(file="mesh.vert", vertex=True,
               uniforms=["WorldViewProjection", "World", "WorldInverseTranspose", "WorldView"],
               attributes=[("vs_v0", POSITION), ("vs_v1", NORMAL), ("vs_v2", TEXCOORD)])
LIGHT = [p_vec("EyePosition", 4, "EYEPOS"), p_vec("gLamp0Pos", 3)]

EFFECTS = {
    "NVIDIA-Metal": dict(
        params=MATRICES + LIGHT + [p_tex("gColorTexture")],
        shaders=[VS_MESH, dict(file="metal.frag", uniforms=["EyePosition", "gLamp0Pos"],
                               samplers=[(0, "gColorSampler", "gColorTexture")])],
        techniques=["Textured"]),
    "HS_DefaultRender": dict(
        params=MATRICES + LIGHT + [p_tex("gColorTexture")],
        shaders=[VS_MESH, dict(file="metal.frag", uniforms=["EyePosition", "gLamp0Pos"],
                               samplers=[(0, "gColorSampler", "gColorTexture")])],
        techniques=["Default"]),
    "HS_SphereMap": dict(
        params=MATRICES + LIGHT + [p_tex("gEnvTexture"), p_float("gAlphaValue", 1.0)],
        shaders=[VS_MESH, dict(file="spheremap.frag", uniforms=["gAlphaValue"],
                               samplers=[(0, "gEnvSampler", "gEnvTexture")])],
        techniques=["SphereMap"]),
    "NVIDIA-ReliefMapping": dict(
        params=MATRICES + LIGHT + [p_tex("gColorTexture"), p_tex("gReliefTexture"),
                                   p_float("gTileCount", 1.0)],
        shaders=[VS_MESH, dict(file="relief.frag", uniforms=["EyePosition", "gLamp0Pos", "gTileCount"],
                               samplers=[(0, "gColorSampler", "gColorTexture"),
                                         (1, "gReliefSampler", "gReliefTexture")])],
        techniques=["normal_mapping", "relief_mapping", "parallax_mapping"]),
    # Pixel-shader-only effects, drawn through SpriteBatch (its vertex shader stays bound).
    "HS_2DBrightness": dict(
        params=[p_float("BrightnessPercent", 1.0), p_tex("Texture")],
        shaders=[dict(file="brightness.frag", uniforms=["BrightnessPercent"],
                      samplers=[(0, "TextureSampler", "Texture")])],
        techniques=["Brightness"]),
    "BloomExtract": dict(
        params=[p_float("BloomThreshold", 0.25), p_tex("Texture")],
        shaders=[dict(file="bloom_extract.frag", uniforms=["BloomThreshold"],
                      samplers=[(0, "TextureSampler", "Texture")])],
        techniques=["BloomExtract"]),
    "GaussianBlur": dict(
        params=[p_array(p_float("SampleWeights"), SAMPLE_COUNT),
                p_array(p_vec("SampleOffsets", 2), SAMPLE_COUNT), p_tex("Texture")],
        shaders=[dict(file="gaussian_blur.frag", uniforms=["SampleWeights", "SampleOffsets"],
                      samplers=[(0, "TextureSampler", "Texture")])],
        techniques=["GaussianBlur"]),
    "BloomCombine": dict(
        params=[p_float("BloomIntensity", 1.25), p_float("BaseIntensity", 1.0),
                p_float("BloomSaturation", 1.0), p_float("BaseSaturation", 1.0),
                p_tex("BloomTexture")],
        shaders=[dict(file="bloom_combine.frag", uniforms=["BloomIntensity", "BaseIntensity",
                                                           "BloomSaturation", "BaseSaturation"],
                      samplers=[(0, "BloomSampler", "BloomTexture")])],
        techniques=["BloomCombine"]),
}
EFFECTS["GaussianBlur"]["params"][0]["elements"][0]["data"] = [1.0]  # centre tap until set


def i32(n): return struct.pack("<i", n)
def u8(n): return struct.pack("<B", n)


def registers(p):  # vec4 registers a parameter takes in a constant buffer
    if p.get("elements"):
        return len(p["elements"]) * registers(p["elements"][0])
    return 4 if p["cls"] == MATRIX else 1

def glsl_define(p, buf, reg):
    n = p["name"]
    if p.get("elements"):
        swz = ".x" if p["cls"] == SCALAR else ".xy"
        return "#define %s(i) %s[%d + (i)]%s\n" % (n, buf, reg, swz)
    if p["cls"] == MATRIX:
        return "#define %s mat4(%s)\n" % (n, ", ".join("%s[%d]" % (buf, reg + i) for i in range(4)))
    swz = {1: ".x", 2: ".xy", 3: ".xyz", 4: ""}[p["cols"]]
    return "#define %s %s[%d]%s\n" % (n, buf, reg, swz)

def write_params(params):
    out = i32(len(params))
    for p in params:
        out += u8(p["cls"]) + u8(p.get("type", SINGLE)) + sstr(p["name"]) + sstr(p["sem"]) + i32(0)
        out += u8(p["rows"]) + u8(p["cols"]) + write_params(p.get("elements") or []) + i32(0)
        if not p.get("elements") and p["cls"] != OBJECT:
            out += b"".join(struct.pack("<f", v) for v in p["data"])
    return out

def mgfx(spec):
    params = spec["params"]
    index = {p["name"]: i for i, p in enumerate(params)}
    cbufs, shaders = b"", b""
    for si, sh in enumerate(spec["shaders"]):
        buf = ("vs" if sh.get("vertex") else "ps") + "_uniforms_vec4"
        head, entries, reg = "", b"", 0
        for name in sh["uniforms"]:
            p = params[index[name]]
            head += glsl_define(p, buf, reg)
            entries += i32(index[name]) + struct.pack("<H", reg * 16)
            reg += registers(p)
        head = "uniform vec4 %s[%d];\n" % (buf, reg) + head + "#define SAMPLE_COUNT %d\n" % SAMPLE_COUNT
        cbufs += sstr(buf) + struct.pack("<h", reg * 16) + i32(len(sh["uniforms"])) + entries
        src = open(os.path.join(HERE, sh["file"])).read().splitlines(True)
        ext = "".join(l for l in src if l.startswith("#extension"))
        code = (ext + head + "".join(l for l in src if not l.startswith("#extension"))).encode("ascii")
        out = u8(1 if sh.get("vertex") else 0) + i32(len(code)) + code
        samplers = sh.get("samplers", [])
        out += u8(len(samplers))
        for slot, uname, pname in samplers:  # type 2D, texture slot, sampler slot, no state
            out += u8(0) + u8(slot) + u8(slot) + u8(0) + sstr(uname) + u8(index[pname])
        out += u8(1) + u8(si)  # this shader's constant buffer (buffer i belongs to shader i)
        attrs = sh.get("attributes", [])
        out += u8(len(attrs)) + b"".join(sstr(n) + u8(u) + u8(0) + struct.pack("<h", 0) for n, u in attrs)
        shaders += out
    body = i32(len(spec["shaders"])) + cbufs + i32(len(spec["shaders"])) + shaders + write_params(params)
    vs = next((i for i, s in enumerate(spec["shaders"]) if s.get("vertex")), -1)
    ps = next(i for i, s in enumerate(spec["shaders"]) if not s.get("vertex"))
    body += i32(len(spec["techniques"]))
    for t in spec["techniques"]:  # one pass each, no render states
        body += sstr(t) + i32(0) + i32(1) + sstr("P0") + i32(0) + i32(vs) + i32(ps) + b"\0\0\0"
    key = zlib.crc32(body) - (1 << 31)
    return b"MGFX" + u8(10) + u8(0) + i32(key) + body + b"MGFX"

def write(out_dir):
    folder = os.path.join(out_dir, "Content", "EFFECTS")
    os.makedirs(folder, exist_ok=True)
    for name, spec in EFFECTS.items():
        code = mgfx(spec)
        with open(os.path.join(folder, name + ".xnb"), "wb") as f:
            f.write(xnb(["Microsoft.Xna.Framework.Content.EffectReader"], s7(1) + i32(len(code)) + code))


if __name__ == "__main__":
    import sys
    write(sys.argv[1])
