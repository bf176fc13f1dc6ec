"""Writes the placeholder models Content/DATA_3D/<name>.xnb: one card per card model name
(CardIron ... CardMankind), Cursor and DuoBoard, as MonoGame model content (ModelReader): one
identity root bone, one mesh per name the code addresses, each mesh one part with a BasicEffect
(plain diffuse colour, no texture; the game textures the meshes itself), all sharing one vertex
buffer (position, normal, texture coordinate) and one 16-bit index buffer.
Model space: Y up. The game turns cards and board 90 degrees about X, so model +Y faces the
camera and model -Z is screen-up; a card is 2.4 x 3.4 units, a board cell 2.5 x 3.5."""
import math, os, struct
from xnb import s7, sstr, xnb

CARD_MODELS = ["CardIron", "CardBronze", "CardSilver", "CardGold", "CardPlatinum", "CardAmethyst",
               "CardEmerald", "CardSapphire", "CardRuby", "CardDiamond", "CardNature", "CardMankind"]
FRAME = {"CardIron": (0.45, 0.45, 0.5), "CardBronze": (0.6, 0.4, 0.2), "CardSilver": (0.75, 0.75, 0.8),
         "CardGold": (0.85, 0.7, 0.2), "CardPlatinum": (0.85, 0.85, 0.9), "CardAmethyst": (0.55, 0.3, 0.7),
         "CardEmerald": (0.2, 0.6, 0.3), "CardSapphire": (0.2, 0.3, 0.75), "CardRuby": (0.7, 0.15, 0.2),
         "CardDiamond": (0.85, 0.9, 0.95), "CardNature": (0.35, 0.55, 0.2), "CardMankind": (0.6, 0.5, 0.4)}


class Mesh:
    def __init__(self, name, color):
        self.name, self.color, self.verts, self.tris = name, color, [], []

    def quad(self, corners, normal):
        """corners: top-left, top-right, bottom-right, bottom-left as seen from outside."""
        base = len(self.verts)
        for c, uv in zip(corners, [(0, 0), (1, 0), (1, 1), (0, 1)]):
            self.verts.append((c, normal, uv))
        a, b, c = corners[0], corners[1], corners[2]
        e1 = [b[i] - a[i] for i in range(3)]; e2 = [c[i] - a[i] for i in range(3)]
        cross = (e1[1] * e2[2] - e1[2] * e2[1], e1[2] * e2[0] - e1[0] * e2[2], e1[0] * e2[1] - e1[1] * e2[0])
        cw = sum(cross[i] * normal[i] for i in range(3)) < 0  # XNA front faces are clockwise
        order = [0, 1, 2, 0, 2, 3] if cw else [0, 2, 1, 0, 3, 2]
        self.tris += [base + k for k in order]
        return self

    def box(self, x0, x1, y0, y1, z0, z1):
        """Axis-aligned box; the top (+Y) face is laid out like a card face (picture top at -Z)."""
        self.quad([(x0, y1, z0), (x1, y1, z0), (x1, y1, z1), (x0, y1, z1)], (0, 1, 0))
        self.quad([(x1, y0, z0), (x0, y0, z0), (x0, y0, z1), (x1, y0, z1)], (0, -1, 0))
        self.quad([(x0, y1, z1), (x1, y1, z1), (x1, y0, z1), (x0, y0, z1)], (0, 0, 1))
        self.quad([(x1, y1, z0), (x0, y1, z0), (x0, y0, z0), (x1, y0, z0)], (0, 0, -1))
        self.quad([(x1, y1, z1), (x1, y1, z0), (x1, y0, z0), (x1, y0, z1)], (1, 0, 0))
        self.quad([(x0, y1, z0), (x0, y1, z1), (x0, y0, z1), (x0, y0, z0)], (-1, 0, 0))
        return self

    def top(self, x0, x1, y, z0, z1):
        return self.quad([(x0, y, z0), (x1, y, z0), (x1, y, z1), (x0, y, z1)], (0, 1, 0))


def card(name):
    w, h, t, b = 1.2, 1.7, 0.02, 0.1  # half width, half height, half thickness, border width
    iw, ih = w - b, h - b
    frame = FRAME[name]
    border = Mesh("border", frame)
    for x0, x1, z0, z1 in [(-w, w, -h, -ih), (-w, w, ih, h), (-w, -iw, -ih, ih), (iw, w, -ih, ih)]:
        border.top(x0, x1, t, z0, z1)
    sides = Mesh("sides", frame)
    sides.quad([(-w, t, h), (w, t, h), (w, -t, h), (-w, -t, h)], (0, 0, 1))
    sides.quad([(w, t, -h), (-w, t, -h), (-w, -t, -h), (w, -t, -h)], (0, 0, -1))
    sides.quad([(w, t, h), (w, t, -h), (w, -t, -h), (w, -t, h)], (1, 0, 0))
    sides.quad([(-w, t, -h), (-w, t, h), (-w, -t, h), (-w, -t, -h)], (-1, 0, 0))
    gems, gold = Mesh("gems", (0.8, 0.8, 0.9)), Mesh("gold", (0.85, 0.7, 0.2))
    for sx in (-1, 1):
        for sz in (-1, 1):  # a small gem on each corner of the border
            cx, cz = sx * (w - b / 2), sz * (h - b / 2)
            gems.top(cx - 0.09, cx + 0.09, t + 0.006, cz - 0.09, cz + 0.09)
        gold.top(sx * (w - b / 2) - 0.04, sx * (w - b / 2) + 0.04, t + 0.004, -0.35, 0.35)
    return [Mesh("top", (1, 1, 1)).top(-iw, iw, t, -ih, ih),
            # the back, read correctly once the card is turned over about the Y axis
            Mesh("bottom", (1, 1, 1)).quad([(w, -t, -h), (-w, -t, -h), (-w, -t, h), (w, -t, h)], (0, -1, 0)),
            border, sides, gems, gold]


def cursor():
    # Points along -X (tip at x = -1); the game spins it about X and turns it with yaw.
    pointer = Mesh("pointer", (0.85, 0.7, 0.2))
    tip, bx, r = (-1.0, 0.0, 0.0), -0.4, 0.22
    ring = [(bx, r, -r), (bx, r, r), (bx, -r, r), (bx, -r, -r)]
    for i in range(4):
        a, b = ring[i], ring[(i + 1) % 4]
        e1, e2 = [a[k] - tip[k] for k in range(3)], [b[k] - tip[k] for k in range(3)]
        n = [e1[1] * e2[2] - e1[2] * e2[1], e1[2] * e2[0] - e1[0] * e2[2], e1[0] * e2[1] - e1[1] * e2[0]]
        if n[1] * (a[1] + b[1]) + n[2] * (a[2] + b[2]) < 0:  # face outwards, away from the axis
            n = [-v for v in n]
        ln = math.sqrt(sum(v * v for v in n)); n = tuple(v / ln for v in n)
        pointer.quad([tip, a, b, tip], n)
    pointer.quad([ring[0], ring[3], ring[2], ring[1]], (1, 0, 0))
    middle = Mesh("middle", (0.3, 0.4, 0.9)).box(-0.4, -0.05, -0.15, 0.15, -0.15, 0.15)
    gears = Mesh("gears", (0.85, 0.7, 0.2)).box(-0.05, 0.1, -0.35, 0.35, -0.35, 0.35)
    return [pointer, gears, middle]


def board():
    # The game places the board at (3.5, 3.9, -2.6) turned 90 degrees about X, so a model point
    # (x, y, z) lands at world (3.5 + x, 3.9 - z, y - 2.6). Cells sit under the cards (world
    # z = -0.06): cell N = row (N-1)//4 from the top, column (N-1)%4, world centre
    # (col * 2.5 - 0.25, (2 - row) * 3.5), as CardGame.CaptureCard numbers them.
    top, meshes = 2.54, []
    cells, gems = [], []
    for n in range(12):
        row, col = divmod(n, 4)
        cx, cz = col * 2.5 - 0.25 - 3.5, 3.9 - (2 - row) * 3.5
        cells.append(Mesh("cell%d" % (n + 1), (0.8, 0.8, 0.8)).top(cx - 1.22, cx + 1.22, top, cz - 1.72, cz + 1.72))
        gems.append(Mesh("gem%d" % (n + 1), (0.9, 0.9, 0.9)).box(cx - 0.2, cx + 0.2, top, top + 0.04, cz - 0.2, cz + 0.2))
    meshes += cells + gems
    meshes.append(Mesh("board_bottom", (0.45, 0.3, 0.15)).box(-6.0, 6.0, 0.0, 2.2, -5.9, 7.6))
    meshes.append(Mesh("board_mid", (0.55, 0.38, 0.2)).box(-5.3, 5.3, 2.2, 2.5, -5.2, 6.0))
    slats = Mesh("slats_merged", (0.5, 0.33, 0.17))
    slats.box(-5.3, -5.05, 2.5, 2.7, -5.2, 6.0).box(5.05, 5.3, 2.5, 2.7, -5.2, 6.0)
    meshes.append(slats)
    stuff = Mesh("stuff", (0.5, 0.33, 0.17))
    stuff.box(-5.05, 5.05, 2.5, 2.7, -5.2, -4.9).box(-5.05, 5.05, 2.5, 2.7, 5.7, 6.0)
    meshes.append(stuff)
    pipes = Mesh("pipes_merged", (0.7, 0.4, 0.2))
    pipes.box(-6.3, -6.0, 1.6, 1.9, -5.6, 7.3).box(6.0, 6.3, 1.6, 1.9, -5.6, 7.3)
    meshes.append(pipes)
    gears = Mesh("gears", (0.85, 0.7, 0.2))
    for x in (-5.6, 5.6):
        for z in (-5.5, 7.2):
            gears.box(x - 0.3, x + 0.3, 2.2, 2.35, z - 0.3, z + 0.3)
    meshes.append(gears)
    meshes.append(Mesh("plaque", (0.8, 0.7, 0.4)).top(-1.5, 1.5, 2.21, 6.2, 7.3))
    meshes.append(Mesh("glass", (0.7, 0.8, 0.9)).top(-1.6, 1.6, 2.26, 6.15, 7.35))
    return meshes


# ---- XNB writing (ContentManager / ContentReader / ModelReader layout) ----
READERS = ["Microsoft.Xna.Framework.Content.ModelReader", "Microsoft.Xna.Framework.Content.StringReader",
           "Microsoft.Xna.Framework.Content.VertexDeclarationReader",
           "Microsoft.Xna.Framework.Content.VertexBufferReader",
           "Microsoft.Xna.Framework.Content.IndexBufferReader",
           "Microsoft.Xna.Framework.Content.BasicEffectReader"]
MODEL, STRING, VDECL, VBUF, IBUF, BASICFX = range(1, 7)  # 1-based type reader indices

def f32(*v): return struct.pack("<%df" % len(v), *v)
def i32(*v): return struct.pack("<%di" % len(v), *v)

def model_xnb(meshes):
    vdata, idata, out = b"", b"", b""
    ident = (1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)
    out += struct.pack("<I", 1) + s7(STRING) + sstr("root") + f32(*ident)  # one bone
    out += b"\0" + struct.pack("<I", 0)  # no parent, no children
    out += i32(len(meshes))
    vbase = ibase = 0
    for m in meshes:
        pts = [v[0] for v in m.verts]
        centre = [(min(p[k] for p in pts) + max(p[k] for p in pts)) / 2 for k in range(3)]
        radius = max(math.dist(centre, p) for p in pts)
        out += s7(STRING) + sstr(m.name) + b"\x01" + f32(*centre, radius) + s7(0) + i32(1)
        # part: vertex offset, vertex count, start index, triangles, tag, vb, ib, effect
        out += i32(vbase, len(m.verts), ibase, len(m.tris) // 3) + s7(0) + s7(1) + s7(2) + s7(3 + meshes.index(m))
        for pos, nrm, uv in m.verts:
            vdata += f32(*pos, *nrm, *uv)
        idata += struct.pack("<%dH" % len(m.tris), *m.tris)
        vbase += len(m.verts); ibase += len(m.tris)
    out += b"\x01" + s7(0)  # root bone, model tag
    # shared resources: vertex buffer, index buffer, one BasicEffect per mesh
    decl = i32(32, 3, 0, 2, 0, 0, 12, 2, 3, 0, 24, 1, 2, 0)  # stride; Position, Normal, TexCoord
    shared = s7(VBUF) + decl + struct.pack("<I", vbase) + vdata
    shared += s7(IBUF) + b"\x01" + i32(len(idata)) + idata
    for m in meshes:  # no texture; diffuse, emissive, specular colour, power, alpha, no vertex colour
        shared += s7(BASICFX) + sstr("") + f32(*m.color) + f32(0, 0, 0) + f32(0.2, 0.2, 0.2) + f32(16, 1) + b"\0"
    assert vbase < 65536
    return xnb(READERS, s7(MODEL) + out + shared, shared=2 + len(meshes))

def write(out_dir):
    folder = os.path.join(out_dir, "Content", "DATA_3D")
    os.makedirs(folder, exist_ok=True)
    models = {name: card(name) for name in CARD_MODELS}
    models["Cursor"] = cursor()
    models["DuoBoard"] = board()
    for name, meshes in models.items():
        with open(os.path.join(folder, name + ".xnb"), "wb") as f:
            f.write(model_xnb(meshes))


if __name__ == "__main__":
    import sys
    write(sys.argv[1])
