/*
 * Data-access surface for notebook captures: listing captures, creating and editing one, reading
 * its data items and class rosters, and saving grades.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Cuaderno
{
    public class ConsultarDatos
    {

        /// <summary>
        /// Every method in this class ignores its arguments and returns a constant: list queries
        /// give null and save or create operations give false.
        /// </summary>
        public List<CapturaCuaderno> ObtenCapturas(String Periodo, String Nota)
        {
            // Returns null rather than an empty list, so callers must null-check before iterating.
            return null;
        }

        public Boolean CreaCaptura(string Plantel, string Ciclo, string IdClase, string Periodo, string Nota, string Captura, DateTime Fecha, Int32 Sesion)
        {
            // False here comes back whatever the inputs, so callers cannot tell a rejected capture
            // from any other outcome.
            return false;
        }

        public Boolean EditaCaptura(string Plantel, string Ciclo, string IdClase, string IdCaptura, string Periodo, string Nota, string Captura, DateTime Fecha, Int32 Sesion)
        {
            return false;
        }

        public List<DatoCaptura> ObtenDatosPorCaptura(string Plantel, string Ciclo, string IdClase, string IdCaptura)
        {
            return null;
        }

        public List<AlumnoEnCaptura> ObtenListaAlumnosClase(string Plantel, string Ciclo, string IdClase)
        {
            return null;
        }

        /// <summary>
        /// Parameters arrive as a loosely typed dictionary, so key names and value types are not
        /// checked at compile time.
        /// </summary>
        public Boolean GuardaCapturaNotasActividad(Dictionary<String, Object> oParams)
        {
            return false;
        }

        public Boolean GuardaCapturaNotas(Dictionary<String, Object> oParams)
        {
            return false;
        }

        public List<AlumnoEnCaptura> ObtenListaAlumnosClaseConCaptura(String Periodo, String Nota, String Captura, String IdClase)
        {
            return null;
        }

        public Boolean GuardaListaAlumnosClaseConCaptura(Dictionary<String, Object> oParams)
        {
            return false;
        }
    }
}
