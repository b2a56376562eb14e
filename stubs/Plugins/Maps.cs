// Stands in for Xamarin.Forms.Maps: a Map is a plain view that keeps its pins, whether it shows the
// user, and the region it was last moved to; Position, MapSpan and Distance are plain values. The
// Android renderer base (Xamarin.Forms.Maps.Android.MapRenderer) is in stubs/Android.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }

        public static bool operator ==(Position a, Position b) => a.Latitude == b.Latitude && a.Longitude == b.Longitude;
        public static bool operator !=(Position a, Position b) => !(a == b);
        public override bool Equals(object obj) => obj is Position p && p == this;
        public override int GetHashCode() => Latitude.GetHashCode() ^ Longitude.GetHashCode();
    }

    public struct Distance
    {
        public Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, Distance radius) { Center = center; Radius = radius; }
        public Position Center { get; }
        public Distance Radius { get; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public enum PinType { Place }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public bool IsShowingUser { get; set; }
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }
}
