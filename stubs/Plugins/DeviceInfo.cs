// Stands in for Plugin.DeviceInfo (Xam.Plugin.DeviceInfo): this machine reports itself as an
// Android phone named after the machine, with an id kept in "dispositivo.txt" in the app's data
// folder. GenerateAppId takes the parameter names that Core/Seguridad uses.
using System;
using System.IO;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Unknown, Android, iOS, Other }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static InfoDispositivo Current { get; } = new InfoDispositivo();
    }

    public sealed class InfoDispositivo
    {
        public Platform Platform => Platform.Android;
        public string Model => Environment.MachineName;

        /// <summary>Identificador del dispositivo: se crea la primera vez y se conserva.</summary>
        public string Id
        {
            get
            {
                string ruta = Path.Combine(Stubs.DatosApp.Carpeta, "dispositivo.txt");
                lock (this)
                {
                    if (!File.Exists(ruta)) File.WriteAllText(ruta, Guid.NewGuid().ToString("N"));
                    return File.ReadAllText(ruta).Trim();
                }
            }
        }

        public string GenerateAppId(bool useNamespaceNativeId = false, string shortPersonName = null, string shortProductName = null) =>
            shortPersonName + shortProductName + "-" + (useNamespaceNativeId ? Id : Guid.NewGuid().ToString("N"));
    }
}
