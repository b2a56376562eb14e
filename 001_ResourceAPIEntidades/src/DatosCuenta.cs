/*
 * Account data for a person, as nested holders with no logic. DatosCuenta is the root: the person,
 * associates, relatives, an Alumno tree (plantel, then school period, then report cards) and a
 * Profesor tree (plantel, then ciclo and academic department, then sections and evaluation groups,
 * plus classes). It also holds three lists of billing periods, appearance settings and
 * configuration variables. Values such as Total, Adeudo, Maximo and Minimo are strings, so any
 * arithmetic needs parsing first.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    /// <summary>
    /// Device registration record; Status is an integer code whose values this type does not
    /// constrain.
    /// </summary>
    public class CuentaMobil
    {
        public String   Id { get; set; }
        public DateTime Fecha { get; set; }
        public Tecnologia  Tecnologia { get; set; }
        public String   NombreDispositivo { get; set; }
        public String   NumeroSerie { get; set; }
        public String   RegistroPush { get; set; }
        public Int32    Status { get; set; }
        public String   Portal { get; set; }
    }

    public class DatosCuenta
    {
        public Persona                  Persona { get; set; }
        public String                   PortalNombre { get; set; }
        public List<Persona>            Asociados { get; set; }
        public List<Familiar>           Familiares { get; set; }
        public Alumno                   Alumno { get; set; }
        public Profesor                 Profesor { get; set; }
        /// <summary>
        /// The three billing lists use different forms of PeriodoCobranza: one adds EstadoCta, one
        /// adds Comprobantes, and the FichasDep list uses the base type with only Id and
        /// Descripcion.
        /// </summary>
        public List<PeriodoCobranzaEstadoCta> PeriodosCobranzaEstadoCta { get; set; }
        public List<PeriodoCobranzaComprobantes> PeriodosCobranzaComprobantes { get; set; }
        public List<PeriodoCobranza>    PeriodosCobranzaFichasDep { get; set; }
        public Apariencia               Apariencia { get; set; }
        public VariablesConfiguracion   Configuracion { get; set; }
    }

    public class Apariencia
    {
        public string Color { get; set; }
        public string Banner { get; set; }
    }

    /// <summary>
    /// Base period with Id and Descripcion; each subclass adds one payload, so code typed against
    /// PeriodoCobranza sees only these two fields.
    /// </summary>
    public class PeriodoCobranza
    {
        public String                   Id { get; set; }
        public String                   Descripcion { get; set; }
    }

    public class PeriodoCobranzaEstadoCta : PeriodoCobranza
    {
        public EstadoCta                EstadoCta { get; set; }
    }

    public class PeriodoCobranzaComprobantes : PeriodoCobranza
    {
        public List<ComprobanteDePago>  Comprobantes { get; set; }
    }

    public class EstadoCta
    {
        public String                   Adeudo { get; set; }
        public String                   EstadoCta_FileName { get; set; } 
    }

    /// <summary>
    /// Both dates are nullable, so a cut can lack a charge date or a payment deadline; Total is
    /// text.
    /// </summary>
    public class Corte
    {
        public String                   IdCorte { get; set; }
        public DateTime?                FechaCargo { get; set; }
        public DateTime?                FechaLimitePago { get; set; }
        public String                   CorteDesc { get; set; }
        public String                   Total { get; set; }
        public String                   Ficha_FileName { get; set; }
    }

    /// <summary>
    /// Groups cuts under a billing period by its id string rather than by holding a
    /// PeriodoCobranza.
    /// </summary>
    public class PeriodoCortes
    {
        public String                   IdPeriodoCobranza { get; set; }
        public List<Corte>              Cortes { get; set; }
    }

    public class ComprobanteDePago
    {
        public String                   Serie { get; set; }
        public String                   Folio { get; set; }
        public List<String>             Conceptos { get; set; }
        public String                   Tipo { get; set; }
        public DateTime                 Fecha { get; set; }
        public String                   Total { get; set; }
        public int                      StatusPago { get; set; }
        public String                   Comprobante_FileName { get; set; }
    }

    public class Alumno 
    {
        public List<PlantelAlumno>      PlantelesAlumno { get; set; }
    }

    public class PlantelAlumno
    {
        public String                   PlantelId { get; set; }
        public String                   PlantelDescripcion { get; set; }
        public List<PeriodoEscolarAlumno> PeriodosEscolaresAlumno { get; set; }
    }

    /// <summary>
    /// Inicia and Termina are not nullable, so an unset period reads as DateTime.MinValue after
    /// default construction.
    /// </summary>
    public class PeriodoEscolarAlumno 
    {
        public String                   Ciclo { get; set; }
        public String                   DepAcademico { get; set; }
        public String                   DepAcademicoDesc { get; set; }
        public String                   Seccion { get; set; }
        public String                   SeccionDesc { get; set; }
        public String                   Matricula { get; set; }
        public String                   Grupo { get; set; }
        public List<Boleta>             Boletas { get; set; }
        public String                   Horario_FileName { get; set; }
        public DateTime                 Inicia { get; set; }
        public DateTime                 Termina { get; set; }
    }

    public class Profesor
    {
        public List<PlantelProfesor>    PlantelesProfesor { get; set; }
    }

    public class PlantelProfesor
    {
        public String                   PlantelId { get; set; }
        public String                   PlantelDescripcion { get; set; }
        public List<PeriodoEscDepAcademicoProfesor> PeriodoEscDepAcademicoProfesor  { get; set; }
        public List<Clase>              Clases { get; set; }
    }

    /// <summary>
    /// One ciclo and academic department for a professor: Personal is a string, the section list
    /// carries a horario file name per section, and Evaluaciones lists the evaluation groups.
    /// </summary>
    public class PeriodoEscDepAcademicoProfesor { 
        public String                   Ciclo { get; set; }
        public String                   DepAcademico { get; set; }
        public String                   DepAcademicoDesc { get; set; }
        public String                   Personal { get; set;}
        public List<PeriodoEscSeccionProfesor> PeriodoEscSeccionProfesor { get; set; }
        public List<GrupoEvaluacion>    Evaluaciones { get; set; }
    }

    public class GrupoEvaluacion
    {
        public String                   Id { get; set; }
        public String                   Descripcion { get; set; }
        public String                   SistemaEval { get; set; }
        public DateTime                 UltimaSincronizacion { get; set; }
        /// <summary>
        /// An array rather than a List like the other collections here, so its length is fixed once
        /// it is set.
        /// </summary>
        public GrupoEvaluacionDetalle[] Detalles { get; set; }
    }

    /// <summary>
    /// Every limit and flag is a string, including Maximo, Minimo, NumDesimales and
    /// CapturarObservaciones, so callers parse them before using them as numbers or booleans.
    /// </summary>
    public class GrupoEvaluacionDetalle
    {
        public String                   AspectoId { get; set; }
        public String                   AspectoClave { get; set; }
        public string                   Evaluacion { get; set; }
        public string                   Maximo { get; set; }
        public string                   Minimo { get; set; }
        public string                   NumDesimales { get; set; }
        public string                   CapturarObservaciones { get; set; }
    }

    public class PeriodoEscSeccionProfesor
    {
        public String                   Seccion { get; set; }
        public String                   SeccionDesc { get; set; }
        public String                   Horario_FileName { get; set; }
    }

    /// <summary>
    /// Holds details per asignatura with their department, section and group keys; PlantelProfesor
    /// keeps a list of these, and DatosBaseFiltros reuses the same type.
    /// </summary>
    public class Clase 
    {
        public String                   Ciclo { get; set; }
        public String                   IdClase { get; set; }
        public String                   ClaseDesc { get; set; }
        public List<ClaseDetalle>       ClaseDetalles { get; set; }
    }

    public class ClaseDetalle
    {
        public String                   IdClaseDetalle { get; set; }
        public String                   Asignatura { get; set; }
        public String                   DepAcademico { get; set; }
        public String                   Seccion { get; set; }
        public String                   Grupo { get; set; }
    }

    public class Boleta
    {
        public String                   Id { get; set; }
        public String                   Descripcion { get; set; }
        public String                   SistemaEval { get; set; }
        public String                   Boleta_FileName { get; set; }        
        public bool                     ImprimirMarcaAgua { get; set; }
    }

    /// <summary>
    /// Named file payload whose content travels in the Data string; this type does not fix its
    /// encoding.
    /// </summary>
    public class Archivo
    {
        public string Nombre { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// Valor is typed object, so it can hold a number, text or null, and the reader must cast it.
    /// </summary>
    public class CapCalifResultado
    {
        public Object Valor { get; set; }
        public String Observaciones { get; set; }
    }

    public class CapCalifAlumno
    {
        public Int32 Nro { get; set; }
        public String Matricula { get; set; }
        public String Nombre { get; set; }
        public String DepAcademico { get; set; }
        public String Asignatura { get; set; }
        public CapCalifResultado[] Resultados { get; set; }
    }

    /// <summary>
    /// Grade capture data: a class holds an array of student rows, each with its own array of
    /// results.
    /// </summary>
    public class CapCalifDatosClase
    {
        public CapCalifAlumno[] Alumnos { get; set; }
    }

    /// <summary>
    /// Public fields instead of properties, unlike most types here, so code that reflects only over
    /// properties skips Parentesco and Persona.
    /// </summary>
    public class Familiar
    {
        public String                   Parentesco;
        public Persona                  Persona;
    }
}
