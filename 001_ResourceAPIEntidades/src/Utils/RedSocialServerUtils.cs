/*
 * Client-side wrappers for the social-network endpoints of a resources API: every method
 * serializes its parameter dictionary to JSON and POSTs it to a fixed path under the base address
 * in the token's payload, attaching the token's access_token. Each method returns a
 * ResponseGenerico of the matching type. A 200 reply is deserialized whole into the return value,
 * and any other status copies the transport's message and code into a fresh wrapper. Exceptions
 * raised while building, sending or decoding the request become status 400 with a Spanish message
 * plus the exception text. The class keeps no state, so the only prerequisite is a token whose
 * payload and access token are set. Only GetRedSocialUsuarioInfo is asynchronous, and only
 * GetComponentesGrupoRS and GetMiembrosGrupoRS decode through CustomContractResolver.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ResourceAPI.Entidades.RedSocial;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

namespace ResourceAPI.Entidades.Utils
{
    public class RedSocialServerUtils
    {
        /// <summary>
        /// Awaits HttpComunication.SendAsync instead of the blocking Send used by the rest of the
        /// class. Because the await sits inside the try, a faulted send is caught like a
        /// synchronous exception and still yields status 400.
        /// </summary>
        public static async Task<ResponseGenerico<MobilRSUsuarioInfo>> GetRedSocialUsuarioInfo(Token token, Dictionary<string, object> oParams)
        {
            // Starting from a fresh wrapper gives the non-200 and exception paths an object to
            // fill. On those paths only Message and StatusCode are set, and the payload keeps
            // whatever a new ResponseGenerico holds.
            var result = new ResponseGenerico<MobilRSUsuarioInfo>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                // The path is appended after a slash, so a base B yields
                // B/Mobil/SEWResourcesApi/api/redsocial/usuarioinfo, and a base that already ends
                // in a slash produces a doubled slash. A null token or payload throws here and is
                // reported through the catch as 400.
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/usuarioinfo",
                                             token.Payload.urlresources);
                
                request.Method = "POST";
                // Each dictionary key becomes a JSON property, so a dictionary holding a mapped to
                // 1 is sent as {"a":1}, and a null dictionary is sent as the JSON literal null.
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = await HttpComunication.SendAsync(request);
                // Only exactly 200 counts as success; any other status, including other 2xx codes,
                // takes the else branch.
                if (response.StatusCode == 200)
                {
                    // The whole wrapper is replaced by the deserialized body, so StatusCode and
                    // Message come from the server's JSON, not from the HTTP status: a 200 reply
                    // whose body carries StatusCode 404 reaches the caller as 404. A body that is
                    // the JSON literal null makes the method return null, and a malformed body
                    // throws and is reported as 400 with the fresh wrapper.
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<MobilRSUsuarioInfo>>(response.Data);
                }
                else
                {
                    // Copies the transport's code and message so the caller sees the actual HTTP
                    // failure instead of a generic one.
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // Every caught exception, whether from the network, a null token or bad JSON, is
                // reported as 400. A caller can tell it apart from a server-reported 400 only by
                // this message prefix.
                result.Message = "Ocurrió un error al obtener las datos del usuario en la red social " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Posts to componentesgrupors and decodes a list of MobilRSComponenteLayout. Its success
        /// path differs from the plain pattern by decoding through CustomContractResolver.
        /// </summary>
        public static ResponseGenerico<List<MobilRSComponenteLayout>> GetComponentesGrupoRS(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<List<MobilRSComponenteLayout>>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/componentesgrupors",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                // The synchronous Send blocks the calling thread until the reply arrives, unlike
                // the awaited call in GetRedSocialUsuarioInfo.
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    var jsonSettings = new JsonSerializerSettings();
                    // The resolver applies to every type in the graph, including the wrapper, so
                    // any property named Persona is filled from the JSON key IdPersona; for
                    // example, a body item {"IdPersona":7} sets Persona to 7. Message and
                    // StatusCode are not in the mapping table and decode as usual.
                    jsonSettings.ContractResolver = new CustomContractResolver();
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<List<MobilRSComponenteLayout>>>(response.Data, jsonSettings);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener los componentes del grupo de la red social: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Reads members from miembrosgrupo using default JSON names. GetMiembrosGrupoRS decodes
        /// the same MobilRSMiembro type from miembrosgrupors through CustomContractResolver, so
        /// here a Persona property is filled only from a JSON key matching its own name.
        /// </summary>
        public static ResponseGenerico<List<MobilRSMiembro>> GetRedSocialMiembrosGrupo(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<List<MobilRSMiembro>>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/miembrosgrupo",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<List<MobilRSMiembro>>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // This message is identical to the one in GetMiembrosGrupoRS, so the text alone
                // does not show which of the two endpoints failed.
                result.Message = "Ocurrió un error al obtener los miembros del grupo de la red social " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Posts to miembrosgrupors and decodes with CustomContractResolver, so a JSON key
        /// IdPersona lands in a Persona property of MobilRSMiembro or of any other type in the
        /// response.
        /// </summary>
        public static ResponseGenerico<List<MobilRSMiembro>> GetMiembrosGrupoRS(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<List<MobilRSMiembro>>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/miembrosgrupors",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    var jsonSettings = new JsonSerializerSettings();
                    // A new resolver is built on every call, and because its table is fixed in its
                    // constructor, each instance maps the same three names.
                    jsonSettings.ContractResolver = new CustomContractResolver();
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<List<MobilRSMiembro>>>(response.Data, jsonSettings);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener los miembros del grupo de la red social " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Returns a single MobilRSGrupoCalendario rather than a list, decoded with default names
        /// from calendariogrupo. With default settings a JSON key also matches a property whose
        /// name differs only in letter case.
        /// </summary>
        public static ResponseGenerico<MobilRSGrupoCalendario> GetRedSocialCalendarioGrupo(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<MobilRSGrupoCalendario>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/calendariogrupo",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<MobilRSGrupoCalendario>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener el calendario del grupo " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Posts to ultimoaccesogrupors, and on 200 the boolean comes from the server's body. On
        /// failure the boolean payload stays at its fresh-wrapper value, so StatusCode, not the
        /// boolean, tells whether the call succeeded.
        /// </summary>
        public static ResponseGenerico<bool> GuardarUltimoAccesoGrupoRS(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<bool>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/ultimoaccesogrupors",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<bool>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al guardar. " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Fetches an Archivo from calendarioadjunto. It shares its return type and error text with
        /// GetObtenerAdjunto, which targets obteneradjunto, so only the endpoint separates the two.
        /// </summary>
        public static ResponseGenerico<Archivo> GetCalendarioAdjunto(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<Archivo>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/calendarioadjunto",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener el archivo adjunto: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Decodes a list of MobilRSApartadosActividades from cursoestructura; an empty JSON array
        /// in the body yields an empty list.
        /// </summary>
        public static ResponseGenerico<List<MobilRSApartadosActividades>> GetCursoEstructura(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<List<MobilRSApartadosActividades>>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/cursoestructura",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<List<MobilRSApartadosActividades>>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener la estructura del curso: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Posts to datosactividadalumno. GetDatosActividadAlumnoV2 takes the same arguments and
        /// decodes into the same MobilRSActividadLMSAlumno type from datosactividadalumnov2, so
        /// choosing between them changes only the endpoint.
        /// </summary>
        public static ResponseGenerico<MobilRSActividadLMSAlumno> GetDatosActividadAlumno(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<MobilRSActividadLMSAlumno>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/datosactividadalumno",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<MobilRSActividadLMSAlumno>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener las datos de la actividad: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Identical in flow and error text to GetDatosActividadAlumno. A field returned by the v2
        /// endpoint is kept only if MobilRSActividadLMSAlumno has a property for it, because
        /// unmatched JSON keys are ignored under default settings.
        /// </summary>
        public static ResponseGenerico<MobilRSActividadLMSAlumno> GetDatosActividadAlumnoV2(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<MobilRSActividadLMSAlumno>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/datosactividadalumnov2",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<MobilRSActividadLMSAlumno>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener las datos de la actividad: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Same flow for the professor view, decoded into MobilRSActividadLMSProfesor from
        /// datosactividadprofesor. Its error text matches the two student methods.
        /// </summary>
        public static ResponseGenerico<MobilRSActividadLMSProfesor> GetDatosActividadProfesor(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<MobilRSActividadLMSProfesor>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/datosactividadprofesor",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<MobilRSActividadLMSProfesor>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener las datos de la actividad: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Fetches an Archivo from obteneradjunto. Its error text is identical to that of
        /// GetCalendarioAdjunto.
        /// </summary>
        public static ResponseGenerico<Archivo> GetObtenerAdjunto(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<Archivo>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/obteneradjunto",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener el archivo adjunto: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Posts to iniciaractividadalumno and returns the server's boolean. A false payload with
        /// status 200 came from the server, whereas a failure leaves the fresh wrapper's value
        /// together with a non-200 code.
        /// </summary>
        public static ResponseGenerico<bool> GetIniciarActividadAlumno(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<bool>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/iniciaractividadalumno",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<bool>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al iniciar la actividad: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Posts to entregaractividadalumno with the same boolean handling. Its own error text lets
        /// a failed delivery be told apart from a failed start.
        /// </summary>
        public static ResponseGenerico<bool> GetEntregarActividadAlumno(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<bool>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/entregaractividadalumno",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<bool>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al entregar la actividad: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Decodes a list of GrupoConActividades from obtenactividadesalumno. Its error text is
        /// shared with GetObtenActividadesPadre.
        /// </summary>
        public static ResponseGenerico<List<GrupoConActividades>> GetObtenActividadesAlumno(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<List<GrupoConActividades>>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/obtenactividadesalumno",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<List<GrupoConActividades>>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener la lista de actividades. " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Returns one ActividadesDeAsociados object rather than a list, read from
        /// obtenactividadespadre.
        /// </summary>
        public static ResponseGenerico<ActividadesDeAsociados> GetObtenActividadesPadre(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<ActividadesDeAsociados>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/obtenactividadespadre",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<ActividadesDeAsociados>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener la lista de actividades. " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Posts to sincronizarmiembro and returns the server's boolean. As with the other boolean
        /// methods, a failed call carries the transport code or 400 and leaves the payload
        /// untouched.
        /// </summary>
        public static ResponseGenerico<bool> GetSincronizarMiembro(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<bool>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/redsocial/sincronizarmiembro",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<bool>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al sincronizar la red social: " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }
    }
}
