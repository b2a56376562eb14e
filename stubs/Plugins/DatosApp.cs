// Stand-in: the app's data folder shared by every stand-in that keeps files (Plugin.Settings,
// Essentials' Preferences and SecureStorage, the device id), and their key/value files.
using System;
using System.Collections.Generic;
using System.IO;

namespace Stubs
{
    public static class DatosApp
    {
        /// <summary>BRATALIO_DATOS, si no, BrataLio en los datos locales del usuario.</summary>
        public static string Carpeta
        {
            get
            {
                string c = Environment.GetEnvironmentVariable("BRATALIO_DATOS");
                if (string.IsNullOrEmpty(c))
                    c = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                        Environment.SpecialFolderOption.Create), "BrataLio");
                Directory.CreateDirectory(c);
                return c;
            }
        }
    }

    /// <summary>Archivo de claves y valores: una línea "clave=valor" por clave, ambos escapados.</summary>
    internal sealed class Almacen
    {
        readonly string archivo;
        public Almacen(string archivo) { this.archivo = archivo; }

        string Ruta => Path.Combine(DatosApp.Carpeta, archivo);

        Dictionary<string, string> Leer()
        {
            var d = new Dictionary<string, string>();
            if (File.Exists(Ruta))
                foreach (string l in File.ReadAllLines(Ruta))
                {
                    int i = l.IndexOf('=');
                    if (i > 0) d[Uri.UnescapeDataString(l.Substring(0, i))] = Uri.UnescapeDataString(l.Substring(i + 1));
                }
            return d;
        }

        public string Obtener(string clave)
        {
            lock (this) return Leer().TryGetValue(clave, out string v) ? v : null;
        }

        public void Poner(string clave, string valor)
        {
            lock (this)
            {
                var d = Leer();
                if (valor == null) d.Remove(clave); else d[clave] = valor;
                var lineas = new List<string>();
                foreach (var kv in d) lineas.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
                File.WriteAllLines(Ruta, lineas);
            }
        }
    }
}
