/*
 * Calls the authorization server for the device's accounts. It registers an account on this
 * device, removes or checks a mobile registration, and requests an access token for a UID; it also
 * builds an app ID and an encrypted account validator. All methods are static and keep no state,
 * and each server call goes through AuthServerUtils with the same server address. Failures show up
 * differently per method: CrearCuenta turns exceptions into a 500 response, GetToken returns null
 * on a non-OK status, and CuentaDesvinculada returns a bool.
 */
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using CryptoForms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;

namespace BrataLio.Core
{
    public class Seguridad
    {

        #region MANEJO DE USUARIO EN API

        public static MobilRegistroResponse CrearCuenta(string sInstitucion, string sUsuario, string sPassword, string sTokenPush, List<string> LasCuentas, string NoSerie)
        {
            string ServerOf = "https://mobileauthorization.example/AuthorizationServer";

            string ElmodeloDispositivo = CrossDeviceInfo.Current.Model;

            // Defaults to Android, so any platform other than iOS, Other or Unknown is reported as
            // Android.
            Tecnologia CualTecnologia = Tecnologia.Android;
            if (CrossDeviceInfo.Current.Platform.Equals(Platform.Android))
            {//android
                CualTecnologia = Tecnologia.Android;
            }
            else if (CrossDeviceInfo.Current.Platform.Equals(Platform.iOS))
            {//ios
                CualTecnologia = Tecnologia.IOS;
            }
            else if (CrossDeviceInfo.Current.Platform.Equals(Platform.Other) || CrossDeviceInfo.Current.Platform.Equals(Platform.Unknown))
            {//desconocido
                CualTecnologia = Tecnologia.Otro;
            }

            MobilRegistroRequest unReq = new MobilRegistroRequest
            {
                NombreDispositivo = ElmodeloDispositivo,
                NumeroSerie = NoSerie,
                RegistroPush = sTokenPush,
                Tecnologia = CualTecnologia,
                Cuentas = LasCuentas,
                App = "BrataLio",
                Login = new Login
                {
                    Portal = sInstitucion,
                    UserName = sUsuario,
                    Password = sPassword
                }
            };

            var Json = JsonConvert.SerializeObject(unReq);

            MobilRegistroResponse Respuesta;

            // Any exception from the call becomes a response carrying the exception message and
            // status 500. Callers therefore always get a response object and must check
            // StatusCode.
            try
            {
                Respuesta = AuthServerUtils.MobilRegistroCrear(unReq, ServerOf); //Ya contiene en el JSON el Auth
            }
            catch (Exception exc)
            {
                Respuesta = new MobilRegistroResponse();
                Respuesta.Message = exc.Message;
                Respuesta.StatusCode = (int)HttpStatusCode.InternalServerError;
            }

            return Respuesta;
        }

        /// <summary>
        /// Wraps the server's deletion result in a RecipienteGenerico. Nothing here awaits, so the
        /// work runs synchronously before the task is returned.
        /// </summary>
        public static async Task<RecipienteGenerico<CuentaMobil>> BorrarCuenta(string sInstitucion, long IdPersona, string RegistroMobil, Token elToken)
        {

            string ServerOf = "https://mobileauthorization.example/AuthorizationServer";

            return new RecipienteGenerico<CuentaMobil>(AuthServerUtils.MobilRegistroBorrar(sInstitucion, IdPersona, RegistroMobil, elToken, ServerOf));
        }

        public static string CrearAppId()
        {
            // The ID is built from the platform's native ID namespace and the short names SM and
            // EX.
            string TokenId = CrossDeviceInfo.Current.GenerateAppId(useNamespaceNativeId: true, shortPersonName: "SM", shortProductName: "EX");

            return TokenId;
        }

        /// <summary>
        /// Método encargado de obtener el token
        /// </summary>
        /// <returns></returns>
        public async static Task<Token> GetToken(string UID, Page MyPage)
        {
            // The alerts below run only while DebugMessages is true and a page is given. They are
            // posted to the main thread, and this method does not wait for them.
            bool DebugMessages = false;

            if (DebugMessages && MyPage != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await MyPage.DisplayAlert("Seg113", "Antes de conexión AuthServerUtils.Auth", "Entendido");
                });
            }

            string ServerOf = "https://mobileauthorization.example/AuthorizationServer";

            TokenResponse tokenResponse;
            tokenResponse = AuthServerUtils.Auth(UID, "YOUR_APP_SECRET", ServerOf);

            if (DebugMessages && MyPage != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await MyPage.DisplayAlert("Seg122", "Despues de conexión AuthServerUtils.Auth", "Entendido");
                    await Task.Delay(1500);
                });
            }

            // Any status other than 200 OK returns null instead of a token, so callers must check
            // for null.
            if ((HttpStatusCode)tokenResponse.StatusCode == HttpStatusCode.OK)
            {
                if (DebugMessages && MyPage != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await MyPage.DisplayAlert("Seg129", "Token " + tokenResponse.access_token, "Entendido");
                        await Task.Delay(1500);
                    });
                }

                return new Token(tokenResponse.access_token);
            }

            return null;
        }

        /// <summary>
        /// Makes the same request as the overload above, without the debug alerts.
        /// </summary>
        public async static Task<Token> GetToken(string UID)
        {
            string ServerOf = "https://mobileauthorization.example/AuthorizationServer";

            TokenResponse tokenResponse;
            tokenResponse = AuthServerUtils.Auth(UID, "YOUR_APP_SECRET", ServerOf);

            if ((HttpStatusCode)tokenResponse.StatusCode == HttpStatusCode.OK)
            {
                return new Token(tokenResponse.access_token);
            }

            return null;
        }

        #region Segoridad Cuenta

        public static string GeneraValidadorCuenta(string Institucion, string Usuario, string Password)
        {
            // Returns null if any of the three inputs is null.
            if (Institucion == null || Usuario == null || Password == null)
            {
                return null;
            }

            // Joins password, institution and user with single spaces; for example, "p1", "inst"
            // and "ana" become "p1 inst ana".
            string TempValidador = Password + " " + Institucion + " " + Usuario;

            string sKey = "YOUR_AES_KEY";
            Byte[] sIV = Crypto.GetBytes("YOUR_AES_IV");

            // AES-encrypts the joined text with a fixed key and IV and returns it as Base64.
            // Because the IV is fixed, the same inputs always give the same validator.
            string ValidadorEnc = Convert.ToBase64String(Crypto.EncryptAes(TempValidador, sKey, sIV));

            if (ValidadorEnc != null && ValidadorEnc != "")
                return ValidadorEnc;

            return null;
        }

        #endregion//Seguridad Cuenta

        public static bool CuentaDesvinculada(string sInstitucion, string sUsuario, string IdPersona, string IdRegistroMobil)
        {
            string URLServer = "https://mobileauthorization.example/AuthorizationServer";

            ResponseBase unaRespuesta = AuthServerUtils.MobilRegistroValidar(sInstitucion, IdPersona, IdRegistroMobil, URLServer);

            // Only status 203 NonAuthoritativeInformation counts as an invalid mobile
            // registration. Every other status, errors included, returns false.
            if (unaRespuesta.StatusCode == (int)HttpStatusCode.NonAuthoritativeInformation)
            {
                //Registro Mobil no es valido
                return true;
            }

            return false;
        }

        #endregion

    }

}
