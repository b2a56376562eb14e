// Stand-in: the door between stubs/Android and the host (stubs/Host), which plays the phone that
// 003 runs on. It sits in Stubs.Anfitrion beside the plugins' Anfitrion. How a host uses it:
//  - Main thread: all that Android runs on its UI thread goes to one queue (Device.BeginInvoke-
//    OnMainThread, Device.StartTimer ticks, Activity.RunOnUiThread from another thread, the await
//    continuations of UI code). The host runs it with Telefono.Bombea() (the calling thread is then
//    the main thread) or Telefono.BombeaHasta(condición, ms). activity.PerformCreate(bundle) and
//    PerformResume() run OnCreate/OnResume on the main thread.
//  - Dialogs: Page.DisplayAlert / DisplayActionSheet / DisplayPromptAsync and native AlertDialogs
//    wait in Dialogos; Alerta, HojaDeAcciones, Pregunta and DialogoNativo give the oldest open one of
//    each kind; answer with .SetResult(..) (DialogoNativo: .Pulsa()).
//  - What the device did: Notificaciones (each Notify: Id, Titulo, Texto, Intencion.Intent.Extras;
//    CancelAll empties it), Canales, ActividadesIniciadas (StartActivity's Intents), Terminadas
//    (Finish), UrisAbiertas (Device.OpenUri), SalidaPedida, Hablado (TextToSpeech.Speak),
//    EscriturasUsb (bytes written to a serial port), TemasFirebase, Despertares (wake locks), Logcat.
//  - What the host feeds: DispositivosUsb (UsbManager.DeviceList), PermisoUsb, RecibeUsb(bytes)
//    (data from the attached device to the open port's listener / DataReceived),
//    EventoSensor(tipo, valores), GpsActivo, PantallaEncendida, TokenFirebase, VersionSdk.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Hardware.Usb;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Stubs.Anfitrion
{
    public static class Telefono
    {
        #region Hilo principal
        static readonly ColaPrincipal cola = new ColaPrincipal();
        static Thread hiloPrincipal;

        public static bool EsHiloPrincipal => Thread.CurrentThread == hiloPrincipal;

        /// <summary>Métodos async void empezados en el hilo principal que aún no terminan.</summary>
        public static int AsyncEnCurso => Volatile.Read(ref cola.EnCurso);

        /// <summary>Pone la acción al final de la cola del hilo principal.</summary>
        public static void Publica(Action accion) => cola.Post(_ => accion(), null);

        /// <summary>Corre la acción ya, como hilo principal (sus await vuelven a la cola).</summary>
        public static void EnHiloPrincipal(Action accion)
        {
            var previo = SynchronizationContext.Current;
            hiloPrincipal = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(cola);
            try { accion(); }
            finally { SynchronizationContext.SetSynchronizationContext(previo); }
        }

        /// <summary>Corre lo que hay en la cola (y lo que eso encole); devuelve cuántas acciones.</summary>
        public static int Bombea()
        {
            int n = 0;
            EnHiloPrincipal(() => { while (cola.Saca(out var accion)) { accion(); n++; } });
            return n;
        }

        /// <summary>Bombea hasta que se cumpla la condición o pasen msMaximo; dice si se cumplió.</summary>
        public static bool BombeaHasta(Func<bool> listo, int msMaximo = 10000)
        {
            var limite = DateTime.UtcNow.AddMilliseconds(msMaximo);
            while (true)
            {
                Bombea();
                if (listo()) return true;
                var resta = limite - DateTime.UtcNow;
                if (resta <= TimeSpan.Zero) return false;
                cola.Espera(resta < TimeSpan.FromMilliseconds(50) ? resta : TimeSpan.FromMilliseconds(50));
            }
        }

        sealed class ColaPrincipal : SynchronizationContext
        {
            readonly Queue<Action> pendientes = new Queue<Action>();

            public override void Post(SendOrPostCallback d, object estado)
            {
                lock (pendientes) { pendientes.Enqueue(() => d(estado)); Monitor.PulseAll(pendientes); }
            }

            public override void Send(SendOrPostCallback d, object estado)
            {
                if (EsHiloPrincipal) { d(estado); return; }
                using (var hecho = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { hecho.Set(); } }, estado);
                    hecho.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
            internal int EnCurso;
            public override void OperationStarted() => Interlocked.Increment(ref EnCurso);
            public override void OperationCompleted() => Interlocked.Decrement(ref EnCurso);
            internal bool Saca(out Action accion) { lock (pendientes) return pendientes.TryDequeue(out accion); }
            internal void Espera(TimeSpan t) { lock (pendientes) if (pendientes.Count == 0) Monitor.Wait(pendientes, t); }
        }
        #endregion

        #region Diálogos
        public static readonly List<object> Dialogos = new List<object>();
        public static AlertArguments Alerta => Abierto<AlertArguments>(a => !a.Result.Task.IsCompleted);
        public static ActionSheetArguments HojaDeAcciones => Abierto<ActionSheetArguments>(a => !a.Result.Task.IsCompleted);
        public static PromptArguments Pregunta => Abierto<PromptArguments>(a => !a.Result.Task.IsCompleted);
        public static AlertDialog DialogoNativo => Abierto<AlertDialog>(d => d.Abierto);

        static T Abierto<T>(Func<T, bool> abierto) where T : class { lock (Dialogos) return Dialogos.OfType<T>().FirstOrDefault(abierto); }
        #endregion

        #region Lo que hizo el teléfono
        public static readonly List<Notification> Notificaciones = new List<Notification>();
        public static readonly Dictionary<string, NotificationChannel> Canales = new Dictionary<string, NotificationChannel>();
        public static readonly List<Intent> ActividadesIniciadas = new List<Intent>();
        public static readonly List<Activity> Terminadas = new List<Activity>();
        public static readonly List<Uri> UrisAbiertas = new List<Uri>();
        public static readonly List<string> Hablado = new List<string>();
        public static readonly List<byte[]> EscriturasUsb = new List<byte[]>();
        public static readonly List<string> TemasFirebase = new List<string>();
        public static readonly List<string> Despertares = new List<string>();
        public static readonly List<string> Logcat = new List<string>();
        public static bool SalidaPedida { get; internal set; }

        internal static void Anota<T>(List<T> lista, T valor) { lock (lista) lista.Add(valor); }
        #endregion

        #region Lo que da el anfitrión
        public static readonly Dictionary<string, UsbDevice> DispositivosUsb = new Dictionary<string, UsbDevice>();
        public static bool PermisoUsb { get; set; } = true;
        public static bool GpsActivo { get; set; } = true;
        public static bool PantallaEncendida { get; set; } = true;
        public static string TokenFirebase { get; set; }
        public static BuildVersionCodes VersionSdk { get; set; } = BuildVersionCodes.Q;

        /// <summary>Datos que llegan de los dispositivos USB: a cada uno, el último puerto que empezó a leerlo.</summary>
        public static void RecibeUsb(byte[] datos)
        {
            Action<byte[]>[] lectores;
            lock (LectoresUsb) lectores = LectoresUsb.Values.ToArray();
            foreach (var lector in lectores) lector(datos);
        }

        /// <summary>Un evento del sensor de ese tipo, entregado en el hilo principal a quien escucha.</summary>
        public static void EventoSensor(SensorType tipo, params float[] valores)
        {
            (ISensorEventListener, Sensor)[] escuchas;
            lock (EscuchasSensor) escuchas = EscuchasSensor.ToArray();
            foreach (var (escucha, sensor) in escuchas)
                if (sensor.Type == tipo)
                    Publica(() => escucha.OnSensorChanged(new SensorEvent(sensor, valores)));
        }

        internal static readonly Dictionary<object, Action<byte[]>> LectoresUsb = new Dictionary<object, Action<byte[]>>();
        internal static readonly List<(ISensorEventListener, Sensor)> EscuchasSensor = new List<(ISensorEventListener, Sensor)>();
        internal static Assembly EnsambladoApp;

        static readonly Dictionary<string, Java.Lang.Object> servicios = new Dictionary<string, Java.Lang.Object>
        {
            [Context.NotificationService] = new NotificationManager(),
            [Context.PowerService] = new PowerManager(),
            [Context.UsbService] = new UsbManager(),
            [Context.SensorService] = new SensorManager(),
            [Context.LocationService] = new Android.Locations.LocationManager(),
            [Context.ConnectivityService] = new Android.Net.ConnectivityManager(),
            [Context.InputMethodService] = new Android.Views.InputMethods.InputMethodManager(),
            [Context.LayoutInflaterService] = new Android.Views.LayoutInflater(),
        };

        internal static Java.Lang.Object Servicio(string nombre) => servicios.TryGetValue(nombre, out var s) ? s : null;
        #endregion
    }
}
