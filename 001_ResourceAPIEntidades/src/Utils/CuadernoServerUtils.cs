/*
 * Each method posts a parameter dictionary as JSON to one endpoint under
 * /Mobil/SEWResourcesApi/api/cuaderno and turns the reply into a typed ResponseGenerico. The path
 * is the same in every method: a SendRequest is built from the token's urlresources base and
 * access_token, and HttpComunication.Send blocks until the reply is in. A 200 reply has its whole
 * body deserialized into the envelope, while any other status only copies the transport's Message
 * and StatusCode. An exception raised in this class becomes StatusCode 500 with a Spanish prefix.
 * The class holds no state between calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Utils
{
	/// <summary>
	/// Has no fields, and every method creates its own request and response objects, so calls on
	/// different threads share no object made here.
	/// </summary>
	public class CuadernoServerUtils
	{
        /// <summary>
        /// Posts oParams to datosdeevaluacion and returns one DatosDeEvaluacion envelope. On 200
        /// the caller gets the object deserialized from the body, so its StatusCode and Message are
        /// whatever the server put in the JSON, not the HTTP status line.
        /// </summary>
        public static ResponseGenerico<Cuaderno.DatosDeEvaluacion> GetDatosDeEvaluacion(Token token, Dictionary<string, object> oParams)
        {
			// Created up front so the non-200 branch and the catch have an object to fill; the 200
			// branch replaces it wholesale.
			var response = new ResponseGenerico<Cuaderno.DatosDeEvaluacion>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
                // The base comes from the token payload and the path is appended after a slash, so
                // a base that already ends in a slash gives a doubled slash. A null token or
                // Payload throws here and ends in the catch as 500.
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/datosdeevaluacion", token.Payload.urlresources);
				// The verb matters for the body as well: HttpComunication writes Data to the
				// request stream only for POST or PUT.
				sendRequest.Method = "POST";
                // The dictionary keys go out as JSON property names exactly as given, with no
                // renaming or casing change, and a null dictionary serializes to the JSON literal
                // null.
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
                // HttpComunication turns this into a Bearer Authorization header.
                sendRequest.AccessToken = token.access_token;
				// Transport and HTTP errors do not throw here, because HttpComunication catches
				// them and reports StatusCode 400 with the exception text as Message.
				sendResponse = HttpComunication.Send(sendRequest);
				// Only exactly 200 counts as success. A 201 or 204 reply falls to the else branch,
				// its body is dropped, and the caller sees that code with the status description.
				if (sendResponse.StatusCode == 200)
				{
					// A body that is not valid JSON for this envelope throws, and the catch
					// reports it as 500 even though the server answered 200.
					response = JsonConvert.DeserializeObject<ResponseGenerico<Cuaderno.DatosDeEvaluacion>>(sendResponse.Data);
				}
				else {
					// On this branch StatusCode is normally the 400 that HttpComunication sets for
					// any failure, and Message carries the text it collected.
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex) {
				// Since HttpComunication catches its own exceptions, the ones caught here come
				// from this method's steps: reading the token, serializing or deserializing. The
				// 500 is set locally and never came from the server.
				response.Message = "Ocurrió un error al obtener los datos. " + ex.Message;
				response.StatusCode = 500;
			}            
			return response;
		}

        /// <summary>
        /// Same flow against obtencapturas, returning a list of CapturaCuaderno. On failure only
        /// Message and StatusCode are set on the fresh envelope, so StatusCode is the value to test
        /// before reading the list.
        /// </summary>
        public static ResponseGenerico<List<Cuaderno.CapturaCuaderno>> GetCapturas(Token token, Dictionary<string, object> oParams)
        {
            var response = new ResponseGenerico<List<Cuaderno.CapturaCuaderno>>();
            var sendResponse = new SendResponse();
            try
            {
                var sendRequest = new SendRequest();
                // Each method differs from the others mainly in this path and the envelope type,
                // and the path text is sent exactly as written.
                sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/obtencapturas", token.Payload.urlresources);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(oParams);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = token.access_token;
                sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == 200)
                {
                    response = JsonConvert.DeserializeObject<ResponseGenerico<List<Cuaderno.CapturaCuaderno>>>(sendResponse.Data);
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                // The error text names captures so a failed list fetch can be told apart from the
                // evaluation-data call above.
                response.Message = "Ocurrió un error al obtener las capturas. " + ex.Message;
                response.StatusCode = 500;
            }
            return response;
        }
		/// <summary>
		/// Returns an int envelope from nuevasesioncaptura. The number is read from the JSON body,
		/// so a body carrying 42 yields 42, while the failure paths only set Message and
		/// StatusCode.
		/// </summary>
		public static ResponseGenerico<int> GetNuevaSesionCaptura(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<int>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/nuevasesioncaptura", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<int>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				// The exception text is appended after the Spanish prefix, so the message shows
				// both where and why it failed.
				response.Message = "Ocurrió un error al traer la nueva sesión. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

		/// <summary>
		/// Posts to creacaptura and returns the CapturaCuaderno read from the reply body.
		/// </summary>
		public static ResponseGenerico<Cuaderno.CapturaCuaderno> GetAgregarCaptura(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<Cuaderno.CapturaCuaderno>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/creacaptura", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<Cuaderno.CapturaCuaderno>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				// This text is shared with GetEditarCaptura, so the message alone does not tell a
				// failed create from a failed edit.
				response.Message = "Ocurrió un error al guardar la captura. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

		/// <summary>
		/// Same as GetAgregarCaptura except for the path, editacaptura, which receives the
		/// dictionary instead of creacaptura.
		/// </summary>
		public static ResponseGenerico<Cuaderno.CapturaCuaderno> GetEditarCaptura(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<Cuaderno.CapturaCuaderno>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/editacaptura", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<Cuaderno.CapturaCuaderno>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				response.Message = "Ocurrió un error al guardar la captura. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

		/// <summary>
		/// Returns a bool envelope from eliminacaptura. A 200 status shows only that the server
		/// answered, and the flag is whatever the body carries, so both StatusCode and the flag
		/// matter.
		/// </summary>
		public static ResponseGenerico<bool> GetEliminarCaptura(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<bool>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/eliminacaptura", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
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
				response.Message = "Ocurrió un error al eliminar la captura. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

		/// <summary>
		/// Fetches a list of DatoCaptura from obtendatosporcaptura, using the same request shape as
		/// every other method here.
		/// </summary>
		public static ResponseGenerico<List<Cuaderno.DatoCaptura>> GetDatosPorCaptura(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<List<Cuaderno.DatoCaptura>>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/obtendatosporcaptura", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<List<Cuaderno.DatoCaptura>>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				response.Message = "Ocurrió un error al obtener los datos de captura. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

		/// <summary>
		/// Reads AlumnoEnCaptura items from obtenlistaalumnosclase. The next two methods return the
		/// same element type from other endpoints, so a change to AlumnoEnCaptura reaches all
		/// three.
		/// </summary>
		public static ResponseGenerico<List<Cuaderno.AlumnoEnCaptura>> GetListaAlumnosClase(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<List<Cuaderno.AlumnoEnCaptura>>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/obtenlistaalumnosclase", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<List<Cuaderno.AlumnoEnCaptura>>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				response.Message = "Ocurrió un error al obtener la lista de alumnos. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

		/// <summary>
		/// Posts to the plural path obtenresultadosalumnoscaptura and returns a list.
		/// GetResultadosAlumnoCaptura posts to the singular path and returns one item, and the two
		/// paths differ by a single letter.
		/// </summary>
		public static ResponseGenerico<List<Cuaderno.AlumnoEnCaptura>> GetListaResultadosAlumnosCaptura(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<List<Cuaderno.AlumnoEnCaptura>>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/obtenresultadosalumnoscaptura", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<List<Cuaderno.AlumnoEnCaptura>>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				response.Message = "Ocurrió un error al obtener la lista de alumnos con resultados. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

		/// <summary>
		/// Singular counterpart of the method above: one AlumnoEnCaptura from
		/// obtenresultadosalumnocaptura.
		/// </summary>
		public static ResponseGenerico<Cuaderno.AlumnoEnCaptura> GetResultadosAlumnoCaptura(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<Cuaderno.AlumnoEnCaptura>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/obtenresultadosalumnocaptura", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<Cuaderno.AlumnoEnCaptura>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				response.Message = "Ocurrió un error al obtener el alumno con resultados. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}
		/// <summary>
		/// Sends the dictionary to guardalistaalumnosclaseconcaptura and returns a bool envelope.
		/// Its catch text is shared with GetGuardarResultadosAlumnosAct and
		/// GetPublicarResultadosAct.
		/// </summary>
		public static ResponseGenerico<bool> GetGuardaListaAlumnosClaseConCaptura(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<bool>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/guardalistaalumnosclaseconcaptura", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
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
				response.Message = "Ocurrió un error al guardar los datos. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

        /// <summary>
        /// Reads a ResAlumnoActividad list from obtenerresultadosalumnosact. This path spells
        /// obtener where most others use obten, and it is sent exactly as written.
        /// </summary>
        public static ResponseGenerico<List<Cuaderno.ResAlumnoActividad>> GetResultadosAlumnosAct(Token token, Dictionary<string, object> oParams)
        {
			var response = new ResponseGenerico<List<Cuaderno.ResAlumnoActividad>>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/obtenerresultadosalumnosact", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<List<Cuaderno.ResAlumnoActividad>>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				response.Message = "Ocurrió un error al obtener los resultados de la actividad. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
        }

		/// <summary>
		/// Posts to guardarresultadosalumnosact and returns a bool envelope; it follows the same
		/// 200, non-200 and exception rules as the methods above.
		/// </summary>
		public static ResponseGenerico<bool> GetGuardarResultadosAlumnosAct(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<bool>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/guardarresultadosalumnosact", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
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
				response.Message = "Ocurrió un error al guardar los datos. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

		/// <summary>
		/// The path is reabriractividadalumno, which does not match the method name, so searching
		/// by name alone will not find the endpoint.
		/// </summary>
		public static ResponseGenerico<bool> GetReabrirActividad(Token token, Dictionary<string, object> oParams)
		{
			var response = new ResponseGenerico<bool>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/reabriractividadalumno", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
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
				response.Message = "Ocurrió un error al reabrir actividad. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
		}

        /// <summary>
        /// Posts to publicarresultadosactividad and returns a bool envelope. Its error text says
        /// the data could not be saved, the same text the two save methods use.
        /// </summary>
        public static ResponseGenerico<bool> GetPublicarResultadosAct(Token token, Dictionary<string, object> oParams)
        {
			var response = new ResponseGenerico<bool>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/publicarresultadosactividad", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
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
				response.Message = "Ocurrió un error al guardar los datos. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
        }

        /// <summary>
        /// Returns an Archivo envelope from repnotasdiario. The file comes inside the JSON body,
        /// which HttpComunication reads whole with ReadToEnd before it is deserialized, so the full
        /// report sits in memory as a string first.
        /// </summary>
        public static ResponseGenerico<Archivo> GetReporteDeNotasDiario(Token token, Dictionary<string, object> oParams)
        {
			var response = new ResponseGenerico<Archivo>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/repnotasdiario", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<Archivo>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				// Unlike the other methods, this prefix ends with a colon before the exception
				// text.
				response.Message = "Ocurrió un error al obtener el reporte: " + ex.Message;
				response.StatusCode = 500;
			}

			return response;
        }

        /// <summary>
        /// Returns a list of AlumnoAportacionForo from obtenaportacionesforo; its catch text is the
        /// same as the wiki method below.
        /// </summary>
        public static ResponseGenerico<List<Cuaderno.AlumnoAportacionForo>> GetAportacionesForo(Token token, Dictionary<string, object> oParams)
        {
			var response = new ResponseGenerico<List<Cuaderno.AlumnoAportacionForo>>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/obtenaportacionesforo", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<List<Cuaderno.AlumnoAportacionForo>>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				response.Message = "Ocurrió un error al obtener las aportaciones. " + ex.Message;
				response.StatusCode = 500;
			}            
			return response;
        }

        /// <summary>
        /// Returns a single AlumnoAportacionesWiki, not a list, from obtenaportacioneswiki.
        /// </summary>
        public static ResponseGenerico<Cuaderno.AlumnoAportacionesWiki> GetAportacionesWiki(Token token, Dictionary<string, object> oParams)
        {
			var response = new ResponseGenerico<Cuaderno.AlumnoAportacionesWiki>();
			var sendResponse = new SendResponse();
			try
			{
				var sendRequest = new SendRequest();
				sendRequest.Url = string.Format("{0}/Mobil/SEWResourcesApi/api/cuaderno/obtenaportacioneswiki", token.Payload.urlresources);
				sendRequest.Method = "POST";
				sendRequest.Data = JsonConvert.SerializeObject(oParams);
				sendRequest.ContentType = "application/json";
				sendRequest.Accept = "application/json";
				sendRequest.AccessToken = token.access_token;
				sendResponse = HttpComunication.Send(sendRequest);
				if (sendResponse.StatusCode == 200)
				{
					response = JsonConvert.DeserializeObject<ResponseGenerico<Cuaderno.AlumnoAportacionesWiki>>(sendResponse.Data);
				}
				else
				{
					response.Message = sendResponse.Message;
					response.StatusCode = sendResponse.StatusCode;
				}
			}
			catch (Exception ex)
			{
				response.Message = "Ocurrió un error al obtener las aportaciones. " + ex.Message;
				response.StatusCode = 500;
			}
			return response;
        }
    }
}
