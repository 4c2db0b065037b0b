#!/usr/bin/env python3
"""Makes the app's Resource class (what Xamarin's build would generate) from 001_AppDroid/Resources.

Usage: gerar_resource.py <Resources dir> <AndroidManifest.xml> <work dir> <Resource.cs out>
File names are lower-cased for aapt (as Xamarin does) and the C# names keep the original case. aapt (Debian) compiles
the resources against the framework and writes R.java, whose classes are renamed as Xamarin names them. Navigation
graphs, which this aapt does not know, get ids of a type of their own after aapt's last type.
"""
import os
import re
import shutil
import subprocess
import sys

FRAMEWORK = "/usr/share/android-framework-res/framework-res.apk"
CLASSES = {"id": "Id", "layout": "Layout", "string": "String", "color": "Color", "drawable": "Drawable",
           "menu": "Menu", "style": "Style", "styleable": "Styleable", "dimen": "Dimension", "anim": "Animation",
           "attr": "Attribute", "bool": "Boolean", "mipmap": "Mipmap", "array": "Array", "integer": "Integer",
           "xml": "Xml", "raw": "Raw", "animator": "Animator", "font": "Font", "plurals": "Plurals",
           "interpolator": "Interpolator", "transition": "Transition", "navigation": "Navigation"}


def main(res, manifest, work, out):
    copia = os.path.join(work, "res")
    gen = os.path.join(work, "gen")
    shutil.rmtree(work, ignore_errors=True)
    os.makedirs(gen)
    nomes = {}      # (type, lower name) -> original name
    navegacao = []  # original names of navigation graphs
    for pasta in sorted(os.listdir(res)):
        origem = os.path.join(res, pasta)
        if not os.path.isdir(origem):
            continue
        tipo = pasta.split("-")[0]
        if tipo == "navigation":
            navegacao += [os.path.splitext(a)[0] for a in sorted(os.listdir(origem))]
            continue
        os.makedirs(os.path.join(copia, pasta))
        for arquivo in os.listdir(origem):
            nome = arquivo.split(".")[0]
            nomes[(tipo, nome.lower())] = nome
            shutil.copy(os.path.join(origem, arquivo), os.path.join(copia, pasta, arquivo.lower()))
    subprocess.run(["aapt", "package", "-f", "-m", "-J", gen, "-M", manifest, "-S", copia, "-I", FRAMEWORK],
                   check=True)
    java = open(next(os.path.join(r, f) for r, _, fs in os.walk(gen) for f in fs if f == "R.java")).read()
    java = re.sub(r"/\*.*?\*/", "", java, flags=re.S)
    classes = {}
    ultimo_tipo = 0
    for tipo, corpo in re.findall(r"public static final class (\w+) \{(.*?)\n    \}", java, re.S):
        linhas = classes.setdefault(tipo, [])
        for nome, valor in re.findall(r"public static final int (\w+)\s*=\s*(\w+);", corpo):
            linhas.append("public const int %s = %s;" % (nomes.get((tipo, nome), nome), valor))
            if valor.startswith("0x7f"):
                ultimo_tipo = max(ultimo_tipo, int(valor[4:6], 16))
        for nome, valores in re.findall(r"public static final int\[\] (\w+)\s*=\s*\{(.*?)\};", corpo, re.S):
            linhas.append("public static int[] %s = new int[] { %s };" % (nome, ", ".join(re.findall(r"0x[0-9a-fA-F]+", valores))))
    for i, nome in enumerate(navegacao):
        classes.setdefault("navigation", []).append(
            "public const int %s = 0x7f%02x%04x;" % (nome, ultimo_tipo + 1, i))
    with open(out, "w") as f:
        f.write("// Generated at build by build/gerar_resource.py from Resources/ (aapt). Do not edit.\n")
        f.write("namespace App.Droid\n{\n    public partial class Resource\n    {\n")
        for tipo in sorted(classes):
            f.write("        public partial class %s\n        {\n" % CLASSES.get(tipo, tipo.capitalize()))
            for linha in classes[tipo]:
                f.write("            %s\n" % linha)
            f.write("        }\n")
        f.write("    }\n}\n")


if __name__ == "__main__":
    main(*sys.argv[1:5])
