/*
 * Data carriers for the entry-control flow. ConfiguracionBSE holds a school's settings, and
 * Utils.CargarConfiguracionBSE copies them into Configuracion.ConfiguracionBSE only when the
 * server reply has no error, so a failed call keeps the previous settings. FlujoBSE carries one
 * person's entry decision and nests a CuestionarioCOVID with its questions, together with the
 * person's enrolments. PersonaIngreso is one stored entry. None of these types holds logic, and
 * their nullable members let a missing value stay apart from false or zero.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    /// <summary>
    /// Configuración del control de ingreso (biosafe/obtenconfiguracionbse): horario de operación,
    /// aceptación de términos y las opciones de cuestionario, temperatura y notificaciones.
    /// </summary>
    public class ConfiguracionBSE
    {
        /// <summary>
        /// The start and end of operation are full DateTime values, so each one carries a date part
        /// along with its time of day.
        /// </summary>
        public DateTime     OperacionInicio { get; set; }
        public DateTime     OperacionFin { get; set; }
        /// <summary>
        /// ActivarAceptacionTerminos turns the terms step on, and TerminosAceptados and
        /// URLAceptacion go with that step.
        /// </summary>
        public bool         ActivarAceptacionTerminos { get; set; }
        public bool         TerminosAceptados { get; set; }
        public String       URLAceptacion { get; set; }
        public bool         ActivarTomaTemperatura { get; set; }
        public bool         ActivarGrupoAsistenciaPresencial { get; set; }
        public bool         SoloAlumnosRegistradosGrupoAsistencia { get; set; }
        public bool         CuestionarioAlumnosGrupoAsistencia { get; set; }
        public bool         NotificarAlumnoRetenidoFaltaCuestionario { get; set; }
        public bool         PersonaNotificarIngreso { get; set; }
        public bool         AlumnoNotificarIngreso { get; set; }
        public bool         AlumnoNotificarTempAlta { get; set; }
        public bool         SoloTutorRespondeCuestionarioAlumno { get; set; }
        public bool         ExternosPuntoControl { get; set; }
        public bool         PedirNumeroButaca { get; set; }
        public bool         NotificarSiAlumnoRespondeAlIngresar { get; set; }
        public String       MensajeNotificacionAlumnoResponde { get; set; }
        /// <summary>
        /// Segundos que se muestra el mensaje de bienvenida.
        /// </summary>
        public int          TiempoDespliegueMensajeBienvenida { get; set; }
        /// <summary>
        /// This member is nullable, unlike the other switches, so a reply that leaves it out keeps
        /// it null instead of false, and a reader has three states to handle.
        /// </summary>
        public bool?        FiltrarAlumnosConIngreso { get; set; }
    }

    /// <summary>
    /// Decisión del flujo de ingreso de una persona (biosafe/obtenflujo): si puede asistir, si debe
    /// responder el cuestionario y los datos para la toma de temperatura. Los tiempos van en segundos.
    /// </summary>
    public class FlujoBSE
    {
        public long                         IdPersona { get; set; }
        public String                       NombrePersona { get; set; }
        public int                          TipoUsuario { get; set; }
        public String                       FotoMicro { get; set; }
        public bool                         PuedeAsistir { get; set; }
        /// <summary>
        /// PedirCuestionario and AplicarAlEntrar are nullable, unlike PuedeAsistir, so a reply can
        /// leave them unset rather than false.
        /// </summary>
        public bool?                        PedirCuestionario { get; set; }
        public bool?                        AplicarAlEntrar { get; set; }
        /// <summary>
        /// The questionnaire's Valido and each question's answer are nullable, so an unanswered
        /// state survives being sent and received.
        /// </summary>
        public CuestionarioCOVID            Cuestionario { get; set; }
        public List<PeriodoEscolarAlumno>   Inscripciones { get; set; }
        /// <summary>
        /// Extra values are keyed by string and typed as object, so a reader must cast each value
        /// it takes out.
        /// </summary>
        public Dictionary<String, object>   DatosExtra { get; set; }
        public String                       DestinatarioE { get; set; }
        public String                       DestinatarioP { get; set; }
        public bool                         EnviarCuestionarioCorreo { get; set; }
        public String                       MensajeAccesoPermitido { get; set; }
        public String                       MensajeAccesoNoPermitido { get; set; }
        public int                          TiempoDespliegueMensajeCuestionario { get; set; }
        public bool                         AlumnoNotificarIngreso { get; set; }
        public bool                         AlumnoNotificarTempAlta { get; set; }
        public String                       IndicacionTomaTemp { get; set; }
        /// <summary>
        /// The three temperature limits are doubles, while PersonaIngreso.Temperatura is a float?,
        /// so comparing a stored reading with them widens it from float to double.
        /// </summary>
        public double                       TemperaturaMaxima { get; set; }
        public double                       TempRangoBajo { get; set; }
        public double                       TempRangoAlto { get; set; }
        public String                       TemperaturaAltaMensaje { get; set; }
        public String                       TemperaturaNormalMensaje { get; set; }
        public int                          TiempoDespliegueMensajeTempAlta { get; set; }
        public int                          TiempoDespliegueMensajeTempNormal { get; set; }
        public bool                         ActivarVozTempAlta { get; set; }
        public bool                         ActivarVozTempNormal { get; set; }
    }

    /// <summary>
    /// Cuestionario de salud de una persona; Valido queda en null mientras no se ha respondido.
    /// </summary>
    public class CuestionarioCOVID
    {
        public long                             Persona { get; set; }
        public bool?                            Valido { get; set; }
        public DateTime                         FechayHora { get; set; }
        public long                             AplicoCuestionario { get; set; }
        public List<CuestionarioCOVIDPregunta>  Preguntas { get; set; }
    }

    public class CuestionarioCOVIDPregunta
    {
        public String       Pregunta { get; set; }
        /// <summary>
        /// Respuesta and ValorCorrecto are both bool?, and in C# two nulls compare equal, so an
        /// unanswered question matches a correct value that is also unset.
        /// </summary>
        public bool?        Respuesta { get; set; }
        public bool?        ValorCorrecto { get; set; }
    }

    /// <summary>
    /// Registro de ingreso de una persona en un punto de control (biosafe/historialingreso).
    /// </summary>
    public class PersonaIngreso
    {
        public long         Persona { get; set; }
        public long         PuntoControl { get; set; }
        public String       PuntoControlDescripcion { get; set; }
        /// <summary>
        /// This is null when no temperature was recorded; a reading such as 36.5f is kept as a
        /// float.
        /// </summary>
        public float?       Temperatura { get; set; }
        public bool?        Admitido { get; set; }
        /// <summary>
        /// Fecha and Hora are separate DateTime fields, so the day and the time of day arrive
        /// apart, and each field also carries the other part.
        /// </summary>
        public DateTime     Fecha { get; set; }
        public DateTime     Hora { get; set; }
        /// <summary>
        /// This is null when no guard is linked to the entry.
        /// </summary>
        public long?        Guardia { get; set; }
    }
}
