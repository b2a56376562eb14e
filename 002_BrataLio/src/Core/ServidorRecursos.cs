/*
 * Downloads the current account's data from the server, caches it, and wraps the individual server
 * calls used elsewhere in the app. DescargaDatosAsync checks the server token and builds request
 * parameters from the token and the current account. It fetches the account data, stores it in
 * State.DatosActuales, and writes it to local files together with the person photo, banner and
 * student photos. Each remaining method forwards a token and a parameter dictionary or list to
 * BioSafeServerUtils or ResoursesServerUtils and wraps the result in a RecipienteGenerico. Callers
 * test that wrapper through SinError and Mensaje, as DescargaDatosAsync does.
 */
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrataLio;


namespace BrataLio.Core
{
    public class ServidorRecursos
    {
        /// <summary>
        /// Returns (true, "") once the data is cached; otherwise it returns false with either the
        /// server's Mensaje or the token message. State.DatosGen.CuentaActual must be a key of
        /// CuentasRegistradas, because the IDPersona is read from that entry.
        /// </summary>
        public static async Task<Tuple<bool, string>> DescargaDatosAsync(MyAppForm State, TipoCuenta Tipo)
        {
            string sMsgTxt = "";
            bool Bien = false;

            // This check comes first because the role and school used below are read from
            // TokenServer.Payload, which is only read after the validation succeeds.
            if (await State.DatosGen.ValidaTokenServer(""))
            {
                string rol = State.DatosGen.TokenServer.Payload.role;
                // Asociados accounts request data with a fixed role value instead of the role
                // carried in the token.
                if (Tipo == TipoCuenta.Asociados)
                {
                    rol = "50";
                }
               
                Dictionary<string, object> dParams = await DatosCuentaHelper.ObtenParametrosCrearCuenta(State.DatosGen.TokenServer.Payload.colegio, State.DatosGen.CuentasRegistradas[State.DatosGen.CuentaActual].IDPersona, rol, true);

                // ObtenDatosCuenta runs the request synchronously, so this await finishes only
                // after the server has answered.
                RecipienteGenerico<DatosCuentaVPT> Recipiente = await ObtenDatosCuenta(State.DatosGen.TokenServer, dParams);
                if (Recipiente.SinError)
                {
                    // The assignment happens before the file write, so the in-memory copy is
                    // updated even if the write throws.
                    State.DatosActuales = Recipiente.Data;
                    Utils.GuardaArchivoDatosCuentaSync(Recipiente.Data, State.DatosGen.CuentaActual);

                    // Failures writing the photo or banner are swallowed, so the download still
                    // counts as successful.
                    if (Utils.NotNullorEmpty(Recipiente.Data.Persona.Foto))
                    {
                        //Este foto le sirve al modelo de configuración
                        try
                        {
                            Utils.GuardarArchivoBinarioSync(new Archivo() { Nombre = "Foto.jpg", Data = Recipiente.Data.Persona.Foto }, State.DatosGen.CuentaActual ?? "");
                        }
                        catch
                        {
                        }
                    }
                    if (Utils.NotNullorEmpty(Recipiente.Data.Apariencia.Banner))
                    {
                        //Este foto le sirve al modelo de configuración
                        try
                        {
                            Utils.GuardarArchivoBinarioSync(new Archivo() { Nombre = "Banner.png", Data = Recipiente.Data.Apariencia.Banner }, State.DatosGen.CuentaActual ?? "");
                        }
                        catch
                        {
                        }
                    }


                    #region FotosAlumnos
                    // Student photos are stored per school in the "Personas" folder under the
                    // student ID (ID 15 becomes "15.jpg"), so accounts of the same school share
                    // them. Unlike the photo and banner, an exception here is not caught and
                    // escapes the method.
                    if (Recipiente.Data.Alumnos != null)
                    {
                        foreach (AlumnoRecoger itmLista in Recipiente.Data.Alumnos)
                        {
                            Archivo ArchAlm = new Archivo();
                            ArchAlm.Nombre = itmLista.ID + ".jpg";
                            ArchAlm.Data = itmLista.Foto;

                            // Students without photo data get no file.
                            if (ArchAlm.Data != null)
                            {
                                Utils.GuardarArchivoBinarioSync(ArchAlm, State.DatosGen.TokenServer.Payload.colegio, "Personas");
                            }
                        }
                    }
                    #endregion

                    Bien = true;
                }
                else
                {
                    sMsgTxt = Recipiente.Mensaje;
                }
            }
            else
            {
                sMsgTxt = "No se pudo renovar la autorización.";
            }

            return new Tuple<bool, string>(Bien, sMsgTxt);
        }

        #region ResourceAPI

        /// <summary>
        /// Like most wrappers below, this method is marked async but contains no await. The server
        /// call therefore runs synchronously on the caller's thread, and the task is already
        /// complete when returned. Any exception from the call is stored in the returned task
        /// rather than thrown directly.
        /// </summary>
        internal static async Task<RecipienteGenerico<DatosCuentaVPT>> ObtenDatosCuenta(Token ElToken, Dictionary<string, object> dParams) //1
        {
            return new RecipienteGenerico<DatosCuentaVPT>(BioSafeServerUtils.GetDatosCuentaBSE(ElToken, dParams));
        }

        /// <summary>
        /// Forwards to the same synchronous GetDatosCuentaBSE as ObtenDatosCuenta, so the two
        /// methods behave the same despite the name.
        /// </summary>
        internal static async Task<RecipienteGenerico<DatosCuentaVPT>> ObtenDatosCuentaAsync(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<DatosCuentaVPT>(BioSafeServerUtils.GetDatosCuentaBSE(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<DatosCuentaVPT>> ObtenDatosRecogerConQR(Token ElToken, Dictionary<string, object> dParams) //2
        {
            return new RecipienteGenerico<DatosCuentaVPT>(BioSafeServerUtils.GetDatosRecogerConQR(ElToken, dParams));
        }

        /// <summary>
        /// Unlike ObtenDatosRecogerConQR, this awaits GetDatosRecogerConQRAsync instead of calling
        /// the synchronous method.
        /// </summary>
        internal static async Task<RecipienteGenerico<DatosCuentaVPT>> ObtenDatosRecogerConQRAsync(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<DatosCuentaVPT>(await BioSafeServerUtils.GetDatosRecogerConQRAsync(ElToken, dParams));
        }

        /// <summary>
        /// This method and the next three take the parameters before the token, the reverse of the
        /// call they forward to and of most wrappers here. Check the argument order when calling
        /// them.
        /// </summary>
        internal static async Task<RecipienteGenerico<Archivo>> ObtenBoleta(Dictionary<string, object> dParams, Token ElToken)//3
        {
            return new RecipienteGenerico<Archivo>(ResoursesServerUtils.GetAlumnoBoleta(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<List<Clase>>> ObtenClasesProfesor(Dictionary<string, object> dParams, Token ElToken)//4
        {
            return new RecipienteGenerico<List<Clase>>(ResoursesServerUtils.GetProfesorClases(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<List<GrupoEvaluacion>>> ObtenEvaluaciones(Dictionary<string, object> dParams, Token ElToken)
        {
            return new RecipienteGenerico<List<GrupoEvaluacion>>(ResoursesServerUtils.GetEvaluaciones(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<bool>> EnviarCalificaciones(Dictionary<string, object> dParams, Token ElToken)
        {
            return new RecipienteGenerico<bool>(ResoursesServerUtils.GetGuardaCalificaciones(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<List<ResourceAPI.Entidades.Persona>>> ObtenBusquedaPersona(Token ElToken,Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<List<ResourceAPI.Entidades.Persona>>(ResoursesServerUtils.GetBusquedaPersonas(ElToken, dParams));
        }
        internal static async Task<RecipienteGenerico<List<PersonaVPT>>> ObtenPersonas(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<List<PersonaVPT>>(ResoursesServerUtils.GetBusquedaPersonasVPT(ElToken, dParams));
        }

        /// <summary>
        /// ObtenPersonasAsync, ActualizaProcesoEntregaAsync, ObtenAlumnosAEntregarAsync and
        /// ObtenAlumnosAEntregadosAsync await the library's Async method. Their counterparts
        /// without the suffix call the synchronous one.
        /// </summary>
        internal static async Task<RecipienteGenerico<List<PersonaVPT>>> ObtenPersonasAsync(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<List<PersonaVPT>>(await ResoursesServerUtils.GetBusquedaPersonasVPTAsync(ElToken, dParams));
        }


        /// <summary>
        /// Sends a list of ProcesoEntrega instead of a parameter dictionary, and the list comes
        /// before the token.
        /// </summary>
        internal static async Task<RecipienteGenerico<List<ProcesoEntrega>>> ActualizaProcesoEntrega(List<ProcesoEntrega> lProcesoEntrega, Token ElToken)
        {
            return new RecipienteGenerico<List<ProcesoEntrega>>(BioSafeServerUtils.AddUpdateProcesoEntrega(ElToken, lProcesoEntrega));
        }

        internal static async Task<RecipienteGenerico<List<ProcesoEntrega>>> ActualizaProcesoEntregaAsync(List<ProcesoEntrega> lProcesoEntrega, Token ElToken)
        {
            return new RecipienteGenerico<List<ProcesoEntrega>>(await BioSafeServerUtils.AddUpdateProcesoEntregaAsync(ElToken, lProcesoEntrega));
        }

        internal static async Task<RecipienteGenerico<List<ProcesoEntrega>>> ObtenAlumnosAEntregar(Token ElToken, Dictionary<string, object> dParams) //95
        {
            return new RecipienteGenerico<List<ProcesoEntrega>>(BioSafeServerUtils.GetProcesoEntrega(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<List<ProcesoEntrega>>> ObtenAlumnosAEntregarAsync(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<List<ProcesoEntrega>>(await BioSafeServerUtils.GetProcesoEntregaAsync(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<List<long>>> ObtenAlumnosAEntregados(Token ElToken, Dictionary<string, object> dParams) //96
        {
            return new RecipienteGenerico<List<long>>(BioSafeServerUtils.GetAlumnosEntregados(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<List<long>>> ObtenAlumnosAEntregadosAsync(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<List<long>>(await BioSafeServerUtils.GetAlumnosEntregadosAsync(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<List<long>>> ObtenAlumnosEnColegio(Token ElToken, Dictionary<string, object> dParams) //97
        {
            return new RecipienteGenerico<List<long>>(BioSafeServerUtils.GetAlumnosEnColegio(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<ConfiguracionBSE>> ObtenConfiguracionBSE(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<ConfiguracionBSE>(BioSafeServerUtils.GetConfiguracionBSE(ElToken, dParams));
        }

        /// <summary>
        /// This method is public, unlike most wrappers, so it can be reached from outside this
        /// assembly.
        /// </summary>
        public static async Task<RecipienteGenerico<FlujoBSE>> ObtenFlujo(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<FlujoBSE>(ResoursesServerUtils.GetFlujoBSE(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<bool>> GuardarCuestionario(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<bool>(ResoursesServerUtils.GetGuardaCuestionario(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<bool>> GuardarPersonaIngreso(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<bool>(ResoursesServerUtils.GetGuardaPersonaIngreso(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<string>> ObtenJSONPersona(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<string>(ResoursesServerUtils.GetJSONPersona(ElToken, dParams));
        }

        /// <summary>
        /// Also takes the parameters before the token, while the forwarded call takes the token
        /// first.
        /// </summary>
        internal static async Task<RecipienteGenerico<DatosBaseFiltros>> ObtenDatosFiltroBase(Dictionary<string, object> dParams, Token ElToken)
        {
            return new RecipienteGenerico<DatosBaseFiltros>(ResoursesServerUtils.GetDatosFiltrosBase(ElToken, dParams));
        }
        internal static async Task<RecipienteGenerico<List<PersonaIngreso>>> ObtenHistorialIngreso(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<List<PersonaIngreso>>(BioSafeServerUtils.GetHistorialIngreso(ElToken, dParams));
        }
        internal static async Task<RecipienteGenerico<bool>> ObtenEnviarQR(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<bool>(BioSafeServerUtils.GetEnviarQR(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<bool>> GuardarPersona(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<bool>(ResoursesServerUtils.GetGuardaPersona(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<List<GrupoDeAsistencia>>> ObtenGrupoDeAsistencia(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<List<GrupoDeAsistencia>>(ResoursesServerUtils.GetGruposDeAsistencia(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<RegistroDeAsistencia>> ObtenRegistroDeAsistencia(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<RegistroDeAsistencia>(ResoursesServerUtils.GetRegistroDeAsistencia(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<bool>> GuardarRegistroDeAsistencia(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<bool>(ResoursesServerUtils.GetGuardaRegistroDeAsistencia(ElToken, dParams));
        }

        internal static async Task<RecipienteGenerico<DatosCuentaVPT>> ObtenDatosAlumnosARecoger(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<DatosCuentaVPT>(BioSafeServerUtils.GetDatosAlumnosARecoger(ElToken, dParams));
        }
        /// <summary>
        /// The last four methods are public and forward to ResoursesServerUtils methods of the same
        /// name, each wrapping that call's bool or string result.
        /// </summary>
        public static async Task<RecipienteGenerico<bool>> TieneDobleFactorActivo(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<bool>(ResoursesServerUtils.TieneDobleFactorActivo(ElToken,dParams));
        }
        public static async Task<RecipienteGenerico<string>> AplicaTofaDec(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<string>(ResoursesServerUtils.AplicaTofaDec(ElToken,dParams));
        }
        public static async Task<RecipienteGenerico<bool>> ValidarCodigoTfa(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<bool>(ResoursesServerUtils.ValidarCodigoTfa(ElToken,dParams));
        }

        /// <summary>
        /// Follows the same synchronous pattern as the other wrappers, so the returned task is
        /// already complete.
        /// </summary>
        public static async Task<RecipienteGenerico<bool>> DesactivarDobleFactor(Token ElToken, Dictionary<string, object> dParams)
        {
            return new RecipienteGenerico<bool>(ResoursesServerUtils.DesactivarDobleFactor(ElToken, dParams));
        }
        #endregion
    }
}
