// Archivo nuevo (faltaba): lectura de puntos "lat,lon" o "lat lon" (punto decimal, cultura invariante) y
// distancia entre dos puntos.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Geolocalizacion
{
    public class Utilerias
    {
        /// <summary>Las dos partes de "lat,lon", "lat, lon" o "lat lon" (la que manda Recoger); arreglo vacío si no hay texto.</summary>
        public string[] Cadena2LatitudLongitud(string cadena)
        {
            if (string.IsNullOrEmpty(cadena))
                return new string[0];
            return cadena.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>El punto de "lat,lon"; null si faltan partes, excepción si un número no se lee.</summary>
        public GeoPunto CadenaGeoPunto(string cadena)
        {
            string[] partes = Cadena2LatitudLongitud(cadena);
            if (partes.Length < 2)
                return null;
            return new GeoPunto(double.Parse(partes[0], CultureInfo.InvariantCulture), double.Parse(partes[1], CultureInfo.InvariantCulture));
        }

        /// <summary>Distancia en metros sobre la Tierra (fórmula del haversine).</summary>
        public double CalculaDistancia(double latOrigen, double lonOrigen, double latDestino, double lonDestino)
        {
            const double RadioTierra = 6371000;
            double dLat = Radianes(latDestino - latOrigen), dLon = Radianes(lonDestino - lonOrigen);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(Radianes(latOrigen)) * Math.Cos(Radianes(latDestino)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return RadioTierra * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>Un polígono necesita al menos tres puntos leídos.</summary>
        public bool GeoPoligonoEsValido(List<GeoPunto> puntos) => puntos != null && puntos.Count >= 3 && !puntos.Contains(null);

        static double Radianes(double grados) => grados * Math.PI / 180;
    }
}
