/*
 * Account data for the VPT portal: the person, portal name, students to collect, authorized
 * people, geofences, doors, exit schedules and configuration. AlumnoRecoger and Puerta refer to
 * geofences, doors and schedules only through string ids such as IDGeocerca, IDPuerta and
 * IDHorario, and nothing here checks that these match.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class DatosCuentaVPT
    {
        public Apariencia Apariencia { get; set; }
        public Persona Persona { get; set; }
        public String PortalNombre { get; set; }
        public List<AlumnoRecoger> Alumnos { get; set; }
        public List<PersonaVPT> Autorizados { get; set; }
        public List<Geocerca> Geocercas { get; set; }
        public List<Puerta> Puertas { get; set; }
        public List<HorarioSalida> HorariosSalida { get; set; }
        public VariablesConfiguracion Configuracion { get; set; }
    }

    public class AlumnoRecoger
    {
        public String ID { get; set; }
        public String Grupo { get; set; }
        public String Matricula { get; set; }
        public String NombreCompleto { get; set; }
        public String IDGeocerca { get; set; }
        public String IDPuerta { get; set; }
        public String IDHorario { get; set; }
        public int Status { get; set; }
        public String Foto { get; set; }
    }

    public class Geocerca
    {
        public String ID { get; set; }
        public String Descripcion { get; set; }
        /// <summary>
        /// Points are strings; this type does not set their coordinate format.
        /// </summary>
        public List<String> PuntosGeocerca { get; set; }
        public String Plantel { get; set; }
        public String ZonaHoraria { get; set; }
    }

    public class Puerta
    {
        public String ID { get; set; }
        public String Descripcion { get; set; }
        public String IDGeocerca { get; set; }
        public String LatitudLongitud { get; set; }
        public List<String> PuntosPerimetroEntrega { get; set; }
    }

    /// <summary>
    /// Inicia and Termina are TimeSpan values with no date part.
    /// </summary>
    public class HorarioSalida
    {
        public String ID { get; set; }
        public TimeSpan Inicia { get; set; }
        public TimeSpan Termina { get; set; }
    }

    /// <summary>
    /// Repeats AlumnoRecoger's identity fields but adds IDTutor and drops the place, time, status
    /// and photo fields.
    /// </summary>
    public class AlumnoEntregar
    {
        public String ID { get; set; }
        public String Grupo { get; set; }
        public String Matricula { get; set; }
        public String NombreCompleto { get; set; }
        public String IDTutor { get; set; }
    }
}
