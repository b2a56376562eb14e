// Stands in for Plugin.Geolocator (Xam.Plugin.Geolocator): the GPS is fed by the host
// (Stubs.Anfitrion.Anfitrion.MoverGps). GetPositionAsync answers with the last fix, or waits for
// one as a "gps" request; PositionChanged is raised on each move while listening.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }

    public class PositionErrorEventArgs : EventArgs { }

    public enum ActivityType { AutomotiveNavigation }

    public class ListenerSettings
    {
        public ActivityType ActivityType { get; set; }
        public bool AllowBackgroundUpdates { get; set; }
        public bool DeferLocationUpdates { get; set; }
        public bool ListenForSignificantChanges { get; set; }
        public bool PauseLocationUpdatesAutomatically { get; set; }
        public double? DeferralDistanceMeters { get; set; }
        public TimeSpan? DeferralTime { get; set; }
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static Geolocalizador Current { get; } = new Geolocalizador();
    }

    public sealed class Geolocalizador
    {
        /// <summary>Última posición que dio el anfitrión (null: aún sin señal).</summary>
        public Position Ultima { get; private set; }
        public bool IsListening { get; private set; }
        public double DesiredAccuracy { get; set; } = 100;

        public event EventHandler<PositionEventArgs> PositionChanged;
        // El GPS del anfitrión no falla: nunca hay errores que avisar.
        public event EventHandler<PositionErrorEventArgs> PositionError { add { } remove { } }

        /// <summary>
        /// StartListeningAsync ignores its minimum time and distance, so every host move raises
        /// PositionChanged while listening, whereas Plugin.Geolocator filters updates by those
        /// limits.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false,
            ListenerSettings listenerSettings = null)
        {
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        public async Task<Position> GetPositionAsync()
        {
            // Once any fix exists, GetPositionAsync returns it as is, unlike Plugin.Geolocator,
            // which reads a fresh position from the device.
            if (Ultima != null) return Ultima;
            string[] r = ((await Stubs.Anfitrion.Anfitrion.Pedir("gps", "posición actual").Respuesta) ?? "").Split(',');
            if (Ultima == null && r.Length == 2 && double.TryParse(r[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                && double.TryParse(r[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                Mover(lat, lon);
            return Ultima;
        }

        internal void Mover(double lat, double lon)
        {
            Ultima = new Position(lat, lon);
            if (IsListening) PositionChanged?.Invoke(this, new PositionEventArgs(Ultima));
        }
    }
}
