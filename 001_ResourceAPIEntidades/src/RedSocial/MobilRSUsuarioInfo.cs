using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.RedSocial
{
    /// <summary>
    /// Contiene información de Red social para Mobil Padres
    /// </summary>
    public class MobilRSUsuarioInfo
    {
        /// <summary>
        /// Categorías habilitadas para el asociado
        /// </summary>
        public List<MobilRSCategoria> Categorias { get; set; }
        /// <summary>
        /// Permisos sobre los grupos donde participa el asociado
        /// </summary>
        public List<MobilRSPermiso> Permisos { get; set; }
    }

    /// <summary>
    /// Representa a una categoría
    /// </summary>
    public class MobilRSCategoria
    {
        /// <summary>
        /// Identificador de la categoría
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Titulo e la categoría
        /// </summary>
        public string Titulo { get; set; }
        /// <summary>
        /// Grupos habilitados para el asociado
        /// </summary>
        public List<MobilRSGrupo> Grupos { get; set; }

    }

    /// <summary>
    /// Representa a un grupo
    /// </summary>
    public class MobilRSGrupo
    {
        /// <summary>
        /// Identificador del grupo
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Nombre del grupo
        /// </summary>
        public string Nombre { get; set; }
        /// <summary>
        /// Identifica el tipo de grupo
        /// </summary>
        public int Tipo { get; set; }//1 = Normal, 3 = Docente, 4 = Alumnos
        /// <summary>
        /// Ruta dealojamiento del icono del grupo
        /// </summary>
        public string Icono { get; set; }
        /// <summary>
        /// Identificador del titular del grupo
        /// </summary>
        public long IdPersona { get; set; }
        /// <summary>
        /// Nombre del titular del grupo
        /// </summary>
        public string NombrePersona { get; set; }
        /// <summary>
        /// Rol con el que participa el usuario
        /// </summary>
        public string Rol { get; set; }
        /// <summary>
        /// Identificador del permiso del usuario sobre el grupo
        /// </summary>
        public int Persmiso { get; set; }
        /// <summary>
        /// Si el grupo es de tipo 3 o 4 indica los datos de la clase
        /// </summary>
        public MobilRSClase Clase { get; set; }
        /// <summary>
        /// Personas que participan en el grupo
        /// </summary>
        public List<MobilRSMiembro> Miembros { get; set; }
        /// <summary>
        /// Selección de componentes habilitados en el layout
        /// </summary>
        public List<MobilRSComponenteLayout> Componentes { get; set; }
    }

    /// <summary>
    /// Componentes de los grupos del layout
    /// </summary>
    public class MobilRSComponenteLayout
    {
        /// <summary>
        /// Identificador del componente
        /// </summary>
        public int IdComponente { get; set; }
        /// <summary>
        /// Nombre del componente
        /// </summary>
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Clase representa a una clase en un plantel
    /// </summary>
    public class MobilRSClase
    {
        /// <summary>
        /// Identificador de la clase
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Identificador del ciclo escolar al que pertenece la clase
        /// </summary>
        public string Ciclo { get; set; }
        /// <summary>
        /// Plantel donde esta asignada la clase
        /// </summary>
        public string Plantel { get; set; }
        /// <summary>
        /// Matricula del asociado con el que se esta interactuando
        /// </summary>
        public string Matricula { get; set; }
        /// <summary>
        /// Asignatura que se imparte sobre la clase
        /// </summary>
        public string Asignatura { get; set; }
    }

    /// <summary>
    /// Representa a un miembro de un grupo
    /// </summary>
    public class MobilRSMiembro
    {
        /// <summary>
        /// Identificador de la persona en la escuela
        /// </summary>
        public long Persona { get; set; }
        /// <summary>
        /// Titulo de cortesia y nombre de la persona
        /// </summary>
        public string Nombre { get; set; }
        /// <summary>
        /// Rol de la persona
        /// </summary>
        public string Rol { get; set; }
    }

    /// <summary>
    /// Representa la información de los roles de personas en Red Social
    /// </summary>
    public class MobilRSPermiso
    {
        /// <summary>
        /// Identificador del permiso
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Identificador del rol de persona 
        /// </summary>
        public string Rol { get; set; }
        /// <summary>
        /// Descripción del permiso
        /// </summary>
        public string Descripcion { get; set; }
        /// <summary>
        /// Funciones habilitadas o no con el permiso
        /// </summary>
        public List<MobilRSFuncion> Funciones { get; set; }
    }

    /// <summary>
    /// Función que puede realizar un usuario sobre el grupo
    /// </summary>
    public class MobilRSFuncion
    {
        /// <summary>
        /// Identificador de la función
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Valor que indica si la función esta habilitada o no
        /// </summary>
        public int? Valor { get; set; }
    }

    /// <summary>
    /// Lista de publicaciones de un grupo/categoría
    /// </summary>
    public class MobilRSMuro
    {
        /// <summary>
        /// Identificador de la categoría
        /// </summary>
        public string IDCategoria { get; set; }
        /// <summary>
        /// Identificador del grupo
        /// </summary>
        public string IDGrupo { get; set; }
        /// <summary>
        /// Lista de publicaciones del grupo/categoría
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MobilRSPublicacion> Publicaciones { get; set; }
    }

    /// <summary>
    /// Representa las publicaciones del grupo/categoria
    /// </summary>
    public class MobilRSPublicacion
    {
        /// <summary>
        /// Identificador del persona de quien realiza la publicación
        /// </summary>
        public string AutorID { get; set; }
        /// <summary>
        /// Nombre con titilo de cortesia de quien realizo la publicación
        /// </summary>
        public string Autor { get; set; }
        /// <summary>
        /// Identificador de la persona de quien ultimo hizo una modificación en la publicación
        /// </summary>
        public string EditorID { get; set; }
        /// <summary>
        /// Nombre con titulo de cortesia de quien ultimo hizo modificado la publicación
        /// </summary>
        public string Editor { get; set; }
        /// <summary>
        /// Fecha de la publicación
        /// </summary>
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Mensaje de la publicación
        /// </summary>
        public string Contenido { get; set; }
        /// <summary>
        /// Archivos recursos adjuntos en la publicación
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MobilRSRecurso> Recursos { get; set; }
        /// <summary>
        /// Comentarios de la publicación
        /// </summary>
        public List<MobilRSPublicacion> Cometarios { get; set; }
    }

    /// <summary>
    /// Recurso vinculado a la publicación pudiendo ser adjunto u origen multimedia
    /// </summary>
    public class MobilRSRecurso
    {
        /// <summary>
        /// Identificador del recurso
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Tamaño en bytes del archivo
        /// </summary>
        public string Tamano { get; set; }
        /// <summary>
        /// Descripción del recurso
        /// </summary>
        public string Contenido { get; set; }
        /// <summary>
        /// Archivo asociado al recurso
        /// </summary>
        public Archivo elArchivo { get; set; }

    }

    /// <summary>
    /// Representa un apartado o una actividad publicadas en un grupo
    /// </summary>
    public class MobilRSApartadosActividades
    {
        /// <summary>
        /// Identifier of the section or activity. Padre refers to another element by this value.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
		/// Indica el tipo de elemento
		/// 1 - Apartado
		/// 2 - Actividad
        /// 3 - Evaluación (algún tipo de entregable)
		/// </summary>
        public int Tipo { get; set; }
        /// <summary>
		/// Indica el tipo de la actividad 
		/// </summary>
        /// <example>
		///	1 - Tarea 
        /// 2 - Proyecto
		/// 3 - Lectura
		/// 4 - Examen
		/// 5 - Evaluación
		/// </example>
        public byte TipoActividad { get; set; }
        /// <summary>
        /// Titulo
        /// </summary>
        public string Titulo { get; set; }
        /// <summary>
        /// Id of the enclosing section. Nested elements also appear in ApartadoOActividades.
        /// </summary>
        public string Padre { get; set; }
        /// <summary>
        /// Nullable, so a missing position stays null instead of becoming 0.
        /// </summary>
        public short? Orden { get; set; }
        public bool? Visibilidad { get; set; }
        /// <summary>
        /// Teacher-side counts. Which of DatosP or DatosA is filled depends on who asks.
        /// </summary>
        public MobilRSActividadDatosProfesor DatosP { get; set; }
        public MobilRSActividadDatosAlumno DatosA { get; set; }
        public DateTime? Inicia { get; set; }
        public DateTime? Finaliza { get; set; }
        public bool? Calificable { get; set; }
        public bool? RequiereAdjunto { get; set; }
        public bool? CerrarEntregasAlVencer { get; set; }
        /// <summary>
        /// Child elements, which allows a tree of sections holding activities. Code that walks the
        /// tree should allow for a null list.
        /// </summary>
        public List<MobilRSApartadosActividades> ApartadoOActividades { get; set; }
        public int IdGrupo { get; set; }
        public string DescripcionGrupo { get; set; }
    }

    /// <summary>
    /// Contiene los datos de la actividad necesarios para el asociado alumno
    /// </summary>
    public class MobilRSActividadDatosAlumno
    {
        /// <summary>
        /// Puntos obtenidos en la tarea, primero la calificación registrada en Red Social, si no existe entonces
        /// el resultado de la tarea
        /// </summary>
        public double? PuntosObtenidos { get; set; }
        /// <summary>
        /// Puntos totales de la tarea
        /// </summary>
        public double? PuntosTotales { get; set; }
        /// <summary>
        /// Estado de la publicación con respecto a las calificaciones/entregas de los alumnos
        /// </summary>
        public int? Estado { get; set; }
    }

    /// <summary>
    /// Contiene los datos de la actividad necesarios para el asociado profesor
    /// </summary>
    public class MobilRSActividadDatosProfesor
    {
        /// <summary>
        /// Número total de alumnos entregados
        /// </summary>
        public int TotalEntregados { get; set; }
        /// <summary>
        /// Número total de alumnos calificados
        /// </summary>
        public int TotalCalificados { get; set; }
        /// <summary>
        /// Número total de alumnos participantes
        /// </summary>
        public int TotalAlumnos { get; set; }
    }

    /// <summary>
    /// Representa al layout del módulo LMS de una actividad del asociado alumno o padre 
    /// </summary>
    public class MobilRSActividadLMSAlumno
    {
        /// <summary>
        /// Descripción de la actividad
        /// </summary>
        public string Descripcion { get; set; }
        /// <summary>
        /// Comprobante de entrega de la actividad por el alumno
        /// </summary>
        public MobilRSActividadComprobanteEntrega Comprobante { get; set; }
        /// <summary>
        /// Retroalimentación de la actividad por el profesor 
        /// </summary>
        public MobilRSActividadRetroalimentacionActividad Retroalimentacion { get; set; }
        /// <summary>
        /// Archivos adjuntos de la actividad
        /// </summary>
        public List<MobilRSArchivoAdjunto> Adjuntos { get; set; }
    }

    /// <summary>
    /// Representa al layout del módulo LMS de una actividad del asociado profesor
    /// </summary>
    public class MobilRSActividadLMSProfesor
    {
        /// <summary>
        /// Descripción de la actividad
        /// </summary>
        public string Descripcion { get; set; }
        /// <summary>
        /// Estado de los alumnos entregados/calificados
        /// </summary>
        public List<MobilRSCalificacionAlumno> CalAlumno { get; set; }
        /// <summary>
        /// Archivos adjuntos de la actividad
        /// </summary>
        public List<MobilRSArchivoAdjunto> Adjuntos { get; set; }
    }

    /// <summary>
    /// Layout de un comprobante de entrega de actividad del asociado alumno o padre
    /// </summary>
    public class MobilRSActividadComprobanteEntrega
    {
        /// <summary>
        /// Fecha y hora de entrega de la actividad
        /// </summary>
        public DateTime? FechaHora { get; set; }
        /// <summary>
        /// Mensaje de entrega
        /// </summary>
        public string Mensaje { get; set; }
        /// <summary>
        /// Archivos adjuntos en la entrega
        /// </summary>
        public List<MobilRSArchivoAdjunto> Adjuntos { get; set; }
    }

    /// <summary>
    /// Retroalimentación recibida al entregar la tarea
    /// </summary>
    public class MobilRSActividadRetroalimentacionActividad
    {
        /// <summary>
        /// Fecha y hora de la calificación
        /// </summary>
        public DateTime? FechaHora { get; set; }
        /// <summary>
        /// Mensaje de los profesores
        /// </summary>
        public string Mensaje { get; set; }
        /// <summary>
        /// Calificación de la tarea
        /// </summary>
        public List<MobilRSActividadNotaCaptura> Notas { get; set; }
        /// <summary>
        /// Archivos adjuntos a la calificación de la actividad de los profesores
        /// </summary>
        public List<MobilRSArchivoAdjunto> Adjuntos { get; set; }
    }

    /// <summary>
    /// Representa la calificación de la tarea para la parte del layout del módulo LMS
    /// </summary>
    public class MobilRSActividadNotaCaptura
    {
        /// <summary>
        /// Descripción de la calificación
        /// </summary>
        public string Nota { get; set; }
        /// <summary>
        /// Resultado de la calificación obtenida por el alumno
        /// </summary>
        public string Valor { get; set; }
    }
    
    /// <summary>
    /// Estado de la calificación/entrega de la actividad de los alumnos
    /// </summary>
    public class MobilRSCalificacionAlumno
    {
        /// <summary>
        /// Matricula del alumno
        /// </summary>
        public string Matricula { get; set; }
        /// <summary>
        /// Titulo de cortesía y nombre del aluno
        /// </summary>
        public string Nombre { get; set; }
        /// <summary>
        /// Estado de la entrega/calificación de la actividad por parte del alumno
        /// </summary>
        public byte? Estado { get; set; }
        /// <summary>
        /// Indica si la actividad fue entregada por el alumno
        /// </summary>
        public bool? Entregado { get; set; }
        /// <summary>
        /// Resultado de la calificación del alumno
        /// </summary>
        public double? Resultado { get; set; }
    }

    /// <summary>
    /// Full activity record. Unlike MobilRSApartadosActividades, its dates and flags are not
    /// nullable, so missing values read as default values.
    /// </summary>
    public class Actividad
    {
        public string Id { get; set; }
        public byte Tipo { get; set; }
        public byte Modalidad { get; set; }
        public string Agrupacion { get; set; }
        public string Titulo { get; set; }
        public int DescripcionTipo { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Maximum points for the activity. PuntosAlumno holds the student's own score.
        /// </summary>
        public double Puntos { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaVence { get; set; }
        public bool CerrarEntregas { get; set; }
        public bool Notificar { get; set; }
        public bool Calificable { get; set; }
        public Int64 Autor { get; set; }
        public DateTime FechaCreacion { get; set; }
        public string ConfigTipoAct { get; set; }
        public bool PublicarResultado { get; set; }
        public int GrupoId { get; set; }
        public string DescripcionMateria { get; set; }
        public string SemanaInicial { get; set; }
        public string SemanaFinal { get; set; }
        public double PuntosAlumno { get; set; }
        public int Estado { get; set; }
        public bool Entregada { get; set; }
    }

    /// <summary>
    /// Generic filter: Tipo selects the criterion and Valores holds untyped values for it.
    /// </summary>
    public class Filtro
    {
        public int Tipo;
        public List<object> Valores;
    }

    /// <summary>
    /// Activities grouped by class group, for the per-group view of ActividadesDeAsociados.
    /// </summary>
    public class GrupoConActividades
    {
        public int Id;
        public string Descripcion;
        public List<MobilRSApartadosActividades> Actividades;
    }

    /// <summary>
    /// Activities grouped by associated person, keyed by Persona and Matricula.
    /// </summary>
    public class AsociadoConActividades
    {
        public string Persona;
        public string Matricula;
        public string Nombre;
        public List<MobilRSApartadosActividades> Actividades;
    }

    /// <summary>
    /// Both groupings of the same activities for a set of associated persons.
    /// </summary>
    public class ActividadesDeAsociados
    {
        public List<GrupoConActividades> Grupos;
        public List<AsociadoConActividades> Asociados;

        /// <summary>
        /// The lists start empty rather than null, so callers can add to them without a null check.
        /// </summary>
        public ActividadesDeAsociados()
        {
            Grupos = new List<GrupoConActividades>();
            Asociados = new List<AsociadoConActividades>();
        }
    }

    /// <summary>
    /// Layout con información de los eventos y calendarios del grupo
    /// </summary>
    public class MobilRSGrupoCalendario
    {
        /// <summary>
        /// Eventos disponibles en el calendario
        /// </summary>
        public List<MobilRSEventosCalendario> Eventos { get; set; }
        /// <summary>
        /// Calendarios disponibles (Primero se asigna uno por defecto)
        /// </summary>
        public List<MobilRSCalendario> Calendarios { get; set; }
    }

    /// <summary>
    /// Representa un evento en el calendario
    /// </summary>
    public class MobilRSEventosCalendario
    {
        /// <summary>
        /// Event id. Grupo is the owning group, and TipoCalendario matches MobilRSCalendario.Tipo.
        /// </summary>
        public int Id { get; set; }
        public int Grupo { get; set; }
        public string TipoCalendario { get; set; }
        public string Descripcion { get; set; }
        public string Titulo { get; set; }
        public string Ubicacion { get; set; }
        public DateTime? Inicia { get; set; }
        public DateTime? Finaliza { get; set; }
        public List<MobilRSArchivoAdjunto> Archivos { get; set; }
    }

    /// <summary>
    /// Representa un calendario
    /// </summary>
    public class MobilRSCalendario
    {
        /// <summary>
        /// Identificador del o calendario
        /// </summary>
        public string Tipo { get; set; }
        /// <summary>
        /// Título del calendario
        /// </summary>
        public string Descripcion { get; set; }
    }

    /// <summary>
    /// Representa un archivo menor a 10 MB adjunto de una actividad
    /// </summary>
    public class MobilRSArchivoAdjunto
    {
        /// <summary>
        /// Resaltar para actividades pendientes y actividades fuera de fecha de entrega
        /// </summary>
        public string Estado { get; set; }
        /// <summary>
        /// Identificador único como se guarda en el servidor
        /// </summary>
        public string IdRecurso { get; set; }
        /// <summary>
        /// Identificador descriptivo del archivo
        /// </summary>
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Contiene la información de los permisos del grupo del asociado 
    /// </summary>
    public class PermisoGrupo
    {
        /// <summary>
        /// Identificador del grupo
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Descripción del grupo
        /// </summary>
        public string Descripcion { get; set; }
        /// <summary>
        /// Rol del asociado 
        /// </summary>
        public string Rol { get; set; }
        /// <summary>
        /// Permisos sobre las funciones en el grupo
        /// </summary>
        public List<FuncionPermiso> Funciones { get; set; }
    }

    /// <summary>
    /// Permission of a group member over one function, identified by IdFuncion.
    /// </summary>
    public class FuncionPermiso
    {
        /// <summary>
        /// Identificado de la función
        /// </summary>
        public int IdFuncion { get; set; }
        /// <summary>
        /// Indica si la función es visible o no;
        /// para algunas funciones sabbemos además la opcion seleccionada
        /// </summary>
        public int? Valor { get; set; }
    }
}
