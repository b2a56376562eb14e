/*
 * Exposes a remote resources service as static methods, each posting the caller's parameter
 * dictionary as JSON to one fixed path under token.Payload.urlresources and returning the reply as
 * a ResponseGenerico of that path's type. Every method runs the same steps: build a SendRequest,
 * pass it to HttpComunication, then act on the outcome. On status 200 it deserializes the whole
 * envelope, on any other status it copies the transport's Message and StatusCode, and on an
 * exception it writes a prefixed message with 400, or 500 in six methods. No state is kept between
 * calls; the Token alone supplies the base URL and access token. The two bratalio lookups also
 * have async versions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Administracion;
using ResourceAPI.Entidades.Notificaciones;

namespace ResourceAPI.Entidades.Utils
{
    /// <summary>
    /// The class holds only static methods and no fields, so calls share no state here and each
    /// call builds its own request and result. All methods take the same two inputs. The Token
    /// supplies the base URL and the access token, and the dictionary becomes the entire JSON body.
    /// Parameter names must therefore match what the target endpoint reads, because nothing in this
    /// class checks, renames or adds keys before sending.
    /// </summary>
    public class ResoursesServerUtils
    {
        /// <summary>
        /// Returns the ResponseGenerico&lt;bool&gt; reported by tienedoblefactoractivo. The result
        /// takes one of three paths: a 200 reply replaces ret with the parsed body, any other
        /// status keeps the empty ret and copies Message and StatusCode from the transport, and any
        /// exception yields a message with status 400. The bool alone cannot separate "not active"
        /// from "could not ask", so callers must read StatusCode as well.
        /// </summary>
        public static ResponseGenerico<bool> TieneDobleFactorActivo(Token token, Dictionary<string, object> oParams)
        {
            // ret is created before the try so the catch block always has an object to write into.
            // On the 200 path this instance is discarded and replaced by the deserialized one.
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            // Everything that can throw sits inside the try, including the read of token.Payload.
            // A null token or a token without a Payload therefore comes back as a 400 result
            // carrying the NullReferenceException text instead of propagating to the caller.
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/tienedoblefactoractivo", token.Payload.urlresources);
                srO.Method = "POST";
                // Json.NET writes the dictionary as a JSON object, so { "id": 7 } is sent as
                // {"id":7}. A null dictionary serializes to the text null, which is still posted
                // as the body.
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                // The token's access_token is handed to the transport on every call. How it is
                // attached to the outgoing request is decided inside HttpComunication, not here.
                srO.AccessToken = token.access_token;
                // Send hands back a SendResponse directly rather than a Task, so this method does
                // not return until the request has finished or failed. Only the bratalio lookups
                // have Async counterparts.
                sendResponse = HttpComunication.Send(srO);
                // Only exactly 200 counts as success. A 201 or 204 reply takes the else branch,
                // and its body is never parsed.
                if (sendResponse.StatusCode == 200) {
                    // The whole envelope is replaced, so Message and StatusCode now come from the
                    // body rather than from sendResponse. If the body is the JSON literal null,
                    // this assignment makes ret null and the method returns null.
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    // On a non-200 reply only Message and StatusCode are filled. The payload part
                    // of ret keeps whatever the parameterless constructor set, and
                    // sendResponse.Data is dropped.
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                // Deserialization errors land here too, because that call sits inside the try. A
                // malformed body therefore returns the fixed prefix followed by Json.NET's own
                // error text.
                ret.Message = "Ocurrió un error: " + ex.Message;
                // This 400 is set locally for an exception raised in this method or in the calls
                // it makes. It is not a status the server sent.
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Same flow as TieneDobleFactorActivo, but the result is typed
        /// ResponseGenerico&lt;string&gt; and the request posts to aplicatofadec. The string
        /// payload is returned exactly as the envelope carries it, with no further parsing here.
        /// </summary>
        public static ResponseGenerico<string> AplicaTofaDec(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<string> ret = new ResponseGenerico<string>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                // Only the final path segment, aplicatofadec, separates this request from the
                // others in this class. Method, headers and body handling are identical.
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/aplicatofadec", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<string>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error: " + ex.Message;
                // This method reports 500 for a local exception, unlike the 400 used by the
                // surrounding double-factor methods. Callers that branch on status across this
                // class must accept either value as a local failure.
                ret.StatusCode = 500;
            }
            return ret;
        }

        /// <summary>
        /// Posts to validarcodigotfa and returns its ResponseGenerico&lt;bool&gt;. The bool is set
        /// only from a parsed 200 body. On every other path it keeps the constructor's value, so a
        /// false result must be read together with StatusCode and Message before being treated as a
        /// rejected code.
        /// </summary>
        public static ResponseGenerico<bool> ValidarCodigoTfa(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                // Whatever keys the caller placed in oParams reach validarcodigotfa unchanged.
                // This method adds no code or user field of its own.
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/validarcodigotfa", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts the parameters to desactivardoblefactor and returns the server's bool envelope.
        /// The method changes no local state, so any effect of the call exists only on the server
        /// side.
        /// </summary>
        public static ResponseGenerico<bool> DesactivarDobleFactor(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/desactivardoblefactor", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                // The call returns only after the transport has finished. A caller that needs to
                // continue without waiting must move the whole method call off its own thread,
                // because no async twin exists for this endpoint.
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to registraraccesobitacora and returns its bool envelope. The catch prefix names
        /// the access-recording step, which lets a reader of the message tell this failure apart
        /// from the generic prefix used by the first four methods.
        /// </summary>
        public static ResponseGenerico<bool> RegistrarAccesoBitacora(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/registraraccesobitacora", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                // This text differs from the plain prefix used above, so any code that matches on
                // message text has to know which method produced it.
                ret.Message = "Ocurrió un error al registrar el acceso: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// One of four methods returning ResponseGenerico&lt;DatosCuenta&gt;. This one posts to
        /// datoscuenta, while GetDatosCuentaIniciales, GetDatosCuentaMinimos and
        /// GetDatosFinancierosAlumnos use their own endpoints. Because the type is shared, any
        /// property an endpoint leaves out of its JSON keeps its constructor value after
        /// deserialization, since Json.NET does not touch missing members.
        /// </summary>
        public static ResponseGenerico<DatosCuenta> GetDatosCuenta(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuenta> ret = new ResponseGenerico<DatosCuenta>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/datoscuenta", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuenta>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                // GetDatosCuentaIniciales, GetDatosCuentaMinimos and both DatosCuentaVPT methods
                // use this same catch text, so the message alone does not reveal which endpoint
                // failed.
                ret.Message = "Ocurrió un error al obtener los datos de la cuenta: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Same request shape and result type as GetDatosCuenta. Only the path segment
        /// datoscuentainiciales differs, so the two are told apart solely by which URL the server
        /// sees.
        /// </summary>
        public static ResponseGenerico<DatosCuenta> GetDatosCuentaIniciales(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuenta> ret = new ResponseGenerico<DatosCuenta>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/datoscuentainiciales", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                // Blocking call: the method returns only after the transport has produced a
                // SendResponse or thrown.
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuenta>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los datos de la cuenta: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to datoscuentaminimos with the same body, headers and error handling as the other
        /// DatosCuenta methods, and returns the same DatosCuenta shape.
        /// </summary>
        public static ResponseGenerico<DatosCuenta> GetDatosCuentaMinimos(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuenta> ret = new ResponseGenerico<DatosCuenta>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/datoscuentaminimos", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                // As elsewhere, a 200 reply whose body omits fields still produces a DatosCuenta,
                // with those fields left at their defaults and no error reported.
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuenta>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los datos de la cuenta: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to tieneadeudo and yields ResponseGenerico&lt;bool&gt;. On any failure path the
        /// bool is not set by this method, so a caller must check StatusCode before reading the
        /// value as an answer about debt.
        /// </summary>
        public static ResponseGenerico<bool> GetTieneAdeudo(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/tieneadeudo", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                // The message names the debt lookup and carries status 400 for any local
                // exception, including a failed parse of the reply.
                ret.Message = "Ocurrió un error al obtener el adeudo: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// The method name and the endpoint differ: the request goes to obtenerbloqueoaccesomodulo.
        /// The method returns that endpoint's bool without inverting or mapping it, so the value
        /// means exactly what the endpoint reports.
        /// </summary>
        public static ResponseGenerico<bool> GetTieneAcceso(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                // If the endpoint path changes, only this URL has to be updated. The method name
                // stays GetTieneAcceso for its callers.
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/obtenerbloqueoaccesomodulo", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                 }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener el acceso: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Returns an Archivo from avisoprivacidad. Archivo is filled only by Json.NET from the 200
        /// body, and this method neither inspects nor converts its contents.
        /// </summary>
        public static ResponseGenerico<Archivo> GetAvisoDePrivacidad(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/avisoprivacidad", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener el aviso de privacidad: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to habilitaracceso and returns the string the envelope carries. Its catch reports
        /// 500, matching AplicaTofaDec rather than the 400 used by most methods.
        /// </summary>
        public static ResponseGenerico<string> GetHabilitarAcceso(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<string> ret = new ResponseGenerico<string>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/habilitaracceso", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<string>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al habilitar el acceso: " + ex.Message;
                // One of the six methods in this class that use 500 for a local exception. The
                // other five are AplicaTofaDec, GetJSONPersona, GetDatosFiltrosBase,
                // GetGuardaArchivosEnTemp and GetUrlPago.
                ret.StatusCode = 500;
            }
            return ret;
        }

        /// <summary>
        /// Returns ResponseGenerico&lt;string&gt; from obtenjsonpersona. Only the outer envelope is
        /// parsed here. If the string payload itself holds JSON, the caller has to deserialize it
        /// in a separate step.
        /// </summary>
        public static ResponseGenerico<string> GetJSONPersona(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<string> ret = new ResponseGenerico<string>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/obtenjsonpersona", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<string>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener la identidad de la persona: " + ex.Message;
                // A local exception is reported with 500 and a message naming the person lookup.
                ret.StatusCode = 500;
            }
            return ret;
        }

        /// <summary>
        /// Posts to datosfiltrosbase and returns a DatosBaseFiltros envelope. Like the other
        /// methods, it sends the caller's dictionary unchanged and adds no default filter values.
        /// </summary>
        public static ResponseGenerico<DatosBaseFiltros> GetDatosFiltrosBase(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosBaseFiltros> ret = new ResponseGenerico<DatosBaseFiltros>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/datosfiltrosbase", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<DatosBaseFiltros>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los datos para filtrado: " + ex.Message;
                // A local exception is reported with 500.
                ret.StatusCode = 500;
            }
            return ret;
        }

        /// <summary>
        /// Posts to guardapersona and returns the bool envelope from the server. No data is kept
        /// locally, so a retry after a failure sends the same dictionary again and leaves any
        /// duplicate handling to the endpoint.
        /// </summary>
        public static ResponseGenerico<bool> GetGuardaPersona(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/guardapersona", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al guardar el registro: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Returns a list of ArchivoTemp from guardaarchivosentemp. The list comes out exactly as
        /// Json.NET reads it: an empty JSON array gives an empty list and a JSON null gives null,
        /// so callers must handle both.
        /// </summary>
        public static ResponseGenerico<List<ArchivoTemp>> GetGuardaArchivosEnTemp(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<ArchivoTemp>> ret = new ResponseGenerico<List<ArchivoTemp>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/guardaarchivosentemp", token.Payload.urlresources);
                srO.Method = "POST";
                // Any file content the caller wants stored must already sit inside oParams in a
                // JSON-serializable form, because this method sends only the serialized
                // dictionary.
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<ArchivoTemp>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al guardar los archivos. " + ex.Message;
                // The prefix here ends with a period instead of a colon before ex.Message. A local
                // exception is reported with 500.
                ret.StatusCode = 500;
            }
            return ret;
        }
        /// <summary>
        /// Posts to alumnoboleta and returns an Archivo. The request and error handling match the
        /// other Archivo methods: GetAlumnoHorario, GetAlumnoCredencial, GetEstadoCuenta,
        /// GetFichaDeposito, GetComprobantePago and the rest.
        /// </summary>
        public static ResponseGenerico<Archivo> GetAlumnoBoleta(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/alumnoboleta", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener la boleta del alumno: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Same flow as GetAlumnoBoleta, aimed at alumnohorario. The two differ only in URL and
        /// catch text.
        /// </summary>
        public static ResponseGenerico<Archivo> GetAlumnoHorario(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/alumnohorario", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener el horario del alumno: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to alumnocredencial. Its catch text is identical to GetPersonalCredencial's, so
        /// the message does not say which of the two failed.
        /// </summary>
        public static ResponseGenerico<Archivo> GetAlumnoCredencial(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/alumnocredencial", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener la credencial: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Returns an Archivo from estadocuenta. GetEstadoCuentaDetalle shares this catch text but
        /// returns a structured EstadoCuenta instead.
        /// </summary>
        public static ResponseGenerico<Archivo> GetEstadoCuenta(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/estadocuenta", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener estado de cuenta: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to estadocuentamobile, not estadocuenta, and deserializes into EstadoCuenta.
        /// Switching a caller between this method and GetEstadoCuenta changes both the endpoint and
        /// the result type.
        /// </summary>
        public static ResponseGenerico<EstadoCuenta> GetEstadoCuentaDetalle(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<EstadoCuenta> ret = new ResponseGenerico<EstadoCuenta>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/estadocuentamobile", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<EstadoCuenta>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                // Same message as GetEstadoCuenta, so logs showing this text cannot tell the two
                // calls apart without more context.
                ret.Message = "Ocurrió un error al obtener estado de cuenta: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to periodocortes and returns a PeriodoCortes envelope, with the usual 200, non-200
        /// and exception handling.
        /// </summary>
        public static ResponseGenerico<PeriodoCortes> GetPeriodoCortes(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<PeriodoCortes> ret = new ResponseGenerico<PeriodoCortes>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/periodocortes", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<PeriodoCortes>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener las cortes del periodo de pagos: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Returns an Archivo from fichadeposito. A non-200 reply yields an envelope with no
        /// Archivo set by this method, only Message and StatusCode.
        /// </summary>
        public static ResponseGenerico<Archivo> GetFichaDeposito(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/fichadeposito", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener la ficha de deposito: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to comprobantepago and returns an Archivo, following the same three-way result
        /// handling as the other file fetches.
        /// </summary>
        public static ResponseGenerico<Archivo> GetComprobantePago(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/comprobantepago", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener el comprobante de pago: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to datosfinancierosalumno yet returns the same DatosCuenta type as the
        /// GetDatosCuenta family. Only the members this endpoint sends are populated.
        /// </summary>
        public static ResponseGenerico<DatosCuenta> GetDatosFinancierosAlumnos(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuenta> ret = new ResponseGenerico<DatosCuenta>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/datosfinancierosalumno", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuenta>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los datos financieros: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to personalcredencial. It uses the same Archivo type and the same catch text as
        /// GetAlumnoCredencial.
        /// </summary>
        public static ResponseGenerico<Archivo> GetPersonalCredencial(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/personalcredencial", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener la credencial: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Returns an Archivo from profesorhorario. Apart from URL and message, it matches
        /// GetAlumnoHorario.
        /// </summary>
        public static ResponseGenerico<Archivo> GetProfesorHorario(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/profesorhorario", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener el horario del profesor: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to profesorclases and returns a List&lt;Clase&gt;. An empty JSON array yields an
        /// empty list and a JSON null yields null.
        /// </summary>
        public static ResponseGenerico<List<Clase>> GetProfesorClases(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<List<Clase>> ret = new ResponseGenerico<List<Clase>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/profesorclases", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<Clase>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener las clases del profesor: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to evaluaciones and returns a List&lt;GrupoEvaluacion&gt;. The list is passed to
        /// the caller in the order the server sent it, since nothing here sorts or filters it.
        /// </summary>
        public static ResponseGenerico<List<GrupoEvaluacion>> GetEvaluaciones(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<List<GrupoEvaluacion>> ret = new ResponseGenerico<List<GrupoEvaluacion>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/evaluaciones", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<GrupoEvaluacion>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener las evaluaciones disponibles: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to capturarcalificaciones and returns a CapCalifDatosClase.
        /// GetGuardaCalificaciones below posts to a different endpoint, guardacalificaciones, and
        /// returns only a bool.
        /// </summary>
        public static ResponseGenerico<CapCalifDatosClase> GetCapturaCalificaciones(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<CapCalifDatosClase> ret = new ResponseGenerico<CapCalifDatosClase>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/capturarcalificaciones", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<CapCalifDatosClase>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los datos de captura: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to guardacalificaciones and returns a bool envelope. Whatever structure the grades
        /// need must already be built into oParams by the caller.
        /// </summary>
        public static ResponseGenerico<bool> GetGuardaCalificaciones(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/guardacalificaciones", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al guardar las calificaciones: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to conversacionestipo and returns a List&lt;Mobil_Conversacion&gt;. It is the list
        /// counterpart of GetConversacion, which returns a single Mobil_Conversacion.
        /// </summary>
        public static ResponseGenerico<List<Mobil_Conversacion>> GetConversacionesTipo(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<Mobil_Conversacion>> ret = new ResponseGenerico<List<Mobil_Conversacion>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/conversacionestipo", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<Mobil_Conversacion>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener las conversaciones disponibles: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to mensajesconversacion and returns a List&lt;Mobil_Mensaje&gt;.
        /// GetMensajesConversacionAnt uses the same type and catch text but a different endpoint.
        /// </summary>
        public static ResponseGenerico<List<Mobil_Mensaje>> GetMensajesConversacion(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<Mobil_Mensaje>> ret = new ResponseGenerico<List<Mobil_Mensaje>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/mensajesconversacion", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<Mobil_Mensaje>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los mensajes de la conversación: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to mensajesconversacionant. It differs from GetMensajesConversacion only in this
        /// path segment, so any paging or cursor values must arrive through oParams.
        /// </summary>
        public static ResponseGenerico<List<Mobil_Mensaje>> GetMensajesConversacionAnt(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<Mobil_Mensaje>> ret = new ResponseGenerico<List<Mobil_Mensaje>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/mensajesconversacionant", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<Mobil_Mensaje>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los mensajes de la conversación: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to miembrosconversacion and returns a List&lt;Mobil_Miembro&gt;, with the usual
        /// 400 on a local exception.
        /// </summary>
        public static ResponseGenerico<List<Mobil_Miembro>> GetMiembrosConversacion(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<Mobil_Miembro>> ret = new ResponseGenerico<List<Mobil_Miembro>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/miembrosconversacion", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<Mobil_Miembro>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los miembros de la conversación: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to conversacion and returns a single Mobil_Conversacion. The same type is returned
        /// by GetCrearConversacion and GetEditarConversacion.
        /// </summary>
        public static ResponseGenerico<Mobil_Conversacion> GetConversacion(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Mobil_Conversacion> ret = new ResponseGenerico<Mobil_Conversacion>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/conversacion", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Mobil_Conversacion>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener lo datos de la conversación: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to adjuntoconversacion and returns an Archivo, using the same envelope handling as
        /// the other file methods.
        /// </summary>
        public static ResponseGenerico<Archivo> GetAdjuntoConversacion(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Archivo> ret = new ResponseGenerico<Archivo>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/adjuntoconversacion", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener el archivo adjunto: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to crearconversacion and returns the Mobil_Conversacion from the reply body. Any
        /// identifier the caller needs afterwards has to be read from this returned object.
        /// </summary>
        public static ResponseGenerico<Mobil_Conversacion> GetCrearConversacion(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Mobil_Conversacion> ret = new ResponseGenerico<Mobil_Conversacion>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/crearconversacion", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Mobil_Conversacion>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al crear una nueva conversación: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to editarconversacion and returns the Mobil_Conversacion from the reply. This
        /// method does not merge the edits into any object the caller already holds.
        /// </summary>
        public static ResponseGenerico<Mobil_Conversacion> GetEditarConversacion(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<Mobil_Conversacion> ret = new ResponseGenerico<Mobil_Conversacion>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/editarconversacion", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<Mobil_Conversacion>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al editar la conversación: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to eliminarconversacion and returns a bool envelope. A failure path leaves the
        /// bool unset by this method, so StatusCode decides the outcome.
        /// </summary>
        public static ResponseGenerico<bool> GetEliminarConversacion(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/eliminarconversacion", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al eliminar la conversación: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to abandonarconversacion and returns a bool envelope, handled the same way as
        /// GetEliminarConversacion.
        /// </summary>
        public static ResponseGenerico<bool> GetAbandonarConversacion(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/abandonarconversacion", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al abandonar la conversación: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// List&lt;Persona&gt; from busquedapersonas. The bratalio search methods use the same
        /// catch message but return PersonaVPT items.
        /// </summary>
        public static ResponseGenerico<List<Persona>> GetBusquedaPersonas(Token token, Dictionary<string, object> oParams)
        {
            // Same envelope flow as the other methods, deserializing into List<Persona> from the
            // non-bratalio busquedapersonas path.
            ResponseGenerico<List<Persona>> ret = new ResponseGenerico<List<Persona>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/busquedapersonas", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<Persona>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                // This catch text is shared with both VPT search methods below.
                ret.Message = "Ocurrió un error al buscar personas: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to marcarmensajesleidos and returns a bool envelope. Which messages are affected
        /// depends only on what the caller puts in oParams.
        /// </summary>
        public static ResponseGenerico<bool> GetMarcarMensajesLeidos(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/marcarmensajesleidos", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al marcar los mensajes como leidos: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to obtenurldechat and returns the URL as a string payload. This method does not
        /// validate or alter the string.
        /// </summary>
        public static ResponseGenerico<string> GetUrlChat(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<string> ret = new ResponseGenerico<string>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/obtenurldechat", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<string>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener la url: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// The path has an extra segment, notificaciones/eventos, under api/resources. The reply is
        /// read as a List&lt;Evento&gt;.
        /// </summary>
        public static ResponseGenerico<List<Evento>> GetNotificacionesEventos(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<Evento>> ret = new ResponseGenerico<List<Evento>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/notificaciones/eventos", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<Evento>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los eventos de notificaciones: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to notificaciones/categorias and returns a List&lt;Categoria&gt;, using the same
        /// nested path pattern as GetNotificacionesEventos.
        /// </summary>
        public static ResponseGenerico<List<Categoria>> GetNotificacionesCategorias(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<Categoria>> ret = new ResponseGenerico<List<Categoria>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/notificaciones/categorias", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<Categoria>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener las categorias de las notificaciones: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to obtenurlpago and returns a ServiceURLPagoEnLinea. Its catch reports 500, one of
        /// the six methods that do so.
        /// </summary>
        public static ResponseGenerico<ServiceURLPagoEnLinea> GetUrlPago(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<ServiceURLPagoEnLinea> ret = new ResponseGenerico<ServiceURLPagoEnLinea>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/obtenurlpago", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<ServiceURLPagoEnLinea>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al generar la liga de pago: " + ex.Message;
                // A local exception is reported with 500 and a message about generating the
                // payment link.
                ret.StatusCode = 500;
            }
            return ret;
        }

        /// <summary>
        /// Synchronous twin of GetDatosCuentaVPTAsync, posting to bratalio/datoscuenta.
        /// </summary>
        public static ResponseGenerico<DatosCuentaVPT> GetDatosCuentaVPT(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuentaVPT> ret = new ResponseGenerico<DatosCuentaVPT>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                // The bratalio segment sits between resources and datoscuenta, so this path
                // differs from GetDatosCuenta's even though the last segment matches.
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/bratalio/datoscuenta", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                // This is the blocking transport call. Its async twin below awaits SendAsync at
                // the same point and changes nothing else.
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuentaVPT>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los datos de la cuenta: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Async twin of GetDatosCuentaVPT. It posts to the same bratalio/datoscuenta endpoint with
        /// the same body and catch message. Only the transport call differs, so a change to the
        /// URL, parameters or error handling must be made in both.
        /// </summary>
        public async static Task<ResponseGenerico<DatosCuentaVPT>> GetDatosCuentaVPTAsync(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuentaVPT> ret = new ResponseGenerico<DatosCuentaVPT>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/bratalio/datoscuenta", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                // Awaiting here frees the calling thread while the request is in flight. An
                // exception from the awaited task is rethrown at this await and caught by the
                // catch below, so the returned Task completes with a result instead of faulting
                // for anything that catch handles.
                sendResponse = await HttpComunication.SendAsync(srO);
                if (sendResponse.StatusCode == 200) {
                    // Without ConfigureAwait, this line and the rest run on the captured
                    // synchronization context when one exists.
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuentaVPT>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los datos de la cuenta: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Synchronous twin of GetBusquedaPersonasVPTAsync, posting to bratalio/busquedapersonas.
        /// </summary>
        public static ResponseGenerico<List<PersonaVPT>> GetBusquedaPersonasVPT(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<PersonaVPT>> ret = new ResponseGenerico<List<PersonaVPT>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                // The bratalio path here returns PersonaVPT items, while GetBusquedaPersonas above
                // posts to the plain busquedapersonas path for Persona items.
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/bratalio/busquedapersonas", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                // This is the blocking call. GetBusquedaPersonasVPTAsync swaps in an awaited
                // SendAsync here and is otherwise identical.
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<PersonaVPT>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al buscar personas: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Async twin of GetBusquedaPersonasVPT, sharing its bratalio/busquedapersonas endpoint,
        /// result type and catch message. Keep the two in step.
        /// </summary>
        public async static Task<ResponseGenerico<List<PersonaVPT>>> GetBusquedaPersonasVPTAsync(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<PersonaVPT>> ret = new ResponseGenerico<List<PersonaVPT>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/bratalio/busquedapersonas", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                // Faults from SendAsync surface at this await and fall into the same catch,
                // producing a 400 result rather than a faulted Task.
                sendResponse = await HttpComunication.SendAsync(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<PersonaVPT>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al buscar personas: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts under api/biosafe instead of api/resources, a path shared by
        /// GetGuardaCuestionario, GetGuardaPersonaIngreso and GetGuardaPersonaIngresoSimple. The
        /// result is read as a FlujoBSE.
        /// </summary>
        public static ResponseGenerico<FlujoBSE> GetFlujoBSE(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<FlujoBSE> ret = new ResponseGenerico<FlujoBSE>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/obtenflujo", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<FlujoBSE>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener el flujo: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to biosafe/guardacuestionario and returns a bool envelope. Answers must be carried
        /// entirely in oParams.
        /// </summary>
        public static ResponseGenerico<bool> GetGuardaCuestionario(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/guardacuestionario", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al guardar el cuestionario: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to biosafe/guardapersonaingreso and returns a bool envelope. Its catch text
        /// matches GetGuardaPersonaIngresoSimple's.
        /// </summary>
        public static ResponseGenerico<bool> GetGuardaPersonaIngreso(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/guardapersonaingreso", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al guardar el registro de ingreso: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to biosafe/guardapersonaingresosimple and, unlike GetGuardaPersonaIngreso, reads
        /// the reply as a FlujoBSE rather than a bool.
        /// </summary>
        public static ResponseGenerico<FlujoBSE> GetGuardaPersonaIngresoSimple(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<FlujoBSE> ret = new ResponseGenerico<FlujoBSE>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/guardapersonaingresosimple", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<FlujoBSE>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al guardar el registro de ingreso: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to gruposdeasistencia under api/resources and returns a
        /// List&lt;GrupoDeAsistencia&gt;. An empty JSON array gives an empty list.
        /// </summary>
        public static ResponseGenerico<List<GrupoDeAsistencia>> GetGruposDeAsistencia(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<List<GrupoDeAsistencia>> ret = new ResponseGenerico<List<GrupoDeAsistencia>>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/gruposdeasistencia", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<List<GrupoDeAsistencia>>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener los grupos: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to registrodeasistencia and returns one RegistroDeAsistencia. Its counterpart
        /// GetGuardaRegistroDeAsistencia sends data to a different endpoint and gets back only a
        /// bool.
        /// </summary>
        public static ResponseGenerico<RegistroDeAsistencia> GetRegistroDeAsistencia(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<RegistroDeAsistencia> ret = new ResponseGenerico<RegistroDeAsistencia>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/registrodeasistencia", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams); //Parametros de consulta
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<RegistroDeAsistencia>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                ret.Message = "Ocurrió un error al obtener el registro: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }

        /// <summary>
        /// Posts to guardaregistrodeasistencia and returns a bool envelope. A non-200 reply or a
        /// local exception leaves the bool unset by this method, so StatusCode tells the caller
        /// whether the call succeeded.
        /// </summary>
        public static ResponseGenerico<bool> GetGuardaRegistroDeAsistencia(Token token, Dictionary<string, object> oParams) {
            ResponseGenerico<bool> ret = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try {
                SendRequest srO = new SendRequest();
                srO.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/resources/guardaregistrodeasistencia", token.Payload.urlresources);
                srO.Method = "POST";
                srO.Data = JsonConvert.SerializeObject(oParams);
                srO.ContentType = "application/json";
                srO.Accept = "application/json";
                srO.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(srO);
                if (sendResponse.StatusCode == 200) {
                    ret = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                } else {
                    ret.Message = sendResponse.Message;
                    ret.StatusCode = sendResponse.StatusCode;
                }
            } catch (Exception ex) {
                // This catch text matches GetGuardaPersona's exactly, so the message alone does
                // not show which of the two calls failed.
                ret.Message = "Ocurrió un error al guardar el registro: " + ex.Message;
                ret.StatusCode = 400;
            }
            return ret;
        }
    }
}
