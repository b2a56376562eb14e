// Stands in for Mono.Android's device APIs that 003 uses: sensors (Android.Hardware), USB
// (Android.Hardware.Usb), text to speech, ringtones, network state, location providers, logcat and
// settings. The host feeds and reads them through Stubs.Anfitrion.Telefono.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Stubs.Anfitrion;

namespace Android.Hardware
{
    public interface ISensorEventListener
    {
        void OnSensorChanged(SensorEvent e);
        void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy);
    }

    public enum SensorType { Proximity = 8 }
    public enum SensorDelay { Normal = 3 }
    public enum SensorStatus { Unreliable = 0, AccuracyLow = 1, AccuracyMedium = 2, AccuracyHigh = 3 }

    public class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type) { Type = type; }
        public SensorType Type { get; }
        /// <summary>Alcance del sensor de proximidad de un teléfono común (cm): lejos = este valor.</summary>
        public float MaximumRange => 5f;
    }

    public class SensorEvent : Java.Lang.Object
    {
        /// <summary>Anfitrión: una lectura del sensor.</summary>
        public SensorEvent(Sensor sensor, params float[] values) { Sensor = sensor; Values = values; }
        public Sensor Sensor { get; }
        public IList<float> Values { get; }
    }

    public class SensorManager : Java.Lang.Object
    {
        readonly Dictionary<SensorType, Sensor> sensores = new Dictionary<SensorType, Sensor>();
        /// <summary>
        /// Every type gets a sensor here, made on first request and then reused, where Android
        /// returns null if the device lacks that sensor.
        /// </summary>
        public Sensor GetDefaultSensor(SensorType type) { lock (sensores) return sensores.TryGetValue(type, out var s) ? s : sensores[type] = new Sensor(type); }
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay samplingPeriod)
        {
            if (sensor == null) return false;
            lock (Telefono.EscuchasSensor) Telefono.EscuchasSensor.Add((listener, sensor));
            return true;
        }
    }
}

namespace Android.Hardware.Usb
{
    public class UsbDevice : Java.Lang.Object
    {
        /// <summary>Anfitrión: un dispositivo conectado (se pone en Telefono.DispositivosUsb).</summary>
        public UsbDevice(string deviceName, int vendorId, int productId) { DeviceName = deviceName; VendorId = vendorId; ProductId = productId; }
        public string DeviceName { get; }
        public int VendorId { get; }
        public int ProductId { get; }
    }

    public class UsbDeviceConnection : Java.Lang.Object
    {
        internal UsbDeviceConnection(UsbDevice device) { Device = device; }
        public UsbDevice Device { get; }
    }

    public class UsbManager : Java.Lang.Object
    {
        public const string ActionUsbDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public IDictionary<string, UsbDevice> DeviceList { get { lock (Telefono.DispositivosUsb) return new Dictionary<string, UsbDevice>(Telefono.DispositivosUsb); } }
        /// <summary>null si el dispositivo ya no está conectado o falta el permiso, como en Android.</summary>
        public UsbDeviceConnection OpenDevice(UsbDevice device) =>
            Telefono.PermisoUsb && DeviceList.ContainsKey(device.DeviceName) ? new UsbDeviceConnection(device) : null;
    }
}

namespace Android.Speech.Tts
{
    public enum QueueMode { Flush = 0, Add = 1 }
    public enum OperationResult { Error = -1, Success = 0 }

    public class TextToSpeech : Java.Lang.Object
    {
        /// <summary>El motor avisa de que está listo desde el hilo principal, después de crearse.</summary>
        public TextToSpeech(Context context, IOnInitListener listener) => Telefono.Publica(() => listener.OnInit(OperationResult.Success));

        /// <summary>
        /// Queue mode and parameters are ignored, so Flush does not cut off earlier speech as in
        /// Android; every call logs its text and returns Success.
        /// </summary>
        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params) => Habla(text);
        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId) => Habla(text);
        static OperationResult Habla(string texto) { Telefono.Anota(Telefono.Hablado, texto); return OperationResult.Success; }

        public interface IOnInitListener
        {
            void OnInit([GeneratedEnum] OperationResult status);
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Notification = 2 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string texto;
        Uri(string texto) { this.texto = texto; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => texto;
    }

    public enum ConnectivityType { Wifi = 1 }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool conectada) { IsConnected = conectada; }
        public bool IsConnected { get; }
    }

    /// <summary>La red del teléfono es la de esta máquina.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => NetworkInterface.GetIsNetworkAvailable() ? new NetworkInfo(true) : null;
        /// <summary>
        /// The network type is ignored: this reports whether any network is available, where
        /// Android answers for Wi-Fi alone.
        /// </summary>
        public NetworkInfo GetNetworkInfo(ConnectivityType networkType) => new NetworkInfo(NetworkInterface.GetIsNetworkAvailable());
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        /// <summary>
        /// Only gps can be enabled here, while Android also reports other providers such as
        /// network.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider && Telefono.GpsActivo;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) { Telefono.Anota(Telefono.Logcat, "D/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}
