
/*
 * Builds the data that account and pickup features need. It turns stored accounts and server
 * account data into lists and observable collections, converts pickup candidates into
 * ProcesoEntrega records, and assembles the named-parameter dictionaries that API requests take.
 * Every member is static and keeps no state of its own; the only outside state read is
 * VariablesGlobales.State.DatosGen.CuentaActual, which is used to find a saved photo. The list
 * builders return an empty collection rather than null when their input is null or empty. The
 * parameter builders only pack their arguments under the server's key names, sometimes adding the
 * current time or a fixed App or Modo value.
 */
using Newtonsoft.Json;

using ResourceAPI.Entidades;
using VPT=ResourceAPI.Entidades;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;


using static BrataLio.Core.Enumeraciones;

namespace BrataLio.Core
{
    public class DatosCuentaHelper
    {
        #region Modularizacion de Cuentas

        #region Listas


        /// <summary>
        /// Collects every registered account except those whose key equals CuentaActual or
        /// CuentaTutor. Each one becomes a CuentaItem built from the key and the stored user name,
        /// portal name and person ID. A null DatosApp or an empty dictionary gives an empty list.
        /// </summary>
        internal static async Task<List<CuentaItem>> ListaCuentas(DatosAplicacion DatosApp)
        {
            List<CuentaItem> Items = new List<CuentaItem>();

            if (DatosApp != null)
            {
                if (await Utils.DictionaryNotNullorEmpty(DatosApp.CuentasRegistradas))
                {
                    foreach (var el in DatosApp.CuentasRegistradas)
                    {
                        // Keys are compared with Equals against both IDs. If CuentaActual or
                        // CuentaTutor is null, no key matches it, so nothing is excluded on its
                        // account.
                        if(!el.Key.Equals(DatosApp.CuentaActual) && !el.Key.Equals(DatosApp.CuentaTutor))
                        {
                            Items.Add(new CuentaItem(el.Key, el.Value.NombreUsuario, el.Value.NombrePortal,el.Value.IDPersona));
                        }
                    }
                }
            }

            return Items;
        }


        /// <summary>
        /// Packs the school, the person ID and the banner flag under the keys Colegio, IdPersona
        /// and IncluirBanner.
        /// </summary>
        internal static async Task<Dictionary<string, object>> ObtenParametrosCrearCuenta(string Colegio, string ElID, string elTipoUsuario = null, bool IncluirBanner = false)
        {
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "IdPersona", ElID },
                    { "IncluirBanner", IncluirBanner },
                };

        }


        /// <summary>
        /// Joins each student in Datos.Alumnos with its exit schedule by matching the student's
        /// IDHorario against the entries' ID. In manual mode it also joins the door and geofence by
        /// IDPuerta and IDGeocerca. EsRecogerQR picks the mode. QR mode keeps students that have a
        /// matching schedule and marks delivered ones. Manual mode keeps students that have both a
        /// matching door and a matching schedule. Students that fail the match are left out, so the
        /// result can be shorter than Datos.Alumnos.
        /// </summary>
        internal static async Task<ObservableCollection<AlumnoARecoger>> ListaAlumnosRecoger(ResourceAPI.Entidades.DatosCuentaVPT Datos, string Colegio, bool EsRecogerQR)
        {
            Puerta ntmPuerta = null;
            HorarioSalida ntmHorarioSalida = null;
            Geocerca ntmGeocerca = null;

            ObservableCollection<AlumnoARecoger> Coleccion = new ObservableCollection<AlumnoARecoger>();

            if (Datos != null)
            {
                if (await Utils.ListNotNullorEmpty(Datos.Alumnos))
                {
                    foreach (ResourceAPI.Entidades.AlumnoRecoger el in Datos.Alumnos)
                    {
                        if (Datos.HorariosSalida != null)
                        {
                            // List.Find returns null when no schedule has the student's IDHorario,
                            // and that null is what drops the student below.
                            ntmHorarioSalida = Datos.HorariosSalida.Find(x => x.ID == el.IDHorario);
                        }

                        if (EsRecogerQR) //Sera recoger con QR
                        {
                            if (ntmHorarioSalida != null)
                            {
                                // The numeric status is cast to short and mapped to a student
                                // state. Only Entregado changes the item here: it hides the switch
                                // (SwitchVisible is the string "false") and sets the description.
                                EstadoAlumnoARecoger TempEstadoStatus = StatusEntegaAStatusAlumno((short)el.Status);

                                AlumnoARecoger aRecoger = new AlumnoARecoger(el, null,
                                    null,
                                    ntmHorarioSalida, Colegio);
                                // The description starts empty, so only delivered students show
                                // any text.
                                aRecoger.EstadoDescripcion = "";
                                if (TempEstadoStatus == EstadoAlumnoARecoger.Entregado)
                                {
                                    aRecoger.SwitchVisible = "false";
                                    aRecoger.EstadoDescripcion = "Entregado";
                                }

                                // Looks for a saved photo named FotoEntregar.jpg under a key made
                                // of the current account and the student ID; for example, account
                                // "abc" and student 15 give "abc-15". A null result leaves
                                // NombreFoto as the constructor set it.
                                string TempNombreFoto1 = Utils.ObtenRutaArchivoSync
                                            ("FotoEntregar.jpg", Core.VariablesGlobales.State.DatosGen.CuentaActual + "-" + el.ID.ToString());
                                if (TempNombreFoto1 != null)
                                    aRecoger.NombreFoto = TempNombreFoto1;

                                Coleccion.Add(aRecoger);
                            }
                        }
                        else //Sera recoger manualmente con Dispositivo
                        {
                            // Manual mode also needs a matching door. The geofence may be missing
                            // (null), and the student is still added with it.
                            ntmPuerta = Datos.Puertas.Find(x => x.ID == el.IDPuerta);

                            ntmGeocerca = Datos.Geocercas.Find(x => x.ID == el.IDGeocerca);

                            if (ntmPuerta != null && ntmHorarioSalida != null)
                            {
                                Coleccion.Add(new AlumnoARecoger(el, ntmGeocerca, ntmPuerta, ntmHorarioSalida, Colegio));
                            }
                        }


                    }
                }
            }


            return Coleccion;
        }

        /// <summary>
        /// Maps the server's delivery status code to the student state: 0 to Iniciado, 1 to
        /// EnPerimetro, 2 to Entregado, 3 to Cancelado. Any other value, such as 7 or -1, becomes
        /// Noiniciado.
        /// </summary>
        private static EstadoAlumnoARecoger StatusEntegaAStatusAlumno(short status)
        {
            switch (status)
            {
                case 0: //En Recorrido
                    return EstadoAlumnoARecoger.Iniciado;

                case 1: //En Perimetro
                    return EstadoAlumnoARecoger.EnPerimetro;

                case 2: //Entregado
                    return EstadoAlumnoARecoger.Entregado;

                case 3: //Cancelado
                    return EstadoAlumnoARecoger.Cancelado;

                default:
                    return EstadoAlumnoARecoger.Noiniciado;
            }
        }

        /// <summary>
        /// Wraps each AlumnoAEntregar in a new item that has the flag true and a speaker icon path.
        /// The returned collection holds these new objects, not the input ones.
        /// </summary>
        internal static async Task<ObservableCollection<AlumnoAEntregar>> ListaAlumnosEntregar(List<AlumnoAEntregar> Datos)
        {
            ObservableCollection<AlumnoAEntregar> Coleccion = new ObservableCollection<AlumnoAEntregar>();

            if (Datos != null)
            {
                if (await Utils.ListNotNullorEmpty(Datos))
                {
                    foreach (AlumnoAEntregar el in Datos)
                    {
                        string TempNombreFoto = "";
                        // UWP gets the path with the Recursos folder prefix. iOS and every other
                        // platform get the bare name volumeup.png, so the iOS branch and the
                        // fallback give the same result.
                        if (Device.RuntimePlatform.Equals("UWP"))
                        {
                            TempNombreFoto = "Recursos/volumeup.png";
                        }
                        else if (Device.RuntimePlatform.Equals("iOS"))
                        {
                            TempNombreFoto = "volumeup.png";
                        }
                        else
                        {
                            TempNombreFoto = "volumeup.png";
                        }

                        Coleccion.Add(new AlumnoAEntregar(el, true, TempNombreFoto));
                    }
                }
            }


            return Coleccion;
        }

        /// <summary>
        /// Wraps every student in Datos.Alumnos with no schedule, door or geofence lookup. Unlike
        /// ListaAlumnosRecoger, no student is filtered out.
        /// </summary>
        internal static async Task<ObservableCollection<AlumnoARecoger>> ListaAlumnosCuestionario(ResourceAPI.Entidades.DatosCuentaVPT Datos, string Colegio)
        {
            ObservableCollection<AlumnoARecoger> Coleccion = new ObservableCollection<AlumnoARecoger>();

            if (Datos != null)
            {
                if (await Utils.ListNotNullorEmpty(Datos.Alumnos))
                {
                    foreach (ResourceAPI.Entidades.AlumnoRecoger el in Datos.Alumnos)
                    {
                        Coleccion.Add(new AlumnoARecoger(el, Colegio));
                    }
                }
            }


            return Coleccion;
        }

        /// <summary>
        /// Puts the same AlumnoHistoria references into an observable collection, so a change to an
        /// item shows through both the input list and the collection.
        /// </summary>
        internal static async Task<ObservableCollection<AlumnoHistoria>> ListaHistoriaEntregar(List<AlumnoHistoria> Datos)
        {
            ObservableCollection<AlumnoHistoria> Coleccion = new ObservableCollection<AlumnoHistoria>();

            if (Datos != null)
            {
                if (await Utils.ListNotNullorEmpty(Datos))
                {
                    foreach (AlumnoHistoria el in Datos)
                    {
                        Coleccion.Add(el);
                    }
                }
            }

            return Coleccion;
        }

        #endregion //Lista


        /// <summary>
        /// Obtiene una lista de objetos de ProcesoEntrega para enviarlo al servidor
        /// </summary>
        /// <param name="Colegio"></param>
        /// <param name="IDTutor"></param>
        /// <param name="lAlumnos"></param>
        /// <param name="GeoPosicion"></param>
        /// <param name="Distancia"></param>
        /// <returns></returns>
        internal static async Task<List<ProcesoEntrega>> ObtenListaProcesoEntrega(string Colegio, string IDTutor, ObservableCollection<AlumnoARecoger> lAlumnos, string GeoPosicion, double Distancia)
        {
            // Every record gets Status Cancelado whatever the student's own Status is, and Fecha
            // keeps the full current date and time. The List overload instead copies each Status
            // and keeps the date only. IDs are parsed with Convert.ToInt32, which throws
            // FormatException on non-numeric text. Distancia is rounded to the nearest integer
            // with ties to even, so 12.5 becomes 12 and 13.5 becomes 14.
            List<ProcesoEntrega> Lista = new List<ProcesoEntrega>();

            foreach (AlumnoARecoger el in lAlumnos)
            {
                Lista.Add(new ProcesoEntrega
                {
                    Portal = Colegio,
                    Alumno = Convert.ToInt32(el.ID),
                    Tutor = Convert.ToInt32(IDTutor),
                    Horario = el.HorarioSalida,
                    Fecha = DateTime.Now,
                    Hora = DateTime.Now.TimeOfDay,
                    PuntoEntrega = Convert.ToInt32(el.IDPuerta),
                    Grupo = el.Grupo,
                    AlumnoNombre = el.NombreCompleto,
                    TutorPosicion = GeoPosicion,
                    TutorDistancia = Convert.ToInt32(Distancia),
                    Status = (short)EstadoEntrega.Cancelado
                });
            }


            return Lista;
        }

        /// <summary>
        /// Obtiene una lista de objetos de ProcesoEntrega para enviarlo al servidor
        /// </summary>
        /// <param name="Colegio"></param>
        /// <param name="IDTutor"></param>
        /// <param name="unAlumno"></param>
        /// <param name="GeoPosicion"></param>
        /// <param name="Distancia"></param>
        /// <returns></returns>
        internal static async Task<List<ProcesoEntrega>> ObtenUnProcesoEntrega(string Colegio, string IDTutor, AlumnoARecoger unAlumno, string GeoPosicion, double Distancia)
        {
            // Returns a one-element list, so a single student comes back in the same shape as the
            // batch overloads.
            List<ProcesoEntrega> Lista = new List<ProcesoEntrega>();

            // Fecha holds today's date at midnight and Hora holds the time of day. A call at
            // 14:05:30 gives today at 00:00 plus 14:05:30.
            ProcesoEntrega Temp_ProceEntrega = new ProcesoEntrega
            {
                Portal = Colegio,
                Alumno = Convert.ToInt32(unAlumno.ID),
                Tutor = Convert.ToInt32(IDTutor),
                Horario = unAlumno.HorarioSalida,
                Fecha = DateTime.Now.Date,
                Hora = DateTime.Now.TimeOfDay,
                PuntoEntrega = Convert.ToInt32(unAlumno.IDPuerta),
                Grupo = unAlumno.Grupo,
                AlumnoNombre = unAlumno.NombreCompleto,
                TutorPosicion = GeoPosicion,
                TutorDistancia = Convert.ToInt32(Distancia),
                Status = (short)unAlumno.Status
            };

            Lista.Add(Temp_ProceEntrega);


            return Lista;
        }


        /// <summary>
        /// Obtiene una lista de objetos de ProcesoEntrega para enviarlo al servidor
        /// </summary>
        /// <param name="Colegio"></param>
        /// <param name="IDTutor"></param>
        /// <param name="lAlumnos"></param>
        /// <param name="GeoPosicion"></param>
        /// <param name="Distancia"></param>
        /// <returns></returns>
        internal static async Task<List<ProcesoEntrega>> ObtenListaProcesoEntrega(string Colegio, string IDTutor, List<AlumnoARecoger> lAlumnos, string GeoPosicion, double Distancia)
        {
            // Applies the same mapping as the one-student overload to every entry, copying each
            // student's own Status. An empty list gives an empty result.
            List<ProcesoEntrega> Lista = new List<ProcesoEntrega>();

            foreach (AlumnoARecoger el in lAlumnos)
            {
                ProcesoEntrega Temp_ProceEntrega = new ProcesoEntrega
                {
                    Portal = Colegio,
                    Alumno = Convert.ToInt32(el.ID),
                    Tutor = Convert.ToInt32(IDTutor),
                    Horario = el.HorarioSalida,
                    Fecha = DateTime.Now.Date,
                    Hora = DateTime.Now.TimeOfDay,
                    PuntoEntrega = Convert.ToInt32(el.IDPuerta),
                    Grupo = el.Grupo,
                    AlumnoNombre = el.NombreCompleto,
                    TutorPosicion = GeoPosicion,
                    TutorDistancia = Convert.ToInt32(Distancia),
                    Status = (short)el.Status
                };

                Lista.Add(Temp_ProceEntrega);
            }


            return Lista;
        }




        /// <summary>
        /// Packs the query for students to deliver. Estados goes under ProcesoStatus as an array of
        /// status codes, and PuntoEntrega is sent as a string.
        /// </summary>
        internal static async Task<Dictionary<string, object>> ObtenParametrosAlumnosAEntregar(string Colegio, string PuntoEntrega, DateTime Fecha,
                                                                                               int[] Estados, string ZonaHoraria)
        {
            return new Dictionary<string, object>()
            {
                { "Portal", Colegio },
                { "Fecha", Fecha },
                { "PuntoEntrega", PuntoEntrega },
                { "ProcesoStatus", Estados },
                { "ZonaHoraria", ZonaHoraria  }
            };
        }

        /// <summary>
        /// The only synchronous builder here. Modo is always the fixed value Biosafe, as in
        /// ObtenParametrosBusquedaPersonas.
        /// </summary>
        public static Dictionary<string, object> FiltradoBusqueda(string Colegio, string Filtro)
        {
            return new Dictionary<string, object>()
            {
                { "Colegio", Colegio },
                { "Filtro", Filtro },
                { "Modo", "Biosafe" }
            };
        }

        internal static async Task<Dictionary<string, object>> ObtenParametrosBusquedaPersonas(string Colegio, List<string> IDsPersonas)
        {
            return new Dictionary<string, object>()
            {
                { "Colegio", Colegio },
                { "IdPersonas", IDsPersonas },
                { "Modo", "Biosafe" }
            };
        }


        /// <summary>
        /// Sends the current date and time plus a 24-hour HH:mm time, so 2:05 pm becomes "14:05".
        /// Without a ConfiguraBSE, only Colegio, Fecha, Hora and Persona are sent.
        /// </summary>
        public static async Task<Dictionary<string, object>> ObtenParametrosFlujo(string Colegio, string IdPersona, ConfiguracionBSE ConfiguraBSE, bool EnPuntoDeControl = false)
        {
            Dictionary<string, object> Parametros = new Dictionary<string, object>();

            Parametros.Add("Colegio", Colegio);
            Parametros.Add("Fecha", DateTime.Now);
            Parametros.Add("Hora", DateTime.Now.ToString("HH:mm"));
            Parametros.Add("Persona", IdPersona);

            if (ConfiguraBSE != null)
            {
                // The keys use the server's names, which differ from the config properties:
                // ValidarGrupoPresencialEntrada comes from SoloAlumnosRegistradosGrupoAsistencia,
                // and ValidarGrupoPresencialCuestionario comes from
                // CuestionarioAlumnosGrupoAsistencia.
                Parametros.Add("ActivarGrupoAsistenciaPresencial", ConfiguraBSE.ActivarGrupoAsistenciaPresencial);
                Parametros.Add("ValidarGrupoPresencialEntrada", ConfiguraBSE.SoloAlumnosRegistradosGrupoAsistencia);
                Parametros.Add("ValidarGrupoPresencialCuestionario", ConfiguraBSE.CuestionarioAlumnosGrupoAsistencia);

                // EnPuntoDeControl is added only when both the config flag and the argument are
                // true, and then its value is always true. Otherwise the key is absent rather than
                // false.
                if (ConfiguraBSE.NotificarAlumnoRetenidoFaltaCuestionario)
                {
                    if (EnPuntoDeControl)
                    {
                        Parametros.Add("EnPuntoDeControl", EnPuntoDeControl);
                    }
                }

                Parametros.Add("PersonaNotificarIngreso", ConfiguraBSE.PersonaNotificarIngreso);
            }


            return Parametros;
        }


        /// <summary>
        /// Obtiene los parametros que necesita la funcion de JSON de acceso
        /// </summary>
        /// <param name="Colegio"></param>
        /// <param name="IdPersona"></param>
        /// <param name="ZonaHoraria"></param>
        /// <returns></returns>
        internal static async Task<Dictionary<string, object>> ObtenParametrosHistorial(string Colegio, string IdPersona, string ZonaHoraria)
        {
            // Fecha is now minus seven days with the time of day kept, so a call at 09:30 sends
            // 09:30 seven days earlier.
            return new Dictionary<string, object>()
            {
                { "Colegio", Colegio },
                { "Fecha", DateTime.Now.AddDays(-7) },
                { "Persona", IdPersona },
                { "ZonaHoraria", ZonaHoraria }
            };
        }


        /// <summary>
        /// Obtiene los parametros de un cuestionario para ser guardado en el API
        /// </summary>
        /// <param name="Colegio"></param>
        /// <param name="ElCuestionarioLleno"></param>
        /// <param name="ElTipoUsuario"></param>
        /// <param name="NombreColegio"></param>
        /// <param name="EnviarCuestionario"></param>
        /// <param name="NotificarRespondioAlIngresar"></param>
        /// <param name="NombrePersona"></param>
        /// <returns></returns>
        internal static async Task<Dictionary<string, object>> ObtenParametrosGuardarCuestionario(string Colegio,
                                                                    CuestionarioCOVID ElCuestionarioLleno, int ElTipoUsuario, string NombreColegio,
                                                                    bool EnviarCuestionario, bool NotificarRespondioAlIngresar, string NombrePersona, string MensajeNotificacionAlumnoResponde)
        {
            // App is always the fixed value BrataLio, and the filled questionnaire object is sent
            // whole under Cuestionario.
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "App", "BrataLio" },
                    { "Cuestionario", ElCuestionarioLleno },
                    { "TipoUsuario", ElTipoUsuario },
                    { "NombreColegio", NombreColegio },
                    { "EnviarCuestionario", EnviarCuestionario },
                    { "NombrePersona",NombrePersona },
                    { "NotificarRespondioAlIngresar", NotificarRespondioAlIngresar },
                    { "Mensaje", MensajeNotificacionAlumnoResponde },
                    { "Hora", DateTime.Now.ToString("HH:mm") } //Esto es porque del APP no se puede calcular la hora real del servidor (No administra la hora que viene en el Storage)
                };
        }


        /// <summary>
        /// Obtiene los parametros del registro de una persona para ser guardada o checar su estado
        /// </summary>
        /// <param name="Colegio"></param>
        /// <param name="ElRegIngreso"></param>
        /// <param name="Nombre"></param>
        /// <param name="AlumnoNotificarIngreso"></param>
        /// <param name="AlumnoNotificarTempAlta"></param>
        /// <returns></returns>
        internal static async Task<Dictionary<string, object>> ObtenParametrosGuardarPersonaIngreso(string Colegio,
                                                     PersonaIngreso ElRegIngreso, string Nombre, string DescripcionPuntoControl,
                                                     bool AlumnoNotificarIngreso, bool AlumnoNotificarTempAlta, string ZonaHoraria, bool PersonaNotificarIngreso, string DestinatarioE, string DestinatarioP)
        {
            // Sends the device time twice. Hora uses 24-hour HH:mm; HoraLocal uses 12-hour
            // hh:mm:ss with the culture's AM/PM designator. For example, 14:05:09 gives "14:05"
            // and, under an English culture, "02:05:09 PM".
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "App", "BrataLio" },
                    { "RegistroDeIngreso", ElRegIngreso },
                    { "Nombre", Nombre },
                    { "DescripcionPuntoControl", DescripcionPuntoControl },
                    { "AlumnoNotificarIngreso", AlumnoNotificarIngreso },
                    { "AlumnoNotificarTempAlta", AlumnoNotificarTempAlta },
                    { "ZonaHoraria", ZonaHoraria },
                    { "Hora", DateTime.Now.ToString("HH:mm") }, //Esto es porque del APP no se puede calcular la hora real del servidor (No administra la hora que viene en el Storage)
                    { "HoraLocal", DateTime.Now.ToString("hh:mm:ss tt") },
                    { "PersonaNotificarIngreso", PersonaNotificarIngreso },
                    { "DestinatarioE", DestinatarioE },
                    { "DestinatarioP", DestinatarioP }
                };
        }

        internal static async Task<Dictionary<string, object>> ObtenParametrosJSONPersona(string Colegio, string IdPersona)
        {
            return new Dictionary<string, object>()
            {
                { "Colegio", Colegio },
                { "Id", IdPersona }
            };
        }


        internal static async Task<Dictionary<string, object>> ObtenParametrosDatosFiltroBase(string Colegio)
        {
            return new Dictionary<string, object>()
            {
                { "Colegio", Colegio }
            };
        }

        /// <summary>
        /// The person IDs go as an array under Personas, and Tutoreado is passed through unchanged.
        /// </summary>
        internal static async Task<Dictionary<string, object>> ObtenParametrosEnviarQR(string Colegio, string[] IdsPersonas, bool Tutoreado)
        {
            return new Dictionary<string, object>()
            {
                { "Colegio", Colegio },
                { "Personas", IdsPersonas },
                { "Tutoreado", Tutoreado }
            };
        }


        internal static async Task<Dictionary<string, object>> ObtenParametrosGuardarPersona(string Colegio, ResourceAPI.Entidades.Persona laPersona, bool EnviarQR)
        {
            return new Dictionary<string, object>()
                {
                    {"Colegio",Colegio },
                    {"Persona", laPersona },
                    {"EnviarQR",EnviarQR }
                };
        }


        /// <summary>
        /// Obtiene los parametros para solicitar los Grupos de Asistencia
        /// </summary>
        /// <param name="Colegio"></param>
        /// <param name="elPlantel"></param>
        /// <param name="elCiclo"></param>
        /// <param name="laSeccion"></param>
        /// <param name="elGrupo"></param>
        /// <returns></returns>
        internal static async Task<Dictionary<string, object>> ObtenParametrosGruposDeAsistencia(string Colegio, string elPlantel, string elCiclo, string laSeccion, string elGrupo)
        {
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "Plantel", elPlantel },
                    { "Ciclo", elCiclo },
                    { "Seccion", laSeccion },
                    { "Grupo", elGrupo }
                };
        }


        /// <summary>
        /// Uses the same Plantel, Ciclo, Seccion and Grupo keys as
        /// ObtenParametrosGruposDeAsistencia, adding the subgroup list, the timestamp, the class
        /// and the session.
        /// </summary>
        internal static async Task<Dictionary<string, object>> ObtenParametrosRegistroDeAsistencia(string Colegio, string elPlantel, string elCiclo, string laSeccion, string elGrupo, DateTime laFechaHora, List<ResourceAPI.Entidades.GrupoDeAsistencia> losSubGrupos, string LaClase, string Sesion)
        {
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "Plantel", elPlantel },
                    { "Ciclo", elCiclo },
                    { "Seccion", laSeccion },
                    { "Grupo", elGrupo },
                    { "GruposDeAsistencia", losSubGrupos },
                    { "FechaHora", laFechaHora },
                    { "Clase", LaClase },
                    { "Sesion", Sesion }
                };
        }

        internal static async Task<Dictionary<string, object>> ObtenParametrosGuardarRegistroDeAsistencia(string Colegio, ResourceAPI.Entidades.RegistroDeAsistencia elRegistroDeAsistencia)
        {
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "App", "BrataLio" },
                    { "RegistroDeAsistencia", elRegistroDeAsistencia }
                };
        }

        #region Recoger Con QR
        /// <summary>
        /// Es para una persona
        /// </summary>
        /// <param name="ElId"></param>
        /// <param name="TraerFotos"></param>
        /// <returns></returns>
        internal static async Task<Dictionary<string, object>> ObtenParametrosDatosRecogerConQR(string Colegio, string ElId, bool TraerFotos)
        {
            // Packs one person's ID together with whether photos are requested.
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "IdPersona", ElId },
                    { "TraerFotos", TraerFotos }
                };
        }

        internal static async Task<Dictionary<string, object>> ObtenParametrosDatosListaAlumnos(string Colegio, string IdPersona)
        {
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "IdPersona", IdPersona }
                };
        }

        /// <summary>
        /// Id is sent under the key IdPersona, together with Plantel.
        /// </summary>
        internal static async Task<Dictionary<string, object>> ObtenParametrosClasesProfesor(string Colegio, string Id, string Plantel)
        {
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "IdPersona", Id },
                    { "Plantel", Plantel }
                };
        }

        #endregion//Recoger con QR

        #endregion //Cuenta

        #region TFA

        /// <summary>
        /// Crea los parametros necesarios para la solicitud al API de Validar un Codigo TFA
        /// </summary>
        /// <param name="Colegio"></param>
        /// <param name="IdPersona"></param>
        /// <param name="Secret"></param>
        /// <param name="Codigo"></param>
        /// <returns></returns>
        public static async Task<Dictionary<string, object>> ObtenParamsValidarTFA(string Colegio, string IdPersona, string Secret = null, string Codigo = null)
        {
            // Secret and Codigo default to null, but their keys Sk and Cd are always present. A
            // call with only school and person therefore sends both keys with null values.
            return new Dictionary<string, object>()
                {
                    { "Colegio", Colegio },
                    { "Persona",IdPersona },
                    { "Sk",Secret },
                    { "Cd",Codigo }
                };
        }

        #endregion //TFA

    }
}
