// Anfitrión (stubs/Host): hace lo que Android hace para esta app y nada más. Sesion crea la actividad
// MainLauncher de 003, corre PerformCreate(null) y PerformResume, bombea la cola del hilo principal,
// manda Appearing/Disappearing cuando cambia la página a la vista (como los renderers de Android) y
// hace de pantalla y dispositivos: Ejecutar(línea) corre una orden (ver Ayuda), espera a que la app
// se asiente y devuelve la pantalla escrita (Pantalla.cs).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Hardware.Usb;
using Firebase.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Segmented.Control;
using Rg.Plugins.Popup.Services;
using Stubs.Anfitrion;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Activity = Android.App.Activity;
using Application = Xamarin.Forms.Application;
using Switch = Xamarin.Forms.Switch;
using Kit = Plugin.InputKit.Shared.Controls;

namespace Stubs.Host
{
    public sealed class Sesion
    {
        public const string Ayuda =
            "órdenes: tap <nombre|texto> | type <nombre> <texto> | enter <nombre> | pick <nombre> <índice|texto> | toggle <nombre> | toggle <lista> <fila>\n" +
            "  back | answer <botón|texto> | scan <texto> | photo <archivo> | gps <lat> <lon> | thermo <bytes hex>\n" +
            "  push <json> | notification <n> | sensor <valor> | show | quit   (nombre#n: el n-ésimo de los que se repiten)";

        /// <summary>Se da por asentada la app tras este tiempo sin trabajo en la cola ni HTTP en curso.</summary>
        public int MsQuieto { get; set; } = 300;
        public int MsMaximo { get; set; } = 8000;
        /// <summary>Tras el último trabajo, se espera hasta este tiempo a los métodos async void en curso
        /// (las esperas de la app; la de cerrar sola una alerta es de 3 s).</summary>
        public int MsEspera { get; set; } = 3500;
        /// <summary>Lo mismo con una respuesta o un popup a la vista (que la app puede cerrar sola más tarde).</summary>
        public int MsEsperaConAlgoAbierto { get; set; } = 1000;
        public bool Terminada { get; private set; }
        public Activity Actividad { get; private set; }

        Assembly ensamblado;
        Type tipoActividad;
        readonly HashSet<object> viejos = new HashSet<object>(), canceladas = new HashSet<object>();
        readonly Dictionary<object, long> orden = new Dictionary<object, long>();
        readonly List<string> sucesos = new List<string>();
        readonly List<Task> segundoPlano = new List<Task>();
        int avisos, hablados, uris, actividades, notificaciones, terminadas, cargaDesde, asyncAntes;
        long contador;
        bool salida;

        public string Iniciar()
        {
            Http.Escuchar();
            ensamblado = Assembly.Load("BrataLioDroid");
            tipoActividad = ensamblado.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            // Lo que quedó abierto de otra sesión en este proceso no es de esta.
            foreach (var o in Abiertos()) viejos.Add(o);
            // PopAsync se encola en el hilo principal: se bombea para que quite el popup.
            while (PopupNavigation.Instance.PopupStack.Count > 0) { EnHilo(() => PopupNavigation.Instance.PopAsync()); Telefono.Bombea(); }
            avisos = cargaDesde = Anfitrion.Anfitrion.Avisos.Count;
            hablados = Telefono.Hablado.Count; uris = Telefono.UrisAbiertas.Count; actividades = Telefono.ActividadesIniciadas.Count;
            notificaciones = Telefono.Notificaciones.Count; terminadas = Telefono.Terminadas.Count;
            salida = Telefono.SalidaPedida; asyncAntes = Telefono.AsyncEnCurso;
            // El termómetro USB está conectado desde el arranque: un CDC-ACM de la tabla de la app (1b4f:0008).
            lock (Telefono.DispositivosUsb) Telefono.DispositivosUsb.TryAdd("/dev/bus/usb/001/002", new UsbDevice("/dev/bus/usb/001/002", 0x1b4f, 0x0008));
            // Firebase guarda su token en los datos de la app; la primera vez emite uno y se lo da a
            // los servicios de la app poco después del arranque.
            string archivoToken = Path.Combine(Stubs.DatosApp.Carpeta, "firebase-token");
            bool tokenNuevo = !File.Exists(archivoToken);
            if (tokenNuevo) File.WriteAllText(archivoToken, Guid.NewGuid().ToString("N"));
            Telefono.TokenFirebase = File.ReadAllText(archivoToken);
            Lanza(null);
            if (tokenNuevo) DaToken();
            Asienta();
            return Muestra();
        }

        public string Ejecutar(string linea)
        {
            var partes = (linea ?? "").Trim().Split(' ', 2);
            string cmd = partes[0].ToLowerInvariant(), resto = partes.Length > 1 ? partes[1].Trim() : "";
            string nota = null;
            try
            {
                if (new[] { "tap", "type", "enter", "pick", "toggle" }.Contains(cmd) && Modal() is object d)
                    nota = "primero conteste: " + Dialogo(d);
                else switch (cmd)
                {
                    case "tap": nota = Toca(resto); break;
                    case "type": { var (n, t) = Dos(resto); nota = Escribe(n, t); break; }
                    case "enter": nota = Intro(resto); break;
                    case "pick": { var (n, t) = Dos(resto); nota = Elige(n, t); break; }
                    case "toggle": nota = Cambia(resto); break;
                    case "back": nota = Atras(); break;
                    case "answer": nota = Responde(resto); break;
                    case "scan": nota = Contesta(resto, "escaneo"); break;
                    case "photo": nota = File.Exists(resto) ? Contesta(Path.GetFullPath(resto), "foto", "galeria") : "no existe el archivo " + resto; break;
                    case "gps":
                        {
                            var (a, b) = Dos(resto);
                            EnHilo(() => Anfitrion.Anfitrion.MoverGps(Numero(a), Numero(b)));
                            break;
                        }
                    case "thermo":
                        {
                            byte[] bytes = Convert.FromHexString(string.Concat(resto.Where(c => !char.IsWhiteSpace(c))));
                            EnSegundoPlano(() => Telefono.RecibeUsb(bytes));
                            break;
                        }
                    case "push": nota = Push(resto); break;
                    case "notification": nota = Notificacion(resto); break;
                    case "sensor": Telefono.EventoSensor(SensorType.Proximity, (float)Numero(resto)); break;
                    case "show": case "": break;
                    case "quit": Terminada = true; return "";
                    default: nota = "orden desconocida «" + cmd + "»\n" + Ayuda; break;
                }
            }
            catch (Exception e) { nota = Describe(e); }
            Asienta();
            return (nota != null ? "?? " + nota + "\n" : "") + Muestra();
        }

        #region Android
        void Lanza(Intent intent)
        {
            Actividad = (Activity)Activator.CreateInstance(tipoActividad);
            var p = tipoActividad.GetProperty("Intent");
            if (intent != null && p?.CanWrite == true) p.SetValue(Actividad, intent);
            try { Actividad.PerformCreate(null); Actividad.PerformResume(); }
            catch (Exception e) { Anota(Describe(e)); }
        }

        static void EnHilo(Action accion) => Telefono.EnHiloPrincipal(accion);

        void EnSegundoPlano(Action accion) { lock (segundoPlano) segundoPlano.Add(Task.Run(accion)); }

        /// <summary>
        /// Bombea la cola hasta que pasen MsQuieto sin trabajo, sin HTTP en curso ni tareas del
        /// anfitrión (mientras se muestra "cargando" o gira un indicador, hasta que haya algo que
        /// contestar; el escáner, que vuelve a esperar tras cada lectura, no cuenta), o MsMaximo.
        /// Un método async void del hilo principal sin terminar (p. ej. en un Task.Delay) cuenta como
        /// trabajo hasta MsEspera después del último (MsEsperaConAlgoAbierto con una respuesta o un popup
        /// a la vista, para que se vean antes de que la app los cierre sola).
        /// </summary>
        void Asienta()
        {
            var reloj = Stopwatch.StartNew();
            long quieto = 0, trabajo = 0;
            while (reloj.ElapsedMilliseconds < MsMaximo)
            {
                bool hubo = false;
                try { hubo = Telefono.Bombea() > 0; }
                catch (Exception e) { Anota(Describe(e)); hubo = true; }
                try { EnHilo(() => hubo |= Apariciones()); }
                catch (Exception e) { Anota(Describe(e)); hubo = true; }
                lock (segundoPlano)
                {
                    foreach (var t in segundoPlano.Where(t => t.IsCompleted)) if (t.Exception != null) Anota(Describe(t.Exception));
                    segundoPlano.RemoveAll(t => t.IsCompleted);
                    hubo |= segundoPlano.Count > 0;
                }
                if (hubo || Http.EnCurso > 0) quieto = trabajo = reloj.ElapsedMilliseconds;
                else if (Telefono.AsyncEnCurso > asyncAntes && reloj.ElapsedMilliseconds - trabajo < (Abiertos().Any() || PopupNavigation.Instance.PopupStack.Count > 0 ? MsEsperaConAlgoAbierto : MsEspera)) quieto = reloj.ElapsedMilliseconds;
                else if (reloj.ElapsedMilliseconds - quieto >= MsQuieto && (Cargando() == null && !Girando() || Abiertos().Any(o => !(o is Peticion p && p.Tipo == "escaneo")))) break;
                Thread.Sleep(5);
            }
        }

        #region Appearing y Disappearing
        Page mainVista, raizVista;
        readonly Dictionary<Page, Page[]> hijosVistos = new Dictionary<Page, Page[]>();
        readonly HashSet<FlyoutPage> conRenderer = new HashSet<FlyoutPage>();

        /// <summary>
        /// Como Android: cambiar MainPage quita la vista de todo el árbol viejo (LoadApplication ya
        /// avisa a la raíz); un modal encima sólo hace desaparecer la raíz de abajo (y quitarlo,
        /// desaparecer él y aparecer ella); dentro de Flyout/Navigation/Tabbed, el hijo que se cambia
        /// desaparece y el nuevo aparece; y, como FlyoutPageRenderer, lo que aparece o desaparece en un
        /// Flyout lo pasa a su menú y su detalle (al quitar un modal, la página del detalle reaparece).
        /// Dice si mandó algo.
        /// </summary>
        bool Apariciones()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return false;
            var modales = main.Navigation.ModalStack;
            Page raiz = modales.Count > 0 ? modales[modales.Count - 1] : main;
            bool hubo = false;
            if (main != mainVista)
            {
                if (mainVista != null) Desaparece(mainVista);
                mainVista = main;
            }
            else if (raiz != raizVista)
            {
                if (raizVista != main && !modales.Contains(raizVista)) Desaparece(raizVista);
                else raizVista.SendDisappearing();
                raiz.SendAppearing();
                hubo = true;
            }
            raizVista = raiz;
            hubo |= Hijos(raiz);
            foreach (var p in PopupNavigation.Instance.PopupStack.ToList()) hubo |= Hijos(p);
            return hubo;
        }

        bool Hijos(Page p)
        {
            if (p is FlyoutPage fp && conRenderer.Add(fp))
            {
                fp.Appearing += (s, e) => { fp.Flyout?.SendAppearing(); fp.Detail?.SendAppearing(); };
                fp.Disappearing += (s, e) => { fp.Flyout?.SendDisappearing(); fp.Detail?.SendDisappearing(); };
            }
            Page[] h = p is FlyoutPage f ? new[] { f.Flyout, f.Detail } : p is IPageContainer<Page> c ? new[] { c.CurrentPage } : null;
            if (h == null) return false;
            bool hubo = false;
            hijosVistos.TryGetValue(p, out var antes);
            for (int i = 0; i < h.Length; i++)
                if (antes == null || antes[i] != h[i])
                {
                    if (antes?[i] != null) Desaparece(antes[i]);
                    h[i]?.SendAppearing();
                    hubo = true;
                }
            hijosVistos[p] = h;
            foreach (var x in h) if (x != null) hubo |= Hijos(x);
            return hubo;
        }

        void Desaparece(Page p)
        {
            if (hijosVistos.Remove(p, out var h)) foreach (var x in h) if (x != null) Desaparece(x);
            p.SendDisappearing();
        }
        #endregion
        #endregion

        #region Órdenes
        static (string, string) Dos(string s)
        {
            var p = s.Split(' ', 2);
            return (p[0], p.Length > 1 ? p[1] : "");
        }

        static double Numero(string s) => double.Parse(s.Trim(), CultureInfo.InvariantCulture);

        static bool Igual(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        static string Rotulo(Control c) => c.Elemento switch
        {
            Button b => b.Text,
            Label la => la.Text ?? la.FormattedText?.ToString(),
            ToolbarItem t => c.Texto,
            Entry e => e.Placeholder,
            Editor e => e.Placeholder,
            SearchBar s => s.Placeholder,
            Kit.CheckBox k => k.Text,
            Kit.RadioButton r => r.Text,
            FlyoutPage => "menú",
            NavigationPage when c.Tipo == "Barra" => c.Texto,
            Page p => p.Title,
            _ => c.Texto,
        };

        /// <summary>El control por su x:Name; si no, por su texto (igual, o que lo contenga); si no, por
        /// su tipo (Check, Segmentos...). «texto#n»: el n-ésimo (desde 1) con ese nombre, texto o tipo.</summary>
        static Control Busca(string x, Func<Control, bool> sirve)
        {
            List<Control> l = null;
            EnHilo(() => l = Pantalla.Controles(Pantalla.Camino()).Where(sirve).ToList());
            int n = x.LastIndexOf('#');
            if (n > 0 && int.TryParse(x.Substring(n + 1), out int k))
                return l.Where(c => Igual(c.Nombre, x.Substring(0, n)) || Igual(Rotulo(c), x.Substring(0, n)) || Igual(c.Tipo, x.Substring(0, n))).ElementAtOrDefault(k - 1);
            return l.FirstOrDefault(c => c.Nombre == x) ?? l.FirstOrDefault(c => Igual(c.Nombre, x))
                ?? l.FirstOrDefault(c => Igual(Rotulo(c), x))
                ?? l.FirstOrDefault(c => Rotulo(c)?.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? l.FirstOrDefault(c => Igual(c.Tipo, x));
        }

        /// <summary>Lo que hace tocar el control: el botón, el elemento de la barra, el gesto (suyo o
        /// del contenedor que lo tiene), la fila de la lista, la pestaña o el botón de menú.</summary>
        static Action Toque(Control c)
        {
            switch (c.Elemento)
            {
                case Cell { IsEnabled: false }: return null;
                case Span sp: return () => sp.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(r => r.SendTapped((View)sp.Parent.Parent));
                case Button b: return b.SendClicked;
                case ImageButton ib: return () => { ib.SendPressed(); ib.SendReleased(); ib.SendClicked(); };
                case ToolbarItem t: return ((IMenuItemController)t).Activate;
                case FlyoutPage md: return () => md.IsPresented = true;
                case NavigationPage np when c.Tipo == "Barra": return () => np.PopAsync();
                case Page tab when tab.Parent is TabbedPage tp: return () => tp.CurrentPage = tab;
                case Cell celda: return () => { if (c.Grupo >= 0) c.Lista.NotifyRowTapped(c.Grupo, c.Fila, celda); else c.Lista.NotifyRowTapped(c.Fila, celda); };
            }
            for (var e = c.Elemento as Element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is Cell { IsEnabled: false }) return null;
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var g && g.Count > 0)
                    return () => g.ForEach(r => r.SendTapped(v));
                if (e is Cell celda && e.Parent is ListView lv)
                {
                    var filas = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                    return () => lv.NotifyRowTapped(filas.GetGlobalIndexOfItem(celda.BindingContext), celda);
                }
            }
            return null;
        }

        string Toca(string x)
        {
            var c = Busca(x, k => Toque(k) != null);
            if (c == null) return "no hay nada que tocar con «" + x + "»";
            if (c.Elemento is VisualElement v && !v.IsEnabled) return "«" + x + "» está inactivo";
            EnHilo(Toque(c));
            return null;
        }

        string Escribe(string nombre, string texto)
        {
            var c = Busca(nombre, k => k.Elemento is InputView);
            if (c == null) return "no hay campo «" + nombre + "»";
            var campo = (InputView)c.Elemento;
            if (!campo.IsEnabled || campo.IsReadOnly) return "«" + nombre + "» no se puede editar";
            EnHilo(() => campo.Text = texto);
            return null;
        }

        string Intro(string nombre)
        {
            var c = Busca(nombre, k => k.Elemento is Entry || k.Elemento is Editor || k.Elemento is SearchBar);
            if (c == null) return "no hay campo «" + nombre + "»";
            EnHilo(() =>
            {
                if (c.Elemento is Entry e) e.SendCompleted();
                else if (c.Elemento is Editor ed) ed.SendCompleted();
                else ((SearchBar)c.Elemento).OnSearchButtonPressed();
            });
            return null;
        }

        string Elige(string nombre, string valor)
        {
            var c = Busca(nombre, k => k.Elemento is Picker || k.Tipo == "Lista" || k.Elemento is SegmentedControl || k.Elemento is DatePicker || k.Elemento is TimePicker);
            if (c == null) return "no hay lista ni selector «" + nombre + "»";
            bool esIndice = int.TryParse(valor, out int i);
            string error = null;
            EnHilo(() =>
            {
                switch (c.Elemento)
                {
                    case Picker p:
                        if (!esIndice) i = p.Items.ToList().FindIndex(x => Igual(x, valor));
                        if (i < 0 || i >= p.Items.Count) error = "no hay opción «" + valor + "»"; else p.SelectedIndex = i;
                        break;
                    case SegmentedControl s:
                        if (!esIndice) i = s.Children.ToList().FindIndex(x => Igual(x.Text, valor));
                        if (i < 0 || i >= s.Children.Count) error = "no hay opción «" + valor + "»"; else s.Elegir(i);
                        break;
                    case DatePicker d: d.Date = DateTime.Parse(valor, CultureInfo.InvariantCulture); break;
                    case TimePicker t: t.Time = TimeSpan.Parse(valor, CultureInfo.InvariantCulture); break;
                    default:
                        var filas = Pantalla.Controles(Pantalla.Camino()).Where(f => f.Tipo == "Fila" && f.Lista == c.Lista).ToList();
                        var fila = esIndice ? filas.FirstOrDefault(f => f.Fila == i) : filas.FirstOrDefault(f => Igual(f.Texto, valor)) ?? filas.FirstOrDefault(f => f.Texto.Contains(valor, StringComparison.OrdinalIgnoreCase));
                        if (fila == null) error = "no hay fila «" + valor + "»"; else Toque(fila)();
                        break;
                }
            });
            return error;
        }

        /// <summary>El control que sirve dentro de la fila «lista índice|texto» (p. ej. su interruptor).</summary>
        static Control EnFila(string x, Func<Control, bool> sirve)
        {
            var (lista, fila) = Dos(x);
            Control r = null;
            EnHilo(() =>
            {
                var l = Pantalla.Controles(Pantalla.Camino());
                var lv = l.FirstOrDefault(k => k.Tipo == "Lista" && Igual(k.Nombre, lista))?.Lista;
                int i = l.FindIndex(k => k.Tipo == "Fila" && k.Lista == lv && lv != null && (int.TryParse(fila, out int n) ? k.Fila == n : k.Texto.Contains(fila, StringComparison.OrdinalIgnoreCase)));
                if (i >= 0) r = l.Skip(i + 1).TakeWhile(k => k.EnFila).FirstOrDefault(sirve);
            });
            return r;
        }

        string Cambia(string nombre)
        {
            Func<Control, bool> sirve = k => k.Elemento is Switch || k.Elemento is CheckBox || k.Elemento is Kit.CheckBox || k.Elemento is Kit.RadioButton || k.Elemento is SwitchCell;
            var c = Busca(nombre, sirve) ?? EnFila(nombre, sirve);
            if (c == null) return "no hay interruptor ni casilla «" + nombre + "»";
            EnHilo(() =>
            {
                switch (c.Elemento)
                {
                    case Switch s: s.IsToggled = !s.IsToggled; break;
                    case CheckBox b: b.IsChecked = !b.IsChecked; break;
                    case Kit.CheckBox k: k.IsChecked = !k.IsChecked; break;
                    case Kit.RadioButton r: r.IsChecked = true; break;
                    case SwitchCell sc: sc.On = !sc.On; break;
                }
            });
            return null;
        }

        /// <summary>
        /// Atrás: con un diálogo abierto, lo cancela; si no, el popup de arriba lo atiende o se cierra
        /// (Rg); si no, la raíz a la vista (modal de arriba o MainPage) con SendBackButtonPressed, que
        /// baja por Flyout/Navigation; si nadie lo atiende, un modal se quita y, sin modal, Android
        /// termina la actividad.
        /// </summary>
        string Atras()
        {
            string nota = null;
            EnHilo(() =>
            {
                switch (Modal())
                {
                    case AlertArguments a: a.SetResult(false); return;
                    case ActionSheetArguments s: s.SetResult(null); return;
                    case PromptArguments q: q.SetResult(null); return;
                    case Peticion p: p.Responder(null); return;
                    case object o: nota = "primero conteste: " + Dialogo(o); return;
                }
                var popups = PopupNavigation.Instance.PopupStack;
                if (popups.Count > 0)
                {
                    var arriba = popups[popups.Count - 1];
                    var propio = arriba.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (!(propio.DeclaringType.Assembly != typeof(Page).Assembly && propio.DeclaringType != typeof(Rg.Plugins.Popup.Pages.PopupPage) && arriba.SendBackButtonPressed()))
                        PopupNavigation.Instance.PopAsync();
                    return;
                }
                var main = Application.Current.MainPage;
                var modales = main.Navigation.ModalStack;
                var raiz = modales.Count > 0 ? modales[modales.Count - 1] : main;
                if (raiz.SendBackButtonPressed()) return;
                if (modales.Count > 0) main.Navigation.PopModalAsync();
                else { Actividad.Finish(); nota = "la actividad terminó (atrás en la raíz)"; }
            });
            return nota;
        }

        /// <summary>El diálogo abierto que no deja tocar la página (el último), o null.</summary>
        object Modal() => Abiertos().LastOrDefault(o => !(o is Peticion p) || p.Tipo == "alerta");

        IEnumerable<object> Abiertos()
        {
            List<object> l;
            lock (Telefono.Dialogos) l = Telefono.Dialogos.Where(d => d switch
            {
                AlertArguments a => !a.Result.Task.IsCompleted,
                ActionSheetArguments s => !s.Result.Task.IsCompleted,
                PromptArguments p => !p.Result.Task.IsCompleted,
                AlertDialog n => n.Abierto,
                _ => false,
            }).ToList();
            lock (Anfitrion.Anfitrion.Pendientes) l.AddRange(Anfitrion.Anfitrion.Pendientes);
            l.RemoveAll(viejos.Contains);
            foreach (var o in l) if (!orden.ContainsKey(o)) orden[o] = ++contador;
            return l.OrderBy(o => orden[o]).ToList();
        }

        /// <summary>Contesta lo último que se abrió: alerta, hoja de opciones, pregunta, diálogo nativo
        /// o alerta/snackbar de un plugin, con el botón de ese texto (a una pregunta, el texto escrito).</summary>
        string Responde(string texto)
        {
            var d = Abiertos().LastOrDefault(o => !(o is Peticion p) || p.Tipo == "alerta" || p.Tipo == "snackbar");
            if (d == null) return "no hay nada que contestar";
            bool ok = true;
            EnHilo(() =>
            {
                switch (d)
                {
                    case AlertArguments a:
                        if (Igual(a.Accept, texto)) a.SetResult(true); else if (Igual(a.Cancel, texto)) a.SetResult(false); else ok = false;
                        break;
                    case ActionSheetArguments s:
                        var boton = (s.Buttons ?? new string[0]).Concat(new[] { s.Destruction, s.Cancel }).FirstOrDefault(b => Igual(b, texto));
                        if (boton != null) s.SetResult(boton); else ok = false;
                        break;
                    case PromptArguments q: q.SetResult(Igual(q.Cancel, texto) ? null : texto); break;
                    case AlertDialog n: if (Igual(n.BotonPositivo, texto)) n.Pulsa(); else ok = false; break;
                    case Peticion p:
                        var op = p.Opciones.FirstOrDefault(o => Igual(o, texto));
                        if (op != null) p.Responder(op); else ok = false;
                        break;
                }
            });
            return ok ? null : "no hay botón «" + texto + "» en: " + Dialogo(d);
        }

        string Contesta(string texto, params string[] tipos)
        {
            var p = Abiertos().OfType<Peticion>().LastOrDefault(x => tipos.Contains(x.Tipo));
            if (p == null) return "nadie espera " + string.Join(" ni ", tipos);
            EnHilo(() => p.Responder(texto));
            return null;
        }

        /// <summary>Los servicios de la app de ese tipo a los que el manifiesto da esa acción.</summary>
        IEnumerable<T> Servicios<T>(string accion)
        {
            XNamespace a = "http://schemas.android.com/apk/res/android";
            var manifiesto = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            var nombres = manifiesto.Descendants("service")
                .Where(s => s.Descendants("action").Any(x => (string)x.Attribute(a + "name") == accion))
                .Select(s => (string)s.Attribute(a + "name")).ToList();
            return ensamblado.GetTypes().Where(t => typeof(T).IsAssignableFrom(t)
                && nombres.Contains(t.GetCustomAttribute<ServiceAttribute>()?.Name ?? t.Namespace.ToLowerInvariant() + "." + t.Name))
                .Select(t => (T)Activator.CreateInstance(t)).ToList();
        }

        /// <summary>Un token nuevo, como Firebase: NEW_TOKEN al servicio de mensajes (OnNewToken) y
        /// OnTokenRefresh a los de INSTANCE_ID_EVENT.</summary>
        void DaToken()
        {
            foreach (var s in Servicios<FirebaseMessagingService>(FirebaseMessagingService.AccionMensaje))
            {
                var intent = new Intent(FirebaseMessagingService.AccionToken);
                intent.Extras.PutString("token", Telefono.TokenFirebase);
                EnSegundoPlano(() => s.HandleIntent(intent));
            }
            foreach (var s in Servicios<Firebase.Iid.FirebaseInstanceIdService>("com.google.firebase.INSTANCE_ID_EVENT"))
                EnSegundoPlano(s.OnTokenRefresh);
        }

        /// <summary>Un mensaje de Firebase con esos datos, al servicio que el manifiesto le da.</summary>
        string Push(string json)
        {
            var datos = JObject.Parse(json);
            var intent = new Intent(FirebaseMessagingService.AccionMensaje);
            foreach (var p in datos.Properties())
                intent.Extras.PutString(p.Name, p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));
            var servicio = Servicios<FirebaseMessagingService>(FirebaseMessagingService.AccionMensaje).FirstOrDefault();
            if (servicio == null) return "el manifiesto no da el mensaje a ningún servicio";
            EnSegundoPlano(() => servicio.HandleIntent(intent));
            return null;
        }

        /// <summary>Tocar la notificación: su PendingIntent inicia MainActivity (SingleTop con la
        /// actividad arriba: ésta vuelve al frente) y, si es AutoCancel, se quita.</summary>
        string Notificacion(string n)
        {
            Notification no;
            lock (Telefono.Notificaciones) no = Telefono.Notificaciones.ElementAtOrDefault(int.Parse(n));
            if (no == null || canceladas.Contains(no)) return "no hay notificación " + n;
            if (no.AutoCancelar) canceladas.Add(no);
            var pi = no.Intencion;
            if (pi == null || canceladas.Contains(pi)) return null;
            if (pi.Flags.HasFlag(PendingIntentFlags.OneShot)) canceladas.Add(pi);
            var intent = pi.Intent;
            string extras = string.Join(", ", intent.Extras.KeySet().Select(k => k + "=" + intent.Extras.GetString(k)));
            // For a SingleTop intent aimed at the activity already running, this only logs the
            // extras and calls PerformResume. Android would first pause the activity and hand the
            // new intent to OnNewIntent. Android also takes this path when the activity itself
            // declares LaunchMode SingleTop, while this check reads only the flags on the intent.
            if (intent.Component == tipoActividad && Actividad != null && !Actividad.IsFinishing && intent.Flags.HasFlag(ActivityFlags.SingleTop))
            {
                Anota("[Inicia] " + tipoActividad.Name + " (ya arriba: vuelve al frente) " + extras);
                Actividad.PerformResume();
            }
            else if (intent.Component != null && typeof(Activity).IsAssignableFrom(intent.Component))
            {
                if (intent.Component != tipoActividad) return "se abriría " + intent.Component.Name;
                Anota("[Inicia] " + tipoActividad.Name + " " + extras);
                // Lanza swaps Actividad for a new instance and leaves the old one as it is.
                // Android would pause and stop the previous activity when another instance starts
                // on top of it.
                Lanza(intent);
            }
            return null;
        }
        #endregion

        #region Lo que se ve
        void Anota(string suceso) { lock (sucesos) sucesos.Add(suceso); }

        static string Describe(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            string donde = new StackTrace(e).GetFrames().Select(f => f.GetMethod()).FirstOrDefault(m => m?.DeclaringType?.Namespace?.StartsWith("BrataLio") == true) is MethodBase m
                ? " (en " + m.DeclaringType.Name + "." + m.Name + ")" : "";
            return "[Error] " + e.GetType().Name + ": " + e.Message + donde;
        }

        static string Botones(params string[] b) => "{" + string.Join(" | ", b.Where(x => !string.IsNullOrEmpty(x))) + "}";

        static string Dialogo(object d) => d switch
        {
            AlertArguments a => "[Alerta] " + a.Title + ": " + a.Message + " " + Botones(a.Accept, a.Cancel),
            ActionSheetArguments s => "[Opciones] " + s.Title + " " + Botones((s.Buttons ?? new string[0]).Concat(new[] { s.Destruction, s.Cancel }).ToArray()),
            PromptArguments p => "[Pregunta] " + p.Title + ": " + p.Message + " " + Botones(p.Accept, p.Cancel),
            AlertDialog n => "[Diálogo] " + n.Titulo + ": " + n.Mensaje + " " + Botones(n.BotonPositivo),
            Peticion p when p.Tipo == "alerta" || p.Tipo == "snackbar" => "[" + (p.Tipo == "alerta" ? "Alerta" : "Snackbar") + "] " + p.Texto?.Replace('\n', ' ') + " " + Botones(p.Opciones.ToArray()),
            Peticion p => "[Espera " + p.Tipo + "] " + p.Texto + " (" + (p.Tipo switch { "escaneo" => "scan <texto>", "gps" => "gps <lat> <lon>", _ => "photo <archivo>" }) + ")",
            _ => d.ToString(),
        };

        /// <summary>Un indicador de actividad a la vista (fuera de las filas): la página sigue ocupada.</summary>
        static bool Girando()
        {
            bool g = false;
            EnHilo(() => g = Pantalla.Controles(Pantalla.Camino()).Any(c => c.Tipo == "Girando"));
            return g;
        }

        string Cargando()
        {
            List<string> l;
            lock (Anfitrion.Anfitrion.Avisos) l = Anfitrion.Anfitrion.Avisos.Skip(cargaDesde).ToList();
            string ultimo = l.LastOrDefault(a => a.StartsWith("cargando:") || a.StartsWith("fin de carga:"));
            return ultimo != null && ultimo.StartsWith("cargando:") ? ultimo.Substring(9).Trim() : null;
        }

        static List<T> Nuevos<T>(List<T> lista, ref int visto)
        {
            List<T> l;
            lock (lista) { l = lista.Skip(visto).ToList(); visto = lista.Count; }
            return l;
        }

        string Muestra()
        {
            var sb = new StringBuilder();
            EnHilo(() => { var camino = Pantalla.Camino(); sb.Append(Pantalla.Escribe(camino, Pantalla.Controles(camino))); });
            foreach (var d in Abiertos()) sb.Append("  ").Append(Dialogo(d)).Append('\n');
            string carga = Cargando();
            if (carga != null) sb.Append("  [Cargando] ").Append(carga).Append('\n');
            foreach (var a in Nuevos(Anfitrion.Anfitrion.Avisos, ref avisos))
            {
                int i = a.IndexOf(": ");
                string tipo = i < 0 ? a : a.Substring(0, i), texto = i < 0 ? "" : a.Substring(i + 2);
                string r = tipo switch { "aviso" => "Aviso", "navegador" => "Abre", "lanzador" => "Abre", "llamada" => "Llama", "voz" => "Voz", _ => null };
                if (r != null) sb.Append("  [").Append(r).Append("] ").Append(texto).Append('\n');
            }
            foreach (var h in Nuevos(Telefono.Hablado, ref hablados)) sb.Append("  [Voz] ").Append(h).Append('\n');
            foreach (var u in Nuevos(Telefono.UrisAbiertas, ref uris)) sb.Append("  [Abre] ").Append(u).Append('\n');
            foreach (var i in Nuevos(Telefono.ActividadesIniciadas, ref actividades)) sb.Append("  [Abre] ").Append(i.Action ?? i.Component?.Name).Append('\n');
            int primera = notificaciones;
            foreach (var n in Nuevos(Telefono.Notificaciones, ref notificaciones))
                sb.Append("  [Notificación ").Append(primera++).Append("] ").Append(n.Titulo).Append(": ").Append(n.Texto).Append('\n');
            if (Nuevos(Telefono.Terminadas, ref terminadas).Count > 0 || Telefono.SalidaPedida != salida)
            {
                salida = Telefono.SalidaPedida;
                sb.Append("  [La app se cerró]\n");
            }
            lock (sucesos) { foreach (var s in sucesos) sb.Append("  ").Append(s).Append('\n'); sucesos.Clear(); }
            return sb.ToString();
        }
        #endregion

        /// <summary>Cuenta las peticiones HTTP en curso (eventos de System.Net.Http).</summary>
        sealed class Http : EventListener
        {
            static Http unico;
            static int enCurso;
            public static int EnCurso => Volatile.Read(ref enCurso);
            public static void Escuchar() { lock (typeof(Http)) unico ??= new Http(); }

            protected override void OnEventSourceCreated(EventSource fuente)
            {
                if (fuente.Name == "System.Net.Http") EnableEvents(fuente, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref enCurso);
                else if (e.EventName == "RequestStop" && Interlocked.Decrement(ref enCurso) < 0) Interlocked.Exchange(ref enCurso, 0);
            }
        }
    }
}
