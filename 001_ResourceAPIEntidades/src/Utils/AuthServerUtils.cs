using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace ResourceAPI.Entidades.Utils
{
    /// <summary>
    /// Cliente del servidor de autorización: registro del dispositivo móvil (crear, validar,
    /// borrar) y emisión del token de acceso. Igual que los demás *ServerUtils envía JSON por POST
    /// mediante HttpComunication y nunca lanza: un 200 trae el sobre completo (StatusCode y Message
    /// del servidor); cualquier otro estado o excepción se reporta en StatusCode y Message.
    /// </summary>
    public class AuthServerUtils
    {
        /// <summary>
        /// Decodifica un segmento base64url (sin relleno) de un token.
        /// </summary>
        public static byte[] base64urldecode(string arg)
        {
            string s = arg.Replace('-', '+').Replace('_', '/');
            switch (s.Length % 4)
            {
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }
            return Convert.FromBase64String(s);
        }

        /// <summary>
        /// Pide un token para el registro móvil UID con el secreto de la aplicación.
        /// </summary>
        public static TokenResponse Auth(string uid, string appSecret, string serverUrl)
        {
            var oParams = new Dictionary<string, object> { { "UID", uid }, { "Secret", appSecret } };
            return Enviar<TokenResponse>(serverUrl + "/api/auth/token", oParams, "", "Ocurrió un error al obtener el token: ");
        }

        /// <summary>
        /// Registra el dispositivo con las credenciales del portal; devuelve IdMobilRegistro, la
        /// persona y sus roles.
        /// </summary>
        public static MobilRegistroResponse MobilRegistroCrear(MobilRegistroRequest req, string serverUrl)
        {
            return Enviar<MobilRegistroResponse>(serverUrl + "/api/mobilregistro/crear", req, "", "Ocurrió un error al registrar el dispositivo: ");
        }

        /// <summary>
        /// Desvincula el registro móvil de la persona en el portal.
        /// </summary>
        public static ResponseGenerico<CuentaMobil> MobilRegistroBorrar(string portal, long idPersona, string registroMobil, Token token, string serverUrl)
        {
            var oParams = new Dictionary<string, object> { { "Portal", portal }, { "Persona", idPersona }, { "RegistroMobil", registroMobil } };
            return Enviar<ResponseGenerico<CuentaMobil>>(serverUrl + "/api/mobilregistro/borrar", oParams, token.access_token, "Ocurrió un error al borrar el registro: ");
        }

        /// <summary>
        /// Valida el registro móvil; StatusCode 203 indica que ya no es válido (desvinculado).
        /// </summary>
        public static ResponseBase MobilRegistroValidar(string portal, string idPersona, string idRegistroMobil, string serverUrl)
        {
            var oParams = new Dictionary<string, object> { { "Portal", portal }, { "Persona", idPersona }, { "RegistroMobil", idRegistroMobil } };
            return Enviar<ResponseBase>(serverUrl + "/api/mobilregistro/validar", oParams, "", "Ocurrió un error al validar el registro: ");
        }

        static T Enviar<T>(string url, object datos, string accessToken, string mensajeError) where T : ResponseBase, new()
        {
            T response = new T();
            try
            {
                SendRequest sendRequest = new SendRequest();
                sendRequest.Url = DireccionServidor.Resolver(url);
                sendRequest.Method = "POST";
                sendRequest.Data = JsonConvert.SerializeObject(datos);
                sendRequest.ContentType = "application/json";
                sendRequest.Accept = "application/json";
                sendRequest.AccessToken = accessToken;
                SendResponse sendResponse = HttpComunication.Send(sendRequest);
                if (sendResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    response = JsonConvert.DeserializeObject<T>(sendResponse.Data);
                }
                else
                {
                    response.Message = sendResponse.Message;
                    response.StatusCode = sendResponse.StatusCode;
                }
            }
            catch (Exception ex)
            {
                response.Message = mensajeError + ex.Message;
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }
            return response;
        }
    }
}
