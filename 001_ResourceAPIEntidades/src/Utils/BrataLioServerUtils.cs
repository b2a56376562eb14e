/*
 * Wraps three procesoentrega endpoints (get, getalumnosentregados and addupdate), each with a
 * synchronous and an asynchronous method. Every method serializes its input to JSON and posts it
 * with the caller's access token to a path under one shared base address. It then folds the
 * outcome into a ResponseGenerico. Success gives the data plus 200. Any other status gives the
 * transport's message and code. If anything throws, the result is 400 with the exception text. The
 * base address is the only shared state, so the methods can be called in any order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ResourceAPI.Entidades.Utils
{
    public class BrataLioServerUtils
    {
        /// <summary>
        /// Resolved once, during type initialization, and shared by all six methods. Every request
        /// URL is this value plus an api path, so changing it redirects every call.
        /// </summary>
        static readonly string UrlBrataLioServer = DireccionServidor.Resolver("https://pickup-server.example/bratalioserver");

        /// <summary>
        /// Posts the parameter dictionary as a JSON object to procesoentrega/get and returns the
        /// ProcesoEntrega list the server replies with. Dictionary keys become JSON property names,
        /// so they must match what the endpoint reads; a null dictionary is sent as JSON null. This
        /// method does not throw: a null token or a failing call ends in the catch below.
        /// </summary>
        public static ResponseGenerico<List<ProcesoEntrega>> GetProcesoEntrega(Token token, Dictionary<string, object> oParams)
        {
            var ret = new ResponseGenerico<List<ProcesoEntrega>>();
            var result = new SendResponse();

            try
            {
                result = HttpComunication.Send(new SendRequest()
                {
                    Url = string.Format("{0}/api/procesoentrega/get", UrlBrataLioServer),
                    Method = "POST",
                    Data = JsonConvert.SerializeObject(oParams),
                    ContentType = "application/json",
                    Accept = "application/json",
                    AccessToken = token.access_token
                });

                // Only exactly 200 counts as success. Any other code, 201 or 204 included, is
                // passed through as a failure and Data is left unset.
                if (result.StatusCode == 200)
                {
                    // If the body is not a JSON array of ProcesoEntrega, this throws before
                    // StatusCode is set, so the caller sees 400 rather than 200. A literal null
                    // body yields Data null with status 200.
                    var data = JsonConvert.DeserializeObject<List<ProcesoEntrega>>(result.Data);
                    ret.StatusCode = 200;
                    ret.Message = "";
                    ret.Data = data;
                }
                else
                {
                    // Passes the transport's outcome through unchanged. For example, a 401 reply
                    // comes back as StatusCode 401 with its message.
                    ret.Message = result.Message;
                    ret.StatusCode = result.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null token dereference or a JSON error, is reported
                // as 400 with the exception text appended and is not rethrown.
                ret.Message = string.Format("Ocurrió un error al obtener la información: {0}", ex.Message);
                ret.StatusCode = 400;
            }

            return ret;
        }

        /// <summary>
        /// Async twin of GetProcesoEntrega, using the same endpoint, body and result rules.
        /// Exceptions raised by the awaited send land in the same catch.
        /// </summary>
        public async static Task<ResponseGenerico<List<ProcesoEntrega>>> GetProcesoEntregaAsync(Token token, Dictionary<string, object> oParams)
        {
            var ret = new ResponseGenerico<List<ProcesoEntrega>>();
            var result = new SendResponse();

            try
            {
                result = await HttpComunication.SendAsync(new SendRequest()
                {
                    Url = string.Format("{0}/api/procesoentrega/get", UrlBrataLioServer),
                    Method = "POST",
                    Data = JsonConvert.SerializeObject(oParams),
                    ContentType = "application/json",
                    Accept = "application/json",
                    AccessToken = token.access_token
                });

                // Same success test as the synchronous version: only 200 fills Data.
                if (result.StatusCode == 200)
                {
                    var data = JsonConvert.DeserializeObject<List<ProcesoEntrega>>(result.Data);
                    ret.StatusCode = 200;
                    ret.Message = "";
                    ret.Data = data;
                }
                else
                {
                    ret.Message = result.Message;
                    ret.StatusCode = result.StatusCode;
                }
            }
            catch (Exception ex)
            {
                ret.Message = string.Format("Ocurrió un error al obtener la información: {0}", ex.Message);
                ret.StatusCode = 400;
            }

            return ret;
        }

        /// <summary>
        /// Posts the parameter dictionary to procesoentrega/getalumnosentregados and expects a JSON
        /// array of whole numbers, returned as a List&lt;long&gt;.
        /// </summary>
        public static ResponseGenerico<List<long>> GetAlumnosEntregados(Token token, Dictionary<string, object> oParams)
        {
            var ret = new ResponseGenerico<List<long>>();
            var result = new SendResponse();

            try
            {
                result = HttpComunication.Send(new SendRequest()
                {
                    Url = string.Format("{0}/api/procesoentrega/getalumnosentregados", UrlBrataLioServer),
                    Method = "POST",
                    Data = JsonConvert.SerializeObject(oParams),
                    ContentType = "application/json",
                    Accept = "application/json",
                    AccessToken = token.access_token
                });

                if (result.StatusCode == 200)
                {
                    // A deserialization error here skips setting StatusCode 200, so the catch
                    // reports 400 instead.
                    var data = JsonConvert.DeserializeObject<List<long>>(result.Data);
                    ret.StatusCode = 200;
                    ret.Message = "";
                    ret.Data = data;
                }
                else
                {
                    ret.Message = result.Message;
                    ret.StatusCode = result.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // Shares the wording of the other get methods; only the appended exception text
                // tells failures apart.
                ret.Message = string.Format("Ocurrió un error al obtener la información: {0}", ex.Message);
                ret.StatusCode = 400;
            }

            return ret;
        }

        /// <summary>
        /// Async twin of GetAlumnosEntregados, with the same endpoint, body and status mapping.
        /// </summary>
        public async static Task<ResponseGenerico<List<long>>> GetAlumnosEntregadosAsync(Token token, Dictionary<string, object> oParams)
        {
            var ret = new ResponseGenerico<List<long>>();
            var result = new SendResponse();

            try
            {
                result = await HttpComunication.SendAsync(new SendRequest()
                {
                    Url = string.Format("{0}/api/procesoentrega/getalumnosentregados", UrlBrataLioServer),
                    Method = "POST",
                    Data = JsonConvert.SerializeObject(oParams),
                    ContentType = "application/json",
                    Accept = "application/json",
                    AccessToken = token.access_token
                });

                if (result.StatusCode == 200)
                {
                    var data = JsonConvert.DeserializeObject<List<long>>(result.Data);
                    ret.StatusCode = 200;
                    ret.Message = "";
                    ret.Data = data;
                }
                else
                {
                    ret.Message = result.Message;
                    ret.StatusCode = result.StatusCode;
                }
            }
            catch (Exception ex)
            {
                ret.Message = string.Format("Ocurrió un error al obtener la información: {0}", ex.Message);
                ret.StatusCode = 400;
            }

            return ret;
        }

        /// <summary>
        /// Sends the list itself as a JSON array to procesoentrega/addupdate, where the get methods
        /// send a dictionary. It returns the ProcesoEntrega list in the server's reply. An empty
        /// list is still posted, as [].
        /// </summary>
        public static ResponseGenerico<List<ProcesoEntrega>> AddUpdateProcesoEntrega(Token token, List<ProcesoEntrega> procesosEntrega)
        {
            var ret = new ResponseGenerico<List<ProcesoEntrega>>();
            var result = new SendResponse();

            try
            {
                result = HttpComunication.Send(new SendRequest()
                {
                    Url = string.Format("{0}/api/procesoentrega/addupdate", UrlBrataLioServer),
                    Method = "POST",
                    Data = JsonConvert.SerializeObject(procesosEntrega),
                    ContentType = "application/json",
                    Accept = "application/json",
                    AccessToken = token.access_token
                });

                if (result.StatusCode == 200)
                {
                    // The reply is read as the same type that was sent. Data therefore holds the
                    // server's version, a new list rather than the caller's input.
                    var data = JsonConvert.DeserializeObject<List<ProcesoEntrega>>(result.Data);
                    ret.StatusCode = 200;
                    ret.Message = "";
                    ret.Data = data;
                }
                else
                {
                    ret.Message = result.Message;
                    ret.StatusCode = result.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // The failure text speaks of adding or updating instead of reading, which is its
                // only difference from the get methods.
                ret.Message = string.Format("Ocurrió un error agregar o actualizar la información: {0}", ex.Message);
                ret.StatusCode = 400;
            }

            return ret;
        }

        /// <summary>
        /// Async twin of AddUpdateProcesoEntrega, with identical body, endpoint and mapping.
        /// </summary>
        public async static Task<ResponseGenerico<List<ProcesoEntrega>>> AddUpdateProcesoEntregaAsync(Token token, List<ProcesoEntrega> procesosEntrega)
        {
            var ret = new ResponseGenerico<List<ProcesoEntrega>>();
            var result = new SendResponse();

            try
            {
                result = await HttpComunication.SendAsync(new SendRequest()
                {
                    Url = string.Format("{0}/api/procesoentrega/addupdate", UrlBrataLioServer),
                    Method = "POST",
                    Data = JsonConvert.SerializeObject(procesosEntrega),
                    ContentType = "application/json",
                    Accept = "application/json",
                    AccessToken = token.access_token
                });

                if (result.StatusCode == 200)
                {
                    var data = JsonConvert.DeserializeObject<List<ProcesoEntrega>>(result.Data);
                    ret.StatusCode = 200;
                    ret.Message = "";
                    ret.Data = data;
                }
                else
                {
                    ret.Message = result.Message;
                    ret.StatusCode = result.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // As in the synchronous version, any thrown error ends as 400 and does not
                // propagate to the awaiting caller.
                ret.Message = string.Format("Ocurrió un error agregar o actualizar la información: {0}", ex.Message);
                ret.StatusCode = 400;
            }

            return ret;
        }
    }
}
