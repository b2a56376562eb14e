// Stand-in: the one door between the plugin stand-ins and the host (stubs/Host), which plays the
// phone's screen and devices.
// How a host uses it:
//  - set Anfitrion.Actual to its IAnfitrion (optional: without it nothing is printed, all is kept);
//  - Aviso(tipo, texto) tells it of something shown or done that needs no answer: "cargando",
//    "fin de carga", "aviso" (toast), "navegador", "lanzador", "llamada", "voz". They are also kept
//    in Anfitrion.Avisos, which the host may print and clear;
//  - Peticion(p) tells it of a request that waits for the person or the device: "alerta",
//    "snackbar", "escaneo", "foto", "galeria", "gps". Open ones stay in Anfitrion.Pendientes; the
//    host (or a test) answers with p.Responder(texto): a button's text, the scanned text, a photo
//    file's path, "lat,lon"; Responder(null) is "cancel". The app may withdraw one (p.Dispose()).
//  - Anfitrion.MoverGps(lat, lon) moves this phone (Geolocator's events, Essentials' Geolocation).
// The popup stack is read from Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Stubs.Anfitrion
{
    public interface IAnfitrion
    {
        void Aviso(string tipo, string texto);
        void Peticion(Peticion peticion);
    }

    public sealed class Peticion : IDisposable
    {
        readonly TaskCompletionSource<string> respuesta =
            new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal Peticion(string tipo, string texto, string[] opciones)
        {
            Tipo = tipo; Texto = texto; Opciones = opciones ?? new string[0];
        }

        public string Tipo { get; }
        public string Texto { get; }
        public IReadOnlyList<string> Opciones { get; }
        public Task<string> Respuesta => respuesta.Task;

        /// <summary>Contesta la petición (null = cancelar); false si ya estaba cerrada.</summary>
        public bool Responder(string texto)
        {
            lock (Anfitrion.Pendientes) Anfitrion.Pendientes.Remove(this);
            return respuesta.TrySetResult(texto);
        }

        public void Dispose() => Responder(null);
    }

    public static class Anfitrion
    {
        public static IAnfitrion Actual { get; set; }
        public static readonly List<string> Avisos = new List<string>();
        public static readonly List<Peticion> Pendientes = new List<Peticion>();

        public static void Avisar(string tipo, string texto)
        {
            lock (Avisos) Avisos.Add(tipo + ": " + texto);
            Actual?.Aviso(tipo, texto);
        }

        public static Peticion Pedir(string tipo, string texto, params string[] opciones)
        {
            var p = new Peticion(tipo, texto, opciones);
            lock (Pendientes) Pendientes.Add(p);
            Actual?.Peticion(p);
            return p;
        }

        /// <summary>El GPS del teléfono se mueve a (lat, lon).</summary>
        public static void MoverGps(double lat, double lon)
        {
            Plugin.Geolocator.CrossGeolocator.Current.Mover(lat, lon);
            List<Peticion> gps;
            lock (Pendientes) gps = Pendientes.FindAll(p => p.Tipo == "gps");
            foreach (var p in gps)
                p.Responder(lat.ToString(CultureInfo.InvariantCulture) + "," + lon.ToString(CultureInfo.InvariantCulture));
        }
    }
}
