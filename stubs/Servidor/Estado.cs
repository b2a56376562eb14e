// Estado en memoria del servidor sustituto: los datos de datos.json y lo que se ha escrito desde que
// arrancó (registros móviles, entregas, ingresos, cuestionarios, asistencias y las colecciones de los
// servicios genéricos).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResourceAPI.Entidades;

namespace Servidor
{
    /// <summary>
    /// Forma de datos.json: un portal con sus cuentas, personas, alumnos, puertas, catálogos y ajustes;
    /// LlaveRegistros firma los ids de registro móvil.
    /// </summary>
    public sealed class Datos
    {
        public string Portal, PortalNombre, LlaveRegistros;
        public Apariencia Apariencia;
        public Dictionary<string, string> Variables;
        public List<TipoUsuario> Roles;
        public List<Cuenta> Cuentas;
        public List<Persona> Personas;
        public List<AlumnoDato> Alumnos;
        public List<Geocerca> Geocercas;
        public List<Puerta> Puertas;
        public List<HorarioSalida> HorariosSalida;
        public DatosBaseFiltros Filtros;
        public Dictionary<string, List<string>> ClasesProfesor;
        public List<GrupoDeAsistencia> GruposDeAsistencia;
        public ConfiguracionBSE ConfiguracionBSE;
        public FlujoBSE FlujoBSE;
        public Dictionary<string, JArray> Genericos;
    }

    /// <summary>
    /// Usuario y contraseña de una persona; SecretoTFA es su secreto de doble factor.
    /// </summary>
    public sealed class Cuenta
    {
        public string Usuario, Password, Persona, SecretoTFA;
        public bool DobleFactor;
    }

    /// <summary>
    /// Datos escolares de un alumno: grupo, puerta/geocerca/horario de salida e inscripciones.
    /// </summary>
    public sealed class AlumnoDato
    {
        public string Persona, Matricula, Grupo, IDGeocerca, IDPuerta, IDHorario;
        public List<PeriodoEscolarAlumno> Inscripciones;
    }

    public sealed class Registro
    {
        public string Persona, Usuario;
        public CuentaMobil Cuenta;
    }

    public static class Estado
    {
        public static readonly object Cerrojo = new object();
        public static string Archivo = Path.Combine(AppContext.BaseDirectory, "datos.json");

        public static Datos D;
        public static Dictionary<string, Registro> Registros;
        public static List<ProcesoEntrega> Entregas;
        public static List<PersonaIngreso> Ingresos;
        public static List<CuestionarioCOVID> Cuestionarios;
        public static List<RegistroDeAsistencia> Asistencias;
        public static Dictionary<string, List<JObject>> Colecciones;
        public static long Consecutivo;

        /// <summary>
        /// Vuelve al estado inicial: los datos del archivo y nada escrito.
        /// </summary>
        public static void Reiniciar()
        {
            lock (Cerrojo)
            {
                D = JsonConvert.DeserializeObject<Datos>(File.ReadAllText(Archivo));
                Registros = new();
                Entregas = new();
                Ingresos = new();
                Cuestionarios = new();
                Asistencias = new();
                Colecciones = new();
                Consecutivo = 0;
            }
        }

        public static T Clonar<T>(T o) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o));

        public static Persona Persona(string id) => D.Personas.Find(p => p.Id == id);
        public static AlumnoDato Alumno(string id) => D.Alumnos.Find(a => a.Persona == id);
        public static string Rol(Persona p) => p.Roles?.FirstOrDefault() ?? "100";
        public static string Nombre(Persona p) => $"{p.ApellidoPaterno} {p.ApellidoMaterno} {p.Nombre}";

        /// <summary>
        /// Alumnos de los que la persona es tutor o está autorizada para recogerlos.
        /// </summary>
        public static List<string> AlumnosDe(string id) =>
            (Persona(id)?.Asociados ?? new()).Where(a => a.EsTutor || a.AutorizadoRecogerlo).Select(a => a.Persona.ToString()).ToList();

        /// <summary>
        /// Tutores y autorizados de un alumno.
        /// </summary>
        public static List<Persona> ResponsablesDe(string alumno) => D.Personas.Where(p => AlumnosDe(p.Id).Contains(alumno)).ToList();

        public static bool EsPersonal(string id) => Persona(id)?.Roles?.Any(r => r is "10" or "20" or "30") == true;

        /// <summary>
        /// La persona pedida, si existe y quien llama puede verla: ella misma, el personal del colegio
        /// o su tutor/autorizado.
        /// </summary>
        public static Persona PersonaPermitida(Peticion q, string id)
        {
            var p = Persona(id) ?? throw new Rechazo(404, $"No existe la persona {id}.");
            if (id != q.Sesion.sub && !EsPersonal(q.Sesion.sub) && !AlumnosDe(q.Sesion.sub).Contains(id))
                throw new Rechazo(403, "No tiene permiso para consultar a esta persona.");
            return p;
        }
    }
}
