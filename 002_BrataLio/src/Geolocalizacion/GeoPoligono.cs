// Archivo nuevo (faltaba): polígono de una geocerca o de un perímetro de entrega; dice si un punto
// (la posición del tutor) está dentro, fuera o en el borde.
using System;
using System.Collections.Generic;

namespace Geolocalizacion
{
    class GeoPoligono
    {
        /// <summary>Tolerancia en grados para contar un punto como parte del borde (~1 cm).</summary>
        const double Tolerancia = 1e-7;
        readonly List<GeoPunto> vertices;

        public GeoPoligono(List<GeoPunto> puntos)
        {
            vertices = new List<GeoPunto>(puntos);
        }

        /// <summary>
        /// DENTRO, FUERA o BORDE (sobre un lado o un vértice) por el método del rayo; ERROR si el
        /// polígono tiene menos de tres vértices o falta el punto.
        /// </summary>
        public GeoPuntoEstado puntoEnPolygono(GeoPunto p)
        {
            if (p == null || vertices.Count < 3 || vertices.Contains(null))
                return GeoPuntoEstado.ERROR;
            bool dentro = false;
            for (int i = 0, j = vertices.Count - 1; i < vertices.Count; j = i++)
            {
                GeoPunto a = vertices[i], b = vertices[j];
                if (EnSegmento(p, a, b))
                    return GeoPuntoEstado.BORDE;
                if ((a.Latitud > p.Latitud) != (b.Latitud > p.Latitud)
                    && p.Longitud < (b.Longitud - a.Longitud) * (p.Latitud - a.Latitud) / (b.Latitud - a.Latitud) + a.Longitud)
                    dentro = !dentro;
            }
            return dentro ? GeoPuntoEstado.DENTRO : GeoPuntoEstado.FUERA;
        }

        static bool EnSegmento(GeoPunto p, GeoPunto a, GeoPunto b)
        {
            double cruz = (b.Latitud - a.Latitud) * (p.Longitud - a.Longitud) - (b.Longitud - a.Longitud) * (p.Latitud - a.Latitud);
            double largo = Math.Sqrt(Math.Pow(b.Latitud - a.Latitud, 2) + Math.Pow(b.Longitud - a.Longitud, 2));
            if (Math.Abs(cruz) > Tolerancia * Math.Max(largo, Tolerancia))
                return false;
            return p.Latitud >= Math.Min(a.Latitud, b.Latitud) - Tolerancia && p.Latitud <= Math.Max(a.Latitud, b.Latitud) + Tolerancia
                && p.Longitud >= Math.Min(a.Longitud, b.Longitud) - Tolerancia && p.Longitud <= Math.Max(a.Longitud, b.Longitud) + Tolerancia;
        }
    }
}
