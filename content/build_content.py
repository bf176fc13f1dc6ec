#!/usr/bin/env python3
"""The content step of the build: writes what MonoGame's content builder cannot make on this
machine (effects, models, XACT banks, the splash video's content file, the card data) as
placeholders beside the executable. Usage: build_content.py OUTPUT_FOLDER (the executable's folder).
Each gen_*.py module beside this file has write(out_dir)."""
import importlib, os, sys

here = os.path.dirname(os.path.abspath(__file__))
sys.path.insert(0, here)
out_dir = sys.argv[1]
for name in sorted(f[:-3] for f in os.listdir(here) if f.startswith("gen_") and f.endswith(".py")):
    importlib.import_module(name).write(out_dir)
