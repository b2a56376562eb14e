// Stands in for Xamarin.Essentials (served, but it throws here): Preferences and SecureStorage are
// files in the app's data folder ("preferencias.txt", "almacen-seguro.txt"); Browser, Launcher and
// TextToSpeech are handed to the host as notices; Geolocation reads the host's GPS; permissions
// are granted unless the host lists them in Permissions.Negados (a request then asks the host).
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Stubs.Anfitrion;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly Stubs.Almacen almacen = new Stubs.Almacen("preferencias.txt");
        public static string Get(string key, string defaultValue) => almacen.Obtener(key) ?? defaultValue;
        public static void Set(string key, string value) => almacen.Poner(key, value);
    }

    public static class SecureStorage
    {
        static readonly Stubs.Almacen almacen = new Stubs.Almacen("almacen-seguro.txt");
        /// <summary>
        /// Como en el teléfono, la lectura termina después: en la cola del hilo principal si se pide
        /// desde él, y quien la espera sigue ahí cuando el hilo queda libre.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            var lectura = new TaskCompletionSource<string>();
            var hilo = SynchronizationContext.Current;
            if (hilo != null) hilo.Post(_ => lectura.SetResult(almacen.Obtener(key)), null);
            else Task.Run(() => lectura.SetResult(almacen.Obtener(key)));
            return lectura.Task;
        }
        public static Task SetAsync(string key, string value)
        {
            almacen.Poner(key, value);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { External }
    public enum BrowserTitleMode { Show }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, null);
        public static Task OpenAsync(string uri, BrowserLaunchOptions options)
        {
            Anfitrion.Avisar("navegador", uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Anfitrion.Avisar("lanzador", uri);
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var p = Plugin.Geolocator.CrossGeolocator.Current.Ultima;
            return Task.FromResult(p == null ? null : new Location(p.Latitude, p.Longitude));
        }
    }

    public enum PermissionStatus { Denied, Granted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Camera : BasePermission { }
        public class LocationAlways : BasePermission { }
        public class StorageWrite : BasePermission { }

        /// <summary>Anfitrión: los permisos (por nombre de clase, p. ej. "LocationAlways") que el usuario aún no concede.</summary>
        public static readonly HashSet<string> Negados = new HashSet<string>();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(Negados.Contains(typeof(TPermission).Name) ? PermissionStatus.Denied : PermissionStatus.Granted);

        /// <summary>Un permiso no concedido se pide al usuario (alerta del anfitrión: Permitir o Denegar).</summary>
        public static async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            string nombre = typeof(TPermission).Name;
            if (Negados.Contains(nombre) && await Anfitrion.Pedir("alerta", "¿Permitir a BrataLio el permiso " + nombre + "?", "Permitir", "Denegar").Respuesta != "Permitir")
                return PermissionStatus.Denied;
            Negados.Remove(nombre);
            return PermissionStatus.Granted;
        }
    }

    public class SpeechOptions
    {
        public float? Pitch { get; set; }
        public float? Volume { get; set; }
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text, SpeechOptions settings = default, CancellationToken cancelToken = default)
        {
            Anfitrion.Avisar("voz", text);
            return Task.CompletedTask;
        }
    }
}
