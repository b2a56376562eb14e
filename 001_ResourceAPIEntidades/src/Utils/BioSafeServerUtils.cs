/*
 * Wraps a set of POST calls to the biosafe routes of a resources web API and turns each reply into
 * a ResponseGenerico the caller can inspect without catching exceptions. Every method builds a
 * SendRequest from the Token (base URL from Payload.urlresources, bearer value from access_token),
 * serializes its input to JSON, hands it to HttpComunication.Send or SendAsync, and reads the
 * SendResponse back. The methods share no state and need no call order; they use three reply
 * shapes. Some routes return a full envelope that replaces the local response, some return a bare
 * list or value that is wrapped locally with 200, and one returns an envelope whose status and
 * message are overwritten. Non-200 replies copy the transport status and message, and any
 * exception becomes a 400 with a Spanish message prefix.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System;
namespace ResourceAPI.Entidades.Utils
{
    /// <summary>
    /// Stateless static helper; each public method is self-contained, so two calls can run at once
    /// without sharing anything but the Token they are given.
    /// </summary>
    public class BioSafeServerUtils
    {
        /// <summary>
        /// Posts the parameter dictionary to biosafe/datoscuenta and returns the server's own
        /// envelope on 200, so StatusCode, Message and Data all come from the reply body rather
        /// than being set here.
        /// </summary>
        public static ResponseGenerico<DatosCuentaVPT> GetDatosCuentaBSE(Token token, Dictionary<string, object> oParams)
        {
            // Pre-built response used only by the non-200 and exception paths; on success it is
            // discarded and replaced by the deserialized envelope.
            ResponseGenerico<DatosCuentaVPT> response = new ResponseGenerico<DatosCuentaVPT>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                // The route is appended to urlresources with a literal slash, so a base value B
                // gives B/Mobil/SEWResourcesApi/api/biosafe/datoscuenta; a base that already ends
                // in a slash yields a double slash. A null token or Payload throws here and lands
                // in the catch as a 400.
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/datoscuenta", token.Payload.urlresources);
                sendRequest.Method = "POST";
                // Dictionary keys become JSON property names, e.g. a dictionary with key idCuenta
                // and value 5 is sent as the object {"idCuenta":5}; an empty dictionary sends {}.
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                // The access token is handed to HttpComunication, which is responsible for placing
                // it on the request.
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                // Only an exact 200 counts as success; any other code, including 201 or 204, takes
                // the else branch and keeps Data at its default.
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    // The body must be a full ResponseGenerico envelope; if it is not valid JSON
                    // for that type the exception is caught below and the caller gets 400 with the
                    // parse error text.
                    response = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuentaVPT>>(sendResponse.Data);
                }
                else
                {
                    // Status and message come straight from HttpComunication, so the caller sees
                    // the transport's status code, not a value chosen here.
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // Catches every exception from building, sending or parsing; the original
                // exception text is appended to a fixed Spanish prefix and the status is forced to
                // 400 even when the real cause was a network or server failure.
                response.Message = "Ocurrió un error al obtener los datos de la cuenta: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            // Always returns a response object on the failure paths; callers check StatusCode
            // rather than wrapping the call in try/catch.
            return response;
        }

        /// <summary>
        /// Async counterpart of GetDatosCuentaBSE: the same biosafe/datoscuenta route, reply and
        /// error text.
        /// </summary>
        public static async Task<ResponseGenerico<DatosCuentaVPT>> GetDatosCuentaBSEAsync(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuentaVPT> response = new ResponseGenerico<DatosCuentaVPT>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/datoscuenta", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                // Awaiting inside the try means a faulted send task is caught by the same handler
                // as a synchronous failure, giving the same 400 result.
                sendResponse = await HttpComunication.SendAsync(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    response = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuentaVPT>>(sendResponse.Data);
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error al obtener los datos de la cuenta: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Same request and envelope handling as GetDatosCuentaBSE but posted to
        /// biosafe/datosrecogerconqr; the reply is read into the same DatosCuentaVPT envelope type.
        /// </summary>
        public static ResponseGenerico<DatosCuentaVPT> GetDatosRecogerConQR(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuentaVPT> response = new ResponseGenerico<DatosCuentaVPT>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                // Only the route segment differs from the account-data call; the base URL, headers
                // and token handling are identical.
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/datosrecogerconqr", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    response = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuentaVPT>>(sendResponse.Data);
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // The prefix here is the shorter generic "obtener los datos" text, which is how
                // callers can tell this failure apart from an account-data failure.
                response.Message = "Ocurrió un error al obtener los datos: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Async form of GetDatosRecogerConQR; same route, envelope shape and error prefix, with
        /// the send awaited.
        /// </summary>
        public static async Task<ResponseGenerico<DatosCuentaVPT>> GetDatosRecogerConQRAsync(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuentaVPT> response = new ResponseGenerico<DatosCuentaVPT>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/datosrecogerconqr", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                // The awaited send sits inside the try, so network faults from the task are
                // converted into the 400 response below.
                sendResponse = await HttpComunication.SendAsync(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    response = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuentaVPT>>(sendResponse.Data);
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error al obtener los datos: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Posts to biosafe/obtenconfiguracionbse and returns the server's ConfiguracionBSE
        /// envelope unchanged on 200.
        /// </summary>
        public static ResponseGenerico<ConfiguracionBSE> GetConfiguracionBSE(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<ConfiguracionBSE> response = new ResponseGenerico<ConfiguracionBSE>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/obtenconfiguracionbse", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    // As with the account-data calls, the envelope's own StatusCode and Message
                    // are trusted on success and nothing is overwritten.
                    response = JsonConvert.DeserializeObject<ResponseGenerico<ConfiguracionBSE>>(sendResponse.Data);
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error al obtener la configuración: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Unlike the envelope routes, procesoentrega/get returns a bare JSON array, so the method
        /// builds the envelope itself and marks it 200 with an empty message.
        /// </summary>
        public static ResponseGenerico<List<ProcesoEntrega>> GetProcesoEntrega(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<ProcesoEntrega>> response = new ResponseGenerico<List<ProcesoEntrega>>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/procesoentrega/get", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    // Deserialization runs before any field of response is touched, so a parse
                    // failure leaves response untouched until the catch sets 400.
                    List<ProcesoEntrega> data = JsonConvert.DeserializeObject<List<ProcesoEntrega>>(sendResponse.Data);
                    // Status and message are set explicitly because the bare array carries
                    // neither; the result mirrors a successful envelope route.
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.Message = "";
                    response.Data = data;
                }
                else
                {
                    // On a non-200 reply Data stays at its default, so callers must check
                    // StatusCode before reading the list.
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // Shared generic prefix used by the list-returning reads.
                response.Message = "Ocurrió un error al obtener la información: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Async form of GetProcesoEntrega with the same bare-array handling and the same locally
        /// built 200 envelope.
        /// </summary>
        public static async Task<ResponseGenerico<List<ProcesoEntrega>>> GetProcesoEntregaAsync(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<ProcesoEntrega>> response = new ResponseGenerico<List<ProcesoEntrega>>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/procesoentrega/get", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                // Awaited inside the try so a failed task becomes the 400 response rather than
                // propagating to the caller.
                sendResponse = await HttpComunication.SendAsync(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    List<ProcesoEntrega> data = JsonConvert.DeserializeObject<List<ProcesoEntrega>>(sendResponse.Data);
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.Message = "";
                    response.Data = data;
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error al obtener la información: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Posts to biosafe/datosalumnosarecoger and, like the account-data routes, expects a full
        /// DatosCuentaVPT envelope back.
        /// </summary>
        public static ResponseGenerico<DatosCuentaVPT> GetDatosAlumnosARecoger(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<DatosCuentaVPT> response = new ResponseGenerico<DatosCuentaVPT>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/datosalumnosarecoger", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    // The returned envelope replaces the local one, so its status and message
                    // decide what the caller sees even on an HTTP 200.
                    response = JsonConvert.DeserializeObject<ResponseGenerico<DatosCuentaVPT>>(sendResponse.Data);
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // Prefix names the students lookup so this failure can be told apart from the
                // other DatosCuentaVPT reads.
                response.Message = "Ocurrió un error al obtener los alumnos: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Reads procesoentrega/getalumnosentregados, whose body is a bare JSON array of numbers
        /// wrapped here into a 200 envelope.
        /// </summary>
        public static ResponseGenerico<List<long>> GetAlumnosEntregados(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<long>> response = new ResponseGenerico<List<long>>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/procesoentrega/getalumnosentregados", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    // The body must be an array of integers that fit in long, e.g. [12,15]; a
                    // non-numeric element or an object body throws and becomes the 400 response.
                    List<long> data = JsonConvert.DeserializeObject<List<long>>(sendResponse.Data);
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.Message = "";
                    response.Data = data;
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error al obtener la información: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Same shape as GetAlumnosEntregados but posted to procesoentrega/getalumnosencolegio; the
        /// returned longs are wrapped locally the same way.
        /// </summary>
        public static ResponseGenerico<List<long>> GetAlumnosEnColegio(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<long>> response = new ResponseGenerico<List<long>>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                // Only this route segment distinguishes the two id-list reads; everything else in
                // the request is identical.
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/procesoentrega/getalumnosencolegio", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    List<long> data = JsonConvert.DeserializeObject<List<long>>(sendResponse.Data);
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.Message = "";
                    response.Data = data;
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error al obtener la información: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Async form of GetAlumnosEntregados; same route, bare long array and locally set 200
        /// status and empty message.
        /// </summary>
        public static async Task<ResponseGenerico<List<long>>> GetAlumnosEntregadosAsync(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<long>> response = new ResponseGenerico<List<long>>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/procesoentrega/getalumnosentregados", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = await HttpComunication.SendAsync(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    List<long> data = JsonConvert.DeserializeObject<List<long>>(sendResponse.Data);
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.Message = "";
                    response.Data = data;
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error al obtener la información: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Sends a list of ProcesoEntrega records to procesoentrega/addupdate and expects the
        /// stored records back as a bare JSON array.
        /// </summary>
        public static ResponseGenerico<List<ProcesoEntrega>> AddUpdateProcesoEntrega(Token token, List<ProcesoEntrega> procesosEntrega)
        {
            ResponseGenerico<List<ProcesoEntrega>> response = new ResponseGenerico<List<ProcesoEntrega>>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/procesoentrega/addupdate", token.Payload.urlresources);
                sendRequest.Method = "POST";
                // The body is the list itself serialized as a JSON array, not a parameter object;
                // an empty list is sent as [].
                sendRequest.Data = JsonConvert.SerializeObject(procesosEntrega);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    // The reply list is what the server returns after the add-or-update, so
                    // callers should use it rather than the list they passed in.
                    List<ProcesoEntrega> data = JsonConvert.DeserializeObject<List<ProcesoEntrega>>(sendResponse.Data);
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.Message = "";
                    response.Data = data;
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a serialization failure of the input list, is reported
                // with this add-or-update prefix and status 400.
                response.Message = "Ocurrió un error agregar o actualizar la información: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Async form of AddUpdateProcesoEntrega; same array body, route and wrapping of the
        /// returned list.
        /// </summary>
        public static async Task<ResponseGenerico<List<ProcesoEntrega>>> AddUpdateProcesoEntregaAsync(Token token, List<ProcesoEntrega> procesosEntrega)
        {
            ResponseGenerico<List<ProcesoEntrega>> response = new ResponseGenerico<List<ProcesoEntrega>>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/procesoentrega/addupdate", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(procesosEntrega);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                // Awaited inside the try, so a faulted send produces the same 400 response as the
                // synchronous version.
                sendResponse = await HttpComunication.SendAsync(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    List<ProcesoEntrega> data = JsonConvert.DeserializeObject<List<ProcesoEntrega>>(sendResponse.Data);
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.Message = "";
                    response.Data = data;
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error agregar o actualizar la información: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Posts to biosafe/historialingreso and reads a full envelope, but unlike the other
        /// envelope routes it overwrites the envelope's status and message after parsing.
        /// </summary>
        public static ResponseGenerico<List<PersonaIngreso>> GetHistorialIngreso(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<List<PersonaIngreso>> response = new ResponseGenerico<List<PersonaIngreso>>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/historialingreso", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    // The envelope is parsed into a separate variable so its Data can be kept
                    // while the status fields are reset below.
                    ResponseGenerico<List<PersonaIngreso>> parsed = JsonConvert.DeserializeObject<ResponseGenerico<List<PersonaIngreso>>>(sendResponse.Data);
                    // Forcing 200 and an empty message means a body reporting its own error status
                    // is still returned to the caller as success, with whatever Data it carried.
                    parsed.StatusCode = (int)HttpStatusCode.OK;
                    parsed.Message = "";
                    response = parsed;
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = "Ocurrió un error al obtener la información: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }

        /// <summary>
        /// Posts to biosafe/enviarqr and returns the server's envelope whose Data is a bool, taken
        /// as is on 200.
        /// </summary>
        public static ResponseGenerico<bool> GetEnviarQR(Token token, Dictionary<string, object> oParams)
        {
            ResponseGenerico<bool> response = new ResponseGenerico<bool>();
            SendResponse sendResponse = new SendResponse();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/biosafe/enviarqr", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    // The boolean result and the status both come from the server body; on a
                    // non-200 reply Data stays false, the default for bool.
                    response = JsonConvert.DeserializeObject<ResponseGenerico<bool>>(sendResponse.Data);
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // This prefix refers to sending mail, which is the only hint callers get that the
                // failure happened in the QR-sending step.
                response.Message = "Ocurrió un error al enviar el correo: " + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }

            return response;
        }
    }
}
