// Stands in for Mono.Android's Android.Graphics (colours; bitmaps decoded, scaled and encoded for
// real with StbImageSharp/StbImageWriteSharp), Android.Views (views, window, layout inflater that
// reads the app's layout XML from Resources/layout beside the program), Android.Views.InputMethods
// and Android.Widget.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Stubs.Anfitrion;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xFF000000) | red << 16 | green << 8 | blue);
        public static Color Transparent => new Color(0);
        public static Color White => new Color(-1);
        public static implicit operator int(Color color) => color.argb;
    }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly byte[] Rgba;
        internal Bitmap(int width, int height, byte[] rgba) { Width = width; Height = height; Rgba = rgba; }
        public int Width { get; }
        public int Height { get; }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var escritor = new StbImageWriteSharp.ImageWriter();
            if (format == CompressFormat.Png)
                escritor.WritePng(Rgba, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            else
                escritor.WriteJpg(Rgba, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return true;
        }

        /// <summary>En Android libera los píxeles nativos; aquí los guarda el recolector de .NET.</summary>
        public void Recycle() { }

        /// <summary>Escala por vecino más cercano (lo que Android hace con filter = false).</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // The filter argument is ignored: filter = true still gives nearest-neighbour scaling
            // here, where Android would interpolate.
            var rgba = new byte[dstWidth * dstHeight * 4];
            for (int y = 0; y < dstHeight; y++)
                for (int x = 0; x < dstWidth; x++)
                    Buffer.BlockCopy(src.Rgba, ((y * src.Height / dstHeight) * src.Width + x * src.Width / dstWidth) * 4, rgba, (y * dstWidth + x) * 4, 4);
            return new Bitmap(dstWidth, dstHeight, rgba);
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(), Png = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>null si los bytes no son una imagen, como en Android.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            try
            {
                var imagen = StbImageSharp.ImageResult.FromMemory(data.AsSpan(offset, length).ToArray(), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                return new Bitmap(imagen.Width, imagen.Height, imagen.Data);
            }
            catch (Exception) { return null; }
        }

        /// <summary>Con InJustDecodeBounds sólo lee el tamaño (OutWidth/OutHeight) y devuelve null.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (!opts.InJustDecodeBounds)
                return DecodeByteArray(data, offset, length);
            try
            {
                var info = StbImageSharp.ImageInfo.FromStream(new MemoryStream(data, offset, length));
                opts.OutWidth = info?.Width ?? -1;
                opts.OutHeight = info?.Height ?? -1;
            }
            catch (Exception) { opts.OutWidth = opts.OutHeight = -1; }
            return null;
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }
    }

    public static class PorterDuff
    {
        public enum Mode { SrcIn = 5 }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Color? Filtro { get; private set; }
        /// <summary>
        /// The blend mode is ignored; only the colour is stored in Filtro, and nothing is drawn.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => Filtro = color;
    }
}

namespace Android.Views
{
    public interface IMenu { }

    public class View : Java.Lang.Object
    {
        internal int Id;
        internal readonly List<View> Hijos = new List<View>();
        public int ColorDeFondo { get; private set; }

        /// <summary>Aquí las vistas no se ponen en ventanas: no tienen ficha de ventana.</summary>
        public IBinder WindowToken => null;
        public void ClearFocus() { }
        public void SetBackgroundColor(Color color) => ColorDeFondo = color;
        public T FindViewById<T>(int id) where T : View => (T)Busca(id);
        View Busca(int id) => Id == id ? this : Hijos.Select(h => h.Busca(id)).FirstOrDefault(v => v != null);
    }

    public class ViewGroup : View { }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new ViewGroup();
    }

    public class LayoutInflater : Java.Lang.Object
    {
        const string EspacioAndroid = "http://schemas.android.com/apk/res/android";

        /// <summary>Crea las vistas del layout: su nombre y los de sus ids salen de la clase Resource de la app.</summary>
        public View Inflate(int resource, ViewGroup root)
        {
            string nombre = NombreEnR("Layout", resource) ?? throw new Java.Lang.Exception("Resources$NotFoundException: 0x" + resource.ToString("x"));
            var vista = Crea(XElement.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout", nombre + ".xml")));
            // With a non-null root, Android attaches the inflated views and returns root; here
            // they are attached but the inflated view itself is returned.
            root?.Hijos.Add(vista);
            return vista;
        }

        static View Crea(XElement e)
        {
            // Android creates the class each tag names; here only these three tags get their own
            // classes, and any other tag becomes a ViewGroup if it has child elements and a plain
            // View if not.
            View v = e.Name.LocalName switch
            {
                "TextView" => new TextView(),
                "EditText" => new EditText(),
                "ImageView" => new ImageView(),
                _ => e.HasElements ? new ViewGroup() : new View(),
            };
            string id = (string)e.Attribute(XName.Get("id", EspacioAndroid));
            if (id != null)
                v.Id = (int)Campos("Id").First(c => c.Name == id.Substring(id.IndexOf('/') + 1)).GetRawConstantValue();
            foreach (var hijo in e.Elements()) v.Hijos.Add(Crea(hijo));
            return v;
        }

        static string NombreEnR(string tipo, int valor) => Campos(tipo).FirstOrDefault(c => (int)c.GetRawConstantValue() == valor)?.Name;

        static IEnumerable<FieldInfo> Campos(string tipo) =>
            (Telefono.EnsambladoApp?.GetTypes() ?? Type.EmptyTypes)
                .Where(t => t.Name == tipo && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(c => c.IsLiteral));
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>Sin ventana (ficha null) no hay teclado que ocultar: false, como en Android.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public string Text { get; set; }
    }

    public class EditText : TextView { }
    public class ImageView : Android.Views.View { }
}
