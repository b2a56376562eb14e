// Stands in for Plugin.Settings (Xam.Plugins.Settings): CrossSettings.Current with the string, bool
// and int values that Service/Configuracion reads and writes, kept in "ajustes.txt" in the app's
// data folder (Stubs.DatosApp.Carpeta). A string set to "" or null clears its key, so the key's
// default comes back (LoginPage clears the chosen door that way).
using System.Globalization;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        void AddOrUpdateValue(string key, string value);
        void AddOrUpdateValue(string key, bool value);
        void AddOrUpdateValue(string key, int value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new Ajustes();
    }

    sealed class Ajustes : ISettings
    {
        readonly Stubs.Almacen almacen = new Stubs.Almacen("ajustes.txt");

        public string GetValueOrDefault(string key, string defaultValue) => almacen.Obtener(key) ?? defaultValue;
        public bool GetValueOrDefault(string key, bool defaultValue) =>
            bool.TryParse(almacen.Obtener(key), out bool v) ? v : defaultValue;
        public int GetValueOrDefault(string key, int defaultValue) =>
            int.TryParse(almacen.Obtener(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;

        public void AddOrUpdateValue(string key, string value) => almacen.Poner(key, string.IsNullOrEmpty(value) ? null : value);
        public void AddOrUpdateValue(string key, bool value) => almacen.Poner(key, value.ToString());
        public void AddOrUpdateValue(string key, int value) => almacen.Poner(key, value.ToString(CultureInfo.InvariantCulture));
    }
}
