/*
 * Client-side wrappers for the report-generator endpoints of the resources API, following the same
 * pattern as the social-network helpers. Each method serializes its parameter dictionary to JSON
 * and POSTs it synchronously to a path under the token's base address with its access token, then
 * returns a ResponseGenerico. A 200 reply is decoded whole, so status and message then come from
 * the body. Any other status copies the transport's code and message, and any exception becomes
 * 400 with a Spanish message. No state is kept between calls.
 */
using ResourceAPI.Entidades.Reporteador;
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Utils
{
    public class ReporteadorServerUtils
    {
        /// <summary>
        /// Reads report categories from reportesportipousuario into a list of cCategoria, using
        /// default JSON names.
        /// </summary>
        public static ResponseGenerico<List<cCategoria>> GetReportesPorTipoUsuario(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<List<cCategoria>>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/reporteador/reportesportipousuario",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    // The deserialized wrapper replaces the fresh one, so a body whose StatusCode
                    // is not 200 is passed on as is even though the HTTP reply was 200.
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<List<cCategoria>>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener las categorias de los reportes " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Posts to filtroopciones and decodes a list of cOpcion. An empty JSON array gives an
        /// empty list, which differs from the failure paths that leave the payload at its fresh
        /// value.
        /// </summary>
        public static ResponseGenerico<List<cOpcion>> GetFiltroOpciones(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<List<cOpcion>>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/reporteador/filtroopciones",
                                             token.Payload.urlresources);

                request.Method = "POST";
                request.Data = Newtonsoft.Json.JsonConvert.SerializeObject(oParams);
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.AccessToken = token.access_token;
                response = HttpComunication.Send(request);
                if (response.StatusCode == 200)
                {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseGenerico<List<cOpcion>>>(response.Data);
                }
                else
                {
                    result.Message = response.Message;
                    result.StatusCode = response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                result.Message = "Ocurrió un error al obtener las opciones del filtro " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }

        /// <summary>
        /// Requests a report from generarreporte and decodes it as an Archivo from the JSON held in
        /// response.Data.
        /// </summary>
        public static ResponseGenerico<Archivo> GenerarReporte(Token token, Dictionary<string, object> oParams)
        {
            var result = new ResponseGenerico<Archivo>();
            var response = new SendResponse();
            try
            {
                var request = new SendRequest();
                request.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/reporteador/generarreporte",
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
                // Any exception here, including a malformed body, ends as 400 with this prefix,
                // and the result keeps the fresh wrapper's payload.
                result.Message = "Ocurrió un error al obtener el archivo de reporte " + ex.Message;
                result.StatusCode = 400;
            }
            return result;
        }
    }
}
