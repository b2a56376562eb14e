#!/usr/bin/env python3
# Genera la parte de la clase Resource (la R de Android) que usa el código de 003: aapt de Debian
# compila Resources/ y Properties/AndroidManifest.xml contra los recursos del sistema
# (android-framework-res) y escribe R.java; de ahí salen Drawable, Layout e Id en C#. Xml y Style
# ya están en src/Resource.*.designer.cs con sus valores, que se quedan.
# Uso: GeneraR.py <carpeta de trabajo> <archivo .cs>
import glob, os, re, shutil, subprocess, sys

base = os.path.dirname(os.path.abspath(__file__))
trabajo, salida = sys.argv[1], sys.argv[2]
shutil.rmtree(trabajo, ignore_errors=True)
# aapt sólo acepta archivos con nombre en minúsculas (Xamarin.Android también los baja); en C# va el original.
nombres = {}
for carpeta, _, archivos in os.walk(os.path.join(base, "Resources")):
    destino = os.path.join(trabajo, "res", os.path.relpath(carpeta, os.path.join(base, "Resources")))
    os.makedirs(destino, exist_ok=True)
    for a in archivos:
        nombres[os.path.splitext(a)[0].lower()] = os.path.splitext(a)[0]
        shutil.copy(os.path.join(carpeta, a), os.path.join(destino, a.lower()))
subprocess.run(["aapt", "package", "-f", "-m", "-J", trabajo, "-M", os.path.join(base, "Properties", "AndroidManifest.xml"),
                "-S", os.path.join(trabajo, "res"), "-I", "/usr/share/android-framework-res/framework-res.apk"], check=True)
r = open(glob.glob(os.path.join(trabajo, "**", "R.java"), recursive=True)[0]).read()
with open(salida, "w") as f:
    f.write("// Generado por GeneraR.py del R.java de aapt.\nnamespace BrataLio.Droid\n{\n    public partial class Resource\n    {\n")
    for tipo in ("drawable", "layout", "id"):
        f.write("        public partial class %s\n        {\n" % tipo.capitalize())
        for nombre, valor in re.findall(r"int (\w+)=(0x[0-9a-f]+);", re.search(r"class %s \{(.*?)\}" % tipo, r, re.S).group(1)):
            f.write("            public const int %s = %s;\n" % (nombres.get(nombre, nombre), valor))
        f.write("        }\n")
    f.write("    }\n}\n")
