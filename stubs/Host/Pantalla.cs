// Anfitrión (stubs/Host): la pantalla del teléfono. Halla la página actual (popup de arriba, si no el
// modal de arriba, si no MainPage bajando por Flyout/Detail, NavigationPage y TabbedPage), junta sus
// controles visibles con su x:Name (el campo de la página o vista que lo guarda) o su texto, y los
// escribe en pocas líneas. Las órdenes de Sesion buscan en esos mismos controles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Plugin.Segmented.Control;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Kit = Plugin.InputKit.Shared.Controls;

namespace Stubs.Host
{
    /// <summary>Un control en pantalla: qué es, su nombre (x:Name) y lo que muestra.</summary>
    public sealed class Control
    {
        public object Elemento;
        public string Tipo, Nombre, Texto;
        public ListView Lista;
        public int Grupo = -1, Fila = -1;
        public Cell Celda;
        public bool EnFila;
        public override string ToString() => Tipo + (Nombre != null ? " " + Nombre : "") + (Texto != null ? ": " + Texto : "");
    }

    public static class Pantalla
    {
        /// <summary>La página que se ve y el camino de páginas que llevan a ella.</summary>
        public static List<Page> Camino()
        {
            var camino = new List<Page>();
            // Un popup oculto (IsVisible = false) no tapa lo de abajo.
            var popups = PopupNavigation.Instance.PopupStack.Where(p => p.IsVisible).ToList();
            if (popups.Count > 0) { camino.Add(popups[popups.Count - 1]); return camino; }
            var raiz = Application.Current?.MainPage;
            if (raiz == null) return camino;
            var modales = raiz.Navigation.ModalStack;
            for (Page p = modales.Count > 0 ? modales[modales.Count - 1] : raiz; p != null; p = Dentro(p))
                camino.Add(p);
            return camino;
        }

        static Page Dentro(Page p) => p is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (p as IPageContainer<Page>)?.CurrentPage;

        /// <summary>Los controles visibles de la página actual, la barra y las pestañas.</summary>
        public static List<Control> Controles(List<Page> camino)
        {
            var l = new List<Control>();
            if (camino.Count == 0) return l;
            var actual = camino[camino.Count - 1];
            var nombres = new Dictionary<object, string>();
            foreach (var p in camino)
            {
                if (p is TabbedPage t)
                    foreach (var h in t.Children)
                        l.Add(new Control { Elemento = h, Tipo = "Pestaña", Texto = h.Title + (h == t.CurrentPage ? " *" : "") });
                foreach (var ti in p.ToolbarItems)
                    l.Add(new Control { Elemento = ti, Tipo = "Barra", Texto = ti.Text ?? Archivo(ti.IconImageSource) });
            }
            // La flecha de la barra de una NavigationPage con páginas debajo (regresa con PopAsync).
            if (camino.OfType<NavigationPage>().LastOrDefault() is NavigationPage np && np.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(np.CurrentPage))
                l.Add(new Control { Elemento = np, Tipo = "Barra", Texto = "←" });
            if (camino.OfType<FlyoutPage>().LastOrDefault() is FlyoutPage md && !md.IsPresented)
                l.Add(new Control { Elemento = md, Tipo = "Barra", Texto = "menú" });
            Nombra(actual, nombres);
            if (actual is ContentPage cp && cp.Content != null) Recorre(cp.Content, l, nombres, false);
            return l;
        }

        /// <summary>Los campos de la página o vista propia (no de Xamarin.Forms) dan nombre a sus controles.</summary>
        static void Nombra(object o, Dictionary<object, string> nombres)
        {
            // Primero los campos que genera el XAML (x:Name), luego los demás.
            for (var t = o.GetType(); t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .OrderBy(f => f.IsDefined(typeof(System.CodeDom.Compiler.GeneratedCodeAttribute)) ? 0 : 1))
                    if ((typeof(Element).IsAssignableFrom(f.FieldType) || typeof(ToolbarItem).IsAssignableFrom(f.FieldType)) && f.GetValue(o) is object v && !nombres.ContainsKey(v))
                        nombres[v] = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
        }

        static void Recorre(Element e, List<Control> l, Dictionary<object, string> nombres, bool enFila)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            if (e.GetType().Assembly != typeof(Element).Assembly) Nombra(e, nombres);
            nombres.TryGetValue(e, out string n);
            bool toca = e is View vw && vw.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            Control c = e switch
            {
                Label la => new Control { Tipo = "Label", Texto = (la.Text ?? la.FormattedText?.ToString()) + (toca ? " [toca]" : "") },
                Entry en => new Control { Tipo = "Entry", Texto = Campo(en.IsPassword ? new string('•', (en.Text ?? "").Length) : en.Text, en.Placeholder) },
                Editor ed => new Control { Tipo = "Editor", Texto = Campo(ed.Text, ed.Placeholder) },
                SearchBar sb => new Control { Tipo = "Buscar", Texto = Campo(sb.Text, sb.Placeholder) },
                Button b => new Control { Tipo = "Button", Texto = b.Text + (b.IsEnabled ? "" : " [inactivo]") },
                ImageButton ib => new Control { Tipo = "Button", Texto = ib.IsEnabled ? Archivo(ib.Source) : "[inactivo]" },
                Switch s => new Control { Tipo = "Switch", Texto = s.IsToggled ? "sí" : "no" },
                CheckBox cb => new Control { Tipo = "Check", Texto = cb.IsChecked ? "[x]" : "[ ]" },
                Kit.CheckBox kc => new Control { Tipo = "Check", Texto = (kc.IsChecked ? "[x] " : "[ ] ") + kc.Text },
                Kit.RadioButton r => new Control { Tipo = "Radio", Texto = (r.IsChecked ? "(•) " : "( ) ") + r.Text },
                Picker p => new Control { Tipo = "Picker", Texto = (p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : p.Title ?? "") + " [" + string.Join(" | ", p.Items.Select((x, i) => i + ":" + x)) + "]" },
                DatePicker dp => new Control { Tipo = "Fecha", Texto = dp.Date.ToString("yyyy-MM-dd") },
                TimePicker tp => new Control { Tipo = "Hora", Texto = tp.Time.ToString(@"hh\:mm") },
                SegmentedControl sc => new Control { Tipo = "Segmentos", Texto = string.Join(" | ", sc.Children.Select((x, i) => i + ":" + x.Text + (i == sc.SelectedSegment ? " *" : ""))) },
                ZXing.Net.Mobile.Forms.ZXingBarcodeImageView q => new Control { Tipo = "QR", Texto = q.BarcodeValue },
                ActivityIndicator ai when ai.IsRunning && !enFila => new Control { Tipo = "Girando" },
                // Una foto guardada por la app (no un recurso) en una vista con nombre: su carpeta y archivo.
                Image im when n != null && !enFila && im.Source is FileImageSource f && System.IO.Path.IsPathRooted(f.File) => new Control { Tipo = "Foto", Texto = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(f.File)) + "/" + System.IO.Path.GetFileName(f.File) + (toca ? " [toca]" : "") },
                Xamarin.Forms.Maps.Map m => new Control { Tipo = "Mapa", Texto = Mapa(m) },
                _ => null,
            };
            if (c == null && toca) c = new Control { Tipo = "Toca", Texto = n == null ? Archivo((e as Image)?.Source) : null };
            if (c != null) { c.Elemento = e; c.Nombre = n; c.EnFila = enFila; l.Add(c); }
            // Los tramos de texto con gesto propio se tocan por su texto.
            if (e is Label { FormattedText: { } ft })
                foreach (var sp in ft.Spans.Where(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                    l.Add(new Control { Elemento = sp, Tipo = "Toca", Texto = sp.Text, EnFila = enFila });
            if (e is ListView lv) { Filas(lv, n, l, nombres); return; }
            if (c != null && !(c.Tipo == "Toca" || e is Kit.CheckBox)) return;
            foreach (var h in ((IElementController)e).LogicalChildren.ToList()) Recorre(h, l, nombres, enFila);
        }

        /// <summary>El archivo de una imagen (lo único que dice un icono o una imagen sin texto).</summary>
        static string Archivo(ImageSource i) => (i as FileImageSource)?.File;

        /// <summary>Lo que dibujó el renderer del mapa: marcadores (título, ícono, posición) y polígonos.</summary>
        static string Mapa(Xamarin.Forms.Maps.Map m)
        {
            static string Punto(double lat, double lon) => lat.ToString("0.#####", CultureInfo.InvariantCulture) + "," + lon.ToString("0.#####", CultureInfo.InvariantCulture);
            var sb = new StringBuilder(m.VisibleRegion == null ? "" : "centro " + Punto(m.VisibleRegion.Center.Latitude, m.VisibleRegion.Center.Longitude));
            if (!(Xamarin.Forms.Platform.Android.Platform.GetRenderer(m) is Xamarin.Forms.Maps.Android.MapRenderer r)) return sb.Append(" (sin renderer)").ToString();
            var iconos = Type.GetType("BrataLio.Droid.Resource+Drawable, BrataLioDroid")?.GetFields();
            foreach (var k in r.MapaNativo.Marcadores)
                sb.Append("\n      marcador ").Append(k.Title).Append(" [").Append(iconos?.FirstOrDefault(f => k.Icono != null && Equals(f.GetValue(null), k.Icono.Recurso))?.Name)
                    .Append("] ").Append(Punto(k.Position.Latitude, k.Position.Longitude));
            foreach (var p in r.MapaNativo.Poligonos)
                sb.Append("\n      polígono #").Append(p.FillColor.ToString("X8")).Append(": ").Append(string.Join(" ", p.Points.Select(x => Punto(x.Latitude, x.Longitude))));
            return sb.ToString();
        }

        static string Campo(string texto, string ayuda) => "\"" + texto + "\"" + (string.IsNullOrEmpty(ayuda) ? "" : " (" + ayuda + ")");

        /// <summary>Cada fila de la lista: los textos de sus etiquetas; sus controles se pueden tocar.</summary>
        static void Filas(ListView lv, string nombre, List<Control> l, Dictionary<object, string> nombres)
        {
            var filas = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            l.Add(new Control { Elemento = lv, Tipo = "Lista", Nombre = nombre, Lista = lv });
            if (!lv.IsGroupingEnabled)
                for (int i = 0; i < filas.Count; i++) Fila(lv, -1, i, filas[i], l, nombres);
            else
                for (int g = 0; g < filas.Count; g++)
                {
                    l.Add(new Control { Tipo = "Grupo", Texto = TextoCelda(filas[g], l, nombres), Lista = lv });
                    var grupo = filas.GetGroup(g);
                    for (int i = 0; i < grupo.Count; i++) Fila(lv, g, i, grupo[i], l, nombres);
                }
        }

        static void Fila(ListView lv, int g, int i, Cell celda, List<Control> l, Dictionary<object, string> nombres)
        {
            // Una celda inactiva (IsEnabled false) no se puede tocar, como en Android: se escribe como encabezado.
            var c = new Control { Tipo = celda.IsEnabled ? "Fila" : "Encabezado", Lista = lv, Grupo = g, Fila = i, Celda = celda, Elemento = celda };
            l.Add(c);
            c.Texto = TextoCelda(celda, l, nombres);
        }

        static string TextoCelda(Cell celda, List<Control> l, Dictionary<object, string> nombres)
        {
            switch (celda)
            {
                case TextCell t: return string.Join(" · ", new[] { t.Text, t.Detail }.Where(x => !string.IsNullOrEmpty(x)));
                case SwitchCell s: return s.Text + (s.On ? " [sí]" : " [no]");
                case EntryCell e: return e.Label + " \"" + e.Text + "\"";
                case ViewCell v when v.View != null:
                    int desde = l.Count;
                    Recorre(v.View, l, nombres, true);
                    var dentro = l.Skip(desde).ToList();
                    return string.Join(" · ", dentro.Where(x => x.Tipo == "Label").Select(x => x.Texto))
                        + string.Concat(dentro.Where(x => x.Tipo != "Label").Select(x => " [" + x + "]"));
            }
            return "";
        }

        /// <summary>El texto de la página: cabecera, controles (las filas sangradas) y la barra.</summary>
        public static string Escribe(List<Page> camino, List<Control> controles)
        {
            var sb = new StringBuilder();
            if (camino.Count == 0) return "== (sin página) ==\n";
            var actual = camino[camino.Count - 1];
            sb.Append("== ").Append(string.Join(" > ", camino.Where(p => !(p is NavigationPage)).Select(p => p.GetType().Name)));
            if (!string.IsNullOrEmpty(actual.Title)) sb.Append(" \"").Append(actual.Title).Append('"');
            sb.Append(" ==\n");
            var barra = controles.Where(c => c.Tipo == "Barra").Select(c => "[" + c.Texto + "]").ToList();
            if (barra.Count > 0) sb.Append("  Barra: ").Append(string.Join(" ", barra)).Append('\n');
            var pestanas = controles.Where(c => c.Tipo == "Pestaña").Select(c => c.Texto).ToList();
            if (pestanas.Count > 0) sb.Append("  Pestañas: ").Append(string.Join(" | ", pestanas)).Append('\n');
            foreach (var c in controles)
            {
                if (c.EnFila || c.Tipo == "Barra" || c.Tipo == "Pestaña") continue;
                if (c.Tipo == "Fila") sb.Append("    ").Append(c.Fila).Append(". ").Append(c.Texto).Append('\n');
                else if (c.Tipo == "Grupo" || c.Tipo == "Encabezado") sb.Append("   [").Append(c.Texto).Append("]\n");
                else sb.Append("  ").Append(c).Append('\n');
            }
            return sb.ToString();
        }
    }
}
