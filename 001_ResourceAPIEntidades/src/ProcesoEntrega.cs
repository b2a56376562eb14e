/*
 * Data carriers for handing pupils over to tutors. ProcesoEntrega is one hand-over record, and its
 * Status shares its values with the BrataLio.Core enums CodigosEntrega and EstadoEntrega.
 * PersonaVPT is a person found by search, together with their phones.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    /// <summary>
    /// Registro del proceso de entrega de un alumno a su tutor (procesoentrega/*). Status toma los
    /// valores de ProcesoEntregaStatus.
    /// </summary>
    public class ProcesoEntrega
    {
        public String           Portal { get; set; }
        public long             Alumno { get; set; }
        public String           AlumnoNombre { get; set; }
        public String           Grupo { get; set; }
        public long             Tutor { get; set; }
        public String           TutorNombre { get; set; }
        public String           TutorPosicion { get; set; }
        public int              TutorDistancia { get; set; }
        public HorarioSalida    Horario { get; set; }
        public DateTime         Fecha { get; set; }
        /// <summary>
        /// Hora is a TimeSpan kept apart from the Fecha date, unlike PersonaIngreso, which uses
        /// DateTime for both fields.
        /// </summary>
        public TimeSpan         Hora { get; set; }
        /// <summary>
        /// Utils matches this int? to the string Puerta.ID through Convert.ToString: 3 becomes "3",
        /// and null becomes "", which finds no door unless a door has an empty ID, so the door text
        /// stays "".
        /// </summary>
        public int?             PuntoEntrega { get; set; }
        /// <summary>
        /// Status is a short?, so the enum values have to be cast to it, and null means that no
        /// status has been set.
        /// </summary>
        public short?           Status { get; set; }
        public long?            Entrgo { get; set; }
        public long?            GuardiaGrupo { get; set; }
        public long?            GuardiaCancelo { get; set; }
    }

    /// <summary>
    /// Persona autorizada para recoger alumnos (resources/bratalio/busquedapersonas).
    /// </summary>
    public class PersonaVPT
    {
        /// <summary>
        /// Id is a string here, unlike the long person ids in ProcesoEntrega.
        /// </summary>
        public String           Id { get; set; }
        public String           Nombre { get; set; }
        public String           ApPaterno { get; set; }
        public String           ApMaterno { get; set; }
        public String           Foto { get; set; }
        public List<Telefono>   Telefonos { get; set; }
    }
}
