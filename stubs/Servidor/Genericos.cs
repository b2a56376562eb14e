// Servicios de 001 que la app no llama (cuaderno, red social, reporteador, conversaciones, pagos,
// notificaciones, documentos, calificaciones), atendidos de forma genérica para que cada llamada de
// 001 vaya y vuelva con sus propios tipos. Cada ruta tiene una colección: las escrituras guardan ahí
// lo que llega (con las claves simples de la petición) y las lecturas devuelven, de lo que datos.json
// trae en "Genericos" y de lo guardado después, lo que coincide con la petición (una lectura de un
// solo objeto da lo último), o un objeto/lista vacío del tipo correcto.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Cuaderno;
using ResourceAPI.Entidades.RedSocial;
using ResourceAPI.Entidades.Reporteador;
using ResourceAPI.Entidades.Utils;
using Categoria = ResourceAPI.Entidades.Notificaciones.Categoria;
using EstadoCuenta = ResourceAPI.Entidades.Administracion.EstadoCuenta;
using Evento = ResourceAPI.Entidades.Notificaciones.Evento;
using ServiceURLPagoEnLinea = ResourceAPI.Entidades.Administracion.ServiceURLPagoEnLinea;
using static Servidor.Estado;

namespace Servidor
{
    public static class Genericos
    {
        /// <summary>
        /// Claves que no distinguen un elemento de otro al filtrar.
        /// </summary>
        static readonly string[] Ignoradas = { "Colegio", "App", "Modo", "Portal" };

        public static void Agregar(Dictionary<string, Manejador> t)
        {
            void Leer<T>(string ruta, string col = null, JsonSerializerSettings aj = null) => t[ruta] = new(q => Lectura<T>(q, col ?? ruta.Split('/').Last()), Ajustes: aj);
            void Lista<T>(string ruta, string col = null, JsonSerializerSettings aj = null) => t[ruta] = new(q => Elementos(q, col ?? ruta.Split('/').Last()).Select(e => e.ToObject<T>()).ToList(), Ajustes: aj);
            void Crear<T>(string ruta, string col) => t[ruta] = new(q => Creacion<T>(q, col));
            void Guardar(string ruta, string col) => t[ruta] = new(q => { Coleccion(col).Add(Objeto(q)); return true; });
            void Borrar(string ruta, string col) => t[ruta] = new(q => Coleccion(col).RemoveAll(e => Coincide(e, q.P, true)) > 0);
            var resolver = new JsonSerializerSettings { ContractResolver = new CustomContractResolver() };

            Guardar("resources/registraraccesobitacora", "bitacora");
            Leer<bool>("resources/tieneadeudo");
            Leer<bool>("resources/obtenerbloqueoaccesomodulo");
            Leer<Archivo>("resources/avisoprivacidad");
            Leer<string>("resources/habilitaracceso");
            t["resources/guardaarchivosentemp"] = new(q => ArchivosEnTemp(q));
            foreach (string doc in new[] { "alumnoboleta", "alumnohorario", "alumnocredencial", "personalcredencial", "profesorhorario", "estadocuenta", "fichadeposito", "comprobantepago", "adjuntoconversacion" })
                Leer<Archivo>("resources/" + doc);
            Leer<EstadoCuenta>("resources/estadocuentamobile");
            Leer<PeriodoCortes>("resources/periodocortes");
            Leer<ServiceURLPagoEnLinea>("resources/obtenurlpago");
            Lista<GrupoEvaluacion>("resources/evaluaciones");
            Leer<CapCalifDatosClase>("resources/capturarcalificaciones", "calificaciones");
            Guardar("resources/guardacalificaciones", "calificaciones");
            Lista<Mobil_Conversacion>("resources/conversacionestipo", "conversaciones");
            Leer<Mobil_Conversacion>("resources/conversacion", "conversaciones");
            Crear<Mobil_Conversacion>("resources/crearconversacion", "conversaciones");
            Crear<Mobil_Conversacion>("resources/editarconversacion", "conversaciones");
            Borrar("resources/eliminarconversacion", "conversaciones");
            Borrar("resources/abandonarconversacion", "miembros");
            Lista<Mobil_Mensaje>("resources/mensajesconversacion", "mensajes");
            Lista<Mobil_Mensaje>("resources/mensajesconversacionant", "mensajes");
            Lista<Mobil_Miembro>("resources/miembrosconversacion", "miembros");
            Guardar("resources/marcarmensajesleidos", "leidos");
            Leer<string>("resources/obtenurldechat");
            Lista<Evento>("resources/notificaciones/eventos");
            Lista<Categoria>("resources/notificaciones/categorias");

            Leer<DatosDeEvaluacion>("cuaderno/datosdeevaluacion");
            Lista<CapturaCuaderno>("cuaderno/obtencapturas", "capturas");
            t["cuaderno/nuevasesioncaptura"] = new(q => (int)++Consecutivo);
            Crear<CapturaCuaderno>("cuaderno/creacaptura", "capturas");
            Crear<CapturaCuaderno>("cuaderno/editacaptura", "capturas");
            Borrar("cuaderno/eliminacaptura", "capturas");
            Lista<DatoCaptura>("cuaderno/obtendatosporcaptura", "datoscaptura");
            Lista<AlumnoEnCaptura>("cuaderno/obtenlistaalumnosclase", "alumnoscaptura");
            Lista<AlumnoEnCaptura>("cuaderno/obtenresultadosalumnoscaptura", "alumnoscaptura");
            Leer<AlumnoEnCaptura>("cuaderno/obtenresultadosalumnocaptura", "alumnoscaptura");
            Guardar("cuaderno/guardalistaalumnosclaseconcaptura", "alumnoscaptura");
            Lista<ResAlumnoActividad>("cuaderno/obtenerresultadosalumnosact", "resultadosact");
            Guardar("cuaderno/guardarresultadosalumnosact", "resultadosact");
            Guardar("cuaderno/reabriractividadalumno", "reaperturas");
            Guardar("cuaderno/publicarresultadosactividad", "publicaciones");
            Leer<Archivo>("cuaderno/repnotasdiario");
            Lista<AlumnoAportacionForo>("cuaderno/obtenaportacionesforo");
            Leer<AlumnoAportacionesWiki>("cuaderno/obtenaportacioneswiki");

            Leer<MobilRSUsuarioInfo>("redsocial/usuarioinfo");
            Lista<MobilRSComponenteLayout>("redsocial/componentesgrupors", null, resolver);
            Lista<MobilRSMiembro>("redsocial/miembrosgrupo", "miembrosrs");
            Lista<MobilRSMiembro>("redsocial/miembrosgrupors", "miembrosrs", resolver);
            Leer<MobilRSGrupoCalendario>("redsocial/calendariogrupo");
            Guardar("redsocial/ultimoaccesogrupors", "accesosrs");
            Leer<Archivo>("redsocial/calendarioadjunto");
            Leer<Archivo>("redsocial/obteneradjunto");
            Lista<MobilRSApartadosActividades>("redsocial/cursoestructura");
            Leer<MobilRSActividadLMSAlumno>("redsocial/datosactividadalumno", "actividadesalumno");
            Leer<MobilRSActividadLMSAlumno>("redsocial/datosactividadalumnov2", "actividadesalumno");
            Leer<MobilRSActividadLMSProfesor>("redsocial/datosactividadprofesor");
            Guardar("redsocial/iniciaractividadalumno", "actividadesalumno");
            Guardar("redsocial/entregaractividadalumno", "actividadesalumno");
            Guardar("redsocial/sincronizarmiembro", "miembrosrs");
            Lista<GrupoConActividades>("redsocial/obtenactividadesalumno");
            Leer<ActividadesDeAsociados>("redsocial/obtenactividadespadre");

            Lista<cCategoria>("reporteador/reportesportipousuario");
            Lista<cOpcion>("reporteador/filtroopciones");
            Leer<Archivo>("reporteador/generarreporte");
        }

        public static List<JObject> Coleccion(string nombre) =>
            Colecciones.TryGetValue(nombre, out var l) ? l : Colecciones[nombre] = new List<JObject>();

        /// <summary>
        /// Lo que se guarda de una escritura: el único objeto que traiga la petición, o la petición.
        /// </summary>
        static JObject Objeto(Peticion q)
        {
            var objetos = q.P.Properties().Where(p => p.Value is JObject).ToList();
            return ConClaves((JObject)(objetos.Count == 1 ? objetos[0].Value : q.P).DeepClone(), q);
        }

        /// <summary>
        /// Agrega al objeto las claves simples de la petición que no trae (Clase, IdPersona...), para
        /// que las lecturas con esas claves lo encuentren.
        /// </summary>
        static JObject ConClaves(JObject o, Peticion q)
        {
            foreach (var p in q.P.Properties().Where(p => p.Value is JValue && o[p.Name] == null))
                o[p.Name] = p.Value.DeepClone();
            return o;
        }

        /// <summary>
        /// Un elemento coincide si cada valor simple de la petición que también tiene el elemento es
        /// igual; con "estricto" además debe compartir al menos uno.
        /// </summary>
        static bool Coincide(JObject e, JObject filtro, bool estricto = false)
        {
            var comunes = filtro.Properties().Where(p => p.Value is JValue && !Ignoradas.Contains(p.Name) && e[p.Name] is JValue).ToList();
            return (!estricto || comunes.Count > 0) && comunes.All(p => e[p.Name].ToString() == p.Value.ToString());
        }

        static IEnumerable<JObject> Elementos(Peticion q, string col) =>
            (D.Genericos?.GetValueOrDefault(col)?.OfType<JObject>() ?? Enumerable.Empty<JObject>()).Concat(Coleccion(col)).Where(e => Coincide(e, q.P));

        static T Lectura<T>(Peticion q, string col)
        {
            var e = Elementos(q, col).LastOrDefault();
            return e != null ? e.ToObject<T>() : typeof(T) == typeof(string) ? (T)(object)"" : Activator.CreateInstance<T>();
        }

        /// <summary>
        /// Alta o edición: el objeto se guarda con el tipo de la respuesta; si no trae Id se le asigna
        /// uno y si trae uno existente reemplaza a ese elemento.
        /// </summary>
        static T Creacion<T>(Peticion q, string col)
        {
            var o = ConClaves(JObject.FromObject(Objeto(q).ToObject<T>()), q);
            if (o["Id"] is JValue id && (id.Value == null || id.ToString() is "" or "0"))
                o["Id"] = JToken.FromObject(id.Type == JTokenType.Integer ? (object)++Consecutivo : (++Consecutivo).ToString());
            Coleccion(col).RemoveAll(e => e["Id"]?.ToString() == o["Id"]?.ToString());
            Coleccion(col).Add(o);
            return o.ToObject<T>();
        }

        /// <summary>
        /// Guarda los archivos (base64) que traiga la petición y devuelve su descripción.
        /// </summary>
        static List<ArchivoTemp> ArchivosEnTemp(Peticion q)
        {
            var archivos = q.P.Descendants().OfType<JObject>().Where(o => o["Data"] is JValue && o["Nombre"] is JValue).Select(o => o.ToObject<Archivo>()).ToList();
            return archivos.Select(a =>
            {
                int bytes = Convert.FromBase64String(a.Data ?? "").Length;
                var r = new ArchivoTemp { IdRecurso = (++Consecutivo).ToString(), Nombre = a.Nombre, Extension = Path.GetExtension(a.Nombre), Bytes = bytes, Tamaño = $"{bytes} B", DirectorioTemp = "temp" };
                Coleccion("archivostemp").Add(JObject.FromObject(r));
                return r;
            }).ToList();
        }
    }
}
