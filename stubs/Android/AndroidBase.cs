// Stands in for Mono.Android's Android.Runtime, Android (Manifest), Android.Content(.PM, .Res) and
// Android.OS: contexts, intents, bundles, build version, power manager. System services come from
// Stubs.Anfitrion.Telefono, which also logs what they are asked to do.
using System;
using System.Collections.Generic;
using Stubs.Anfitrion;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Las bibliotecas no traen recursos aquí: los ids de R ya son definitivos.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity", InputMethodService = "input_method",
            LocationService = "location", NotificationService = "notification", PowerService = "power",
            SensorService = "sensor", UsbService = "usb", LayoutInflaterService = "layout_inflater";

        public Java.Lang.Object GetSystemService(string name) => Telefono.Servicio(name);
        /// <summary>
        /// Unlike Android, StartActivity creates and runs nothing: it only logs the intent to
        /// Telefono.ActividadesIniciadas.
        /// </summary>
        public void StartActivity(Intent intent) => Telefono.Anota(Telefono.ActividadesIniciadas, intent);
        public Res.Resources Resources { get; } = new Res.Resources();
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { Action = action; }

        public string Action { get; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtras(Android.OS.Bundle extras) { Extras.PutAll(extras); return this; }
        public string GetStringExtra(string name) => Extras.GetString(name);
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, SingleTop = 0x20000000 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { FullSensor = 10 }
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Any id gives a new blank Drawable here, where Android throws Resources.NotFoundException
        /// for an id it does not know.
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable();
        /// <summary>La app no trae recursos de color: como Android, un id desconocido no se encuentra.</summary>
        public Android.Graphics.Color GetColor(int id) => throw new Java.Lang.Exception("Resources$NotFoundException: 0x" + id.ToString("x"));
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> valores = new Dictionary<string, string>();
        public void PutString(string key, string value) => valores[key] = value;
        public string GetString(string key) => valores.TryGetValue(key, out var v) ? v : null;
        public IEnumerable<string> KeySet() => valores.Keys;
        internal void PutAll(Bundle otro) { foreach (var kv in otro.valores) valores[kv.Key] = kv.Value; }
    }

    public enum BuildVersionCodes { KitkatWatch = 20, M = 23, N = 24, O = 26, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => Telefono.VersionSdk;
        }
    }

    public interface IBinder { }

    [Flags]
    public enum WakeLockFlags { ScreenDim = 6, AcquireCausesWakeup = 0x10000000 }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsInteractive => Telefono.PantallaEncendida;
        public bool IsScreenOn => Telefono.PantallaEncendida;
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(levelAndFlags, tag);

        public class WakeLock : Java.Lang.Object
        {
            readonly WakeLockFlags flags; readonly string tag;
            internal WakeLock(WakeLockFlags flags, string tag) { this.flags = flags; this.tag = tag; }

            /// <summary>Con AcquireCausesWakeup enciende la pantalla (el tiempo de espera no se simula).</summary>
            public void Acquire(long timeout)
            {
                if (flags.HasFlag(WakeLockFlags.AcquireCausesWakeup)) Telefono.PantallaEncendida = true;
                Telefono.Anota(Telefono.Despertares, tag);
            }
        }
    }
}
