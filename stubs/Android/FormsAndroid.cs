// Stands in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity, the renderer
// bases) and Xamarin.Forms.Maps.Android.MapRenderer. Forms.Init sets Xamarin.Forms 5 up on this
// machine: Device.PlatformServices (main thread = Telefono's queue, timers that tick, plain named
// sizes, OpenUri handed to the host), Device.Info, an ISystemResourcesProvider, and registers the
// [assembly: ExportRenderer]/[Dependency] attributes. LoadApplication shows the app as Android's
// platform would: pages are platform-enabled, MainPage appears, and page alerts, action sheets and
// prompts wait in Telefono.Dialogos for the host's answer.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Stubs.Anfitrion;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        static Platform.Android.ServiciosPlataforma servicios;

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            // Un arranque nuevo es otro proceso: los relojes de la app anterior ya no corren.
            servicios?.Detiene();
            Device.PlatformServices = servicios = new Platform.Android.ServiciosPlataforma();
            Device.Info = new Platform.Android.InfoDispositivo();
            // The idiom is always Phone here, whereas Xamarin.Forms on Android picks Tablet or
            // Phone from the device's screen configuration.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.RecursosSistema>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            // Las [assembly: Dependency] de la cabecera, aunque DependencyService ya se hubiera
            // iniciado sin su ensamblado (pasa en un proceso de pruebas).
            var registra = typeof(DependencyService).GetMethods().First(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1);
            var implementor = typeof(DependencyAttribute).GetProperty("Implementor", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (var d in activity.GetType().Assembly.GetCustomAttributes<DependencyAttribute>())
                registra.MakeGenericMethod((Type)implementor.GetValue(d)).Invoke(null, null);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        static readonly object suscriptor = new object();
        static bool suscrito;

        /// <summary>Application.Current = la app; corre su OnStart y muestra su MainPage.</summary>
        protected void LoadApplication(Application application)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));
            if (!suscrito)
            {
                suscrito = true;
                // Lo que pide una página de una app anterior (otro proceso, ya terminado) no se ve.
                MessagingCenter.Subscribe<Page, AlertArguments>(suscriptor, "Xamarin.SendAlert", (p, a) => { if (DeEstaApp(p)) Telefono.Anota(Telefono.Dialogos, (object)a); });
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(suscriptor, "Xamarin.ShowActionSheet", (p, a) => { if (DeEstaApp(p)) Telefono.Anota(Telefono.Dialogos, (object)a); });
                MessagingCenter.Subscribe<Page, PromptArguments>(suscriptor, "Xamarin.SendPrompt", (p, a) => { if (DeEstaApp(p)) Telefono.Anota(Telefono.Dialogos, (object)a); });
            }
            Application.SetCurrentApplication(application);
            Habilita(application);
            application.DescendantAdded += (s, e) => Habilita(e.Element);
            application.ModalPushing += (s, e) => { Habilita(e.Modal); e.Modal.DescendantAdded += (s2, e2) => Habilita(e2.Element); };
            application.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) application.MainPage?.SendDisappearing(); };
            // Como Platform.SetPage de Android, la raíz nueva no conserva los modales de la anterior.
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage) || application.MainPage == null) return;
                for (var n = application.MainPage.Navigation; n.ModalStack.Count > 0;) n.PopModalAsync(false);
                Habilita(application.MainPage);
                application.MainPage.SendAppearing();
            };
            application.SendStart();
            application.MainPage?.SendAppearing();
        }

        static bool DeEstaApp(Element e)
        {
            while (e.Parent != null) e = e.Parent;
            return !(e is Application a) || a == Application.Current;
        }

        // Android da por "en la plataforma" cada elemento al que crea su vista nativa; sin eso
        // XF guarda las alertas de la página sin enviarlas.
        static void Habilita(Element e)
        {
            if (e is VisualElement v) { v.IsPlatformEnabled = true; Platform.CreaRenderer(v); }
            foreach (var hijo in ((IElementController)e).LogicalChildren) Habilita(hijo);
        }
    }

    /// <summary>Los renderers que Android crea para las vistas con uno registrado ([ExportRenderer]).</summary>
    public static class Platform
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, object> renderers = new System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, object>();

        public static object GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var r) ? r : null;

        internal static void CreaRenderer(VisualElement v)
        {
            var tipo = Registrar.Registered.GetHandlerType(v.GetType());
            // Only views whose registered handler type has a SetElement method get a renderer
            // here; Xamarin.Forms on Android gives every visual element a renderer, falling back
            // to a default one when none is registered.
            if (tipo == null || GetRenderer(v) != null || tipo.GetMethod("SetElement") == null) return;
            var r = Activator.CreateInstance(tipo, Forms.Context);
            renderers.Add(v, r);
            tipo.GetMethod("SetElement").Invoke(r, new object[] { v });
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Base de los renderers: el anfitrión les da su elemento con SetElement.</summary>
    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IRegisterable where TElement : VisualElement
    {
        /// <summary>
        /// The context is dropped here, whereas Android's ViewGroup keeps it as the view's Context.
        /// </summary>
        protected VisualElementRenderer(global::Android.Content.Context context) { }
        public TElement Element { get; private set; }

        public void SetElement(TElement element)
        {
            var anterior = Element;
            if (anterior != null) anterior.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(anterior, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
        /// <summary>
        /// Empty here, whereas Xamarin.Forms' renderer lays out its native children in OnLayout.
        /// </summary>
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }
    }

    public class EntryRenderer : VisualElementRenderer<Entry>
    {
        public EntryRenderer(global::Android.Content.Context context) : base(context) { }
        public global::Android.Widget.EditText Control { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (e.NewElement != null && Control == null) Control = new global::Android.Widget.EditText();
            // Text is copied only when the element changes, because OnElementPropertyChanged is
            // not overridden; the Xamarin.Forms EntryRenderer also pushes later Entry.Text changes
            // to the EditText.
            if (Control != null) Control.Text = e.NewElement?.Text;
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(global::Android.Content.Context context) : base(context) { }
    }

    #region Servicios de plataforma
    sealed class ServiciosPlataforma : IPlatformServices
    {
        static readonly HttpClient cliente = new HttpClient();
        readonly System.Collections.Generic.HashSet<Timer> relojes = new System.Collections.Generic.HashSet<Timer>();

        public bool IsInvokeRequired => !Telefono.EsHiloPrincipal;
        /// <summary>
        /// Always Light here, whereas Android reports the theme from the system's night-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => Telefono.Publica(action);
        public Ticker CreateTicker() => new Marcapasos();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// Every name gives Color.Default here, whereas Android's platform services resolve some
        /// named system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => cliente.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new Almacenamiento();
        public void OpenUriAction(Uri uri) => Telefono.Anota(Telefono.UrisAbiertas, uri);
        public void QuitApplication() => Telefono.SalidaPedida = true;
        /// <summary>No hay vistas nativas que medir: todo mide a lo más 100 × 40.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));

        /// <summary>Tamaños de letra de Android en dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
            NamedSize.Subtitle => 16, _ => 14,
        };

        internal void Detiene() { lock (relojes) { foreach (var r in relojes) r.Dispose(); relojes.Clear(); } }

        /// <summary>Cada tic encola el callback en el hilo principal; sigue mientras devuelva true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer reloj = null;
            reloj = new Timer(_ => Telefono.Publica(() =>
            {
                bool sigue = callback();
                lock (relojes)
                    if (sigue && relojes.Contains(reloj)) reloj.Change(interval, Timeout.InfiniteTimeSpan);
                    else { relojes.Remove(reloj); reloj.Dispose(); }
            }));
            lock (relojes) { relojes.Add(reloj); reloj.Change(interval, Timeout.InfiniteTimeSpan); }
        }

        sealed class Marcapasos : Ticker
        {
            Timer reloj;
            protected override void EnableTimer() => reloj = new Timer(_ => Telefono.Publica(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() { reloj?.Dispose(); reloj = null; }
        }

        sealed class Almacenamiento : IIsolatedStorageFile
        {
            static string Ruta(string ruta) { string raiz = Path.Combine(Stubs.DatosApp.Carpeta, "IsolatedStorage"); Directory.CreateDirectory(raiz); return Path.Combine(raiz, ruta); }
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Ruta(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Ruta(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Ruta(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Ruta(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Ruta(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Ruta(path), mode, access, share));
        }
    }

    sealed class InfoDispositivo : DeviceInfo
    {
        /// <summary>
        /// Fixed screen metrics here, whereas Android reads them from the display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class RecursosSistema : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary here, whereas Xamarin.Forms on Android supplies the built-in
        /// Device.Styles entries.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
    #endregion
}

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : Platform.Android.VisualElementRenderer<Map>
    {
        public MapRenderer(global::Android.Content.Context context) : base(context) { }

        /// <summary>El mapa nativo, listo en cuanto el renderer tiene su mapa de Forms.</summary>
        protected GoogleMap NativeMap { get; private set; }
        /// <summary>Anfitrión: lo dibujado (marcadores y polígonos).</summary>
        public GoogleMap MapaNativo => NativeMap;

        /// <summary>Como Android: un marcador por cada pin (con CreateMarker), al día con la colección Pins.</summary>
        protected override void OnElementChanged(Platform.Android.ElementChangedEventArgs<Map> e)
        {
            if (e.OldElement?.Pins is System.Collections.Specialized.INotifyCollectionChanged viejos) viejos.CollectionChanged -= PinesCambiaron;
            if (e.NewElement == null) return;
            // The map exists at once here, whereas on Android the GoogleMap only arrives
            // asynchronously once the map view reports it is ready.
            NativeMap ??= new GoogleMap();
            PinesCambiaron(null, null);
            ((System.Collections.Specialized.INotifyCollectionChanged)e.NewElement.Pins).CollectionChanged += PinesCambiaron;
        }

        void PinesCambiaron(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e?.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                foreach (Pin p in e.NewItems) NativeMap.AddMarker(CreateMarker(p));
            else
            {
                NativeMap.Marcadores.Clear();
                foreach (var p in Element.Pins) NativeMap.AddMarker(CreateMarker(p));
            }
        }

        protected virtual MarkerOptions CreateMarker(Pin pin) =>
            new MarkerOptions().SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)).SetTitle(pin.Label).SetSnippet(pin.Address);
    }
}
