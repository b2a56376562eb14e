// Archivo nuevo (faltaba): un punto geográfico en grados decimales.
namespace Geolocalizacion
{
    public class GeoPunto
    {
        public double Latitud { get; set; }
        public double Longitud { get; set; }

        public GeoPunto(double latitud, double longitud)
        {
            Latitud = latitud;
            Longitud = longitud;
        }
    }
}
