/*
 * Registers a new account with the server and restores a remembered account at startup. Both
 * methods work on the shared DatosAplicacion that the caller holds. CrearCuenta makes sure an app
 * identifier exists and sends the credentials along with the UIDs of every registered account. It
 * then adds the account to DatosGen and writes DatosGen to disk, reporting the outcome as a flag
 * plus a message for the user. Autologin picks a remembered account, asks the server whether that
 * account has been unlinked, and removes it locally when it has.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ResourceAPI.Entidades;
using BrataLio.Core;

namespace BrataLio.Core
{
    public class Autenticacion 
    {
        /// <summary>
        /// Returns (true, "") only when the server answers 200 and the data file is saved. Every
        /// other path returns false with a message, and exceptions become messages instead of being
        /// rethrown.
        /// </summary>
        public static async Task<Tuple<bool, string>> CrearCuenta(string sPushToken, MyAppForm State, string sInstitucion,
            string sUsuario, string sPassword, bool bRecordar)
        {
            // The toasts below are shown only when this is set to true. With false they are
            // skipped, and only the returned message reports the problem.
            bool HabilitarAlertasDePrueba = false;

            string sMsgText = "";
            if (State != null)
            {
                if (!Utils.NotNullorEmpty(State.DatosGen.AppID))
                {
                    // The identifier is generated once and stored in DatosGen, so later
                    // registrations reuse it once the data has been saved.
                    State.DatosGen.AppID = Seguridad.CrearAppId();
                }

                // This list stays empty when no accounts are registered, so the first registration
                // sends an empty list.
                List<string> lGuids = new List<string>();
                if (State.DatosGen.CuentasRegistradas != null)
                {
                    foreach (KeyValuePair<string, Cuenta> cuenta in State.DatosGen.CuentasRegistradas)
                    {
                        lGuids.Add(cuenta.Value.UID);
                    }
                }

                try
                {
                    MobilRegistroResponse regResponse = Seguridad.CrearCuenta(sInstitucion, sUsuario, sPassword, sPushToken, lGuids, State.DatosGen.AppID);

                    if (regResponse.StatusCode == 200)
                    {
                        // The account is added in memory before saving, so if the save below fails
                        // it stays in DatosGen even though the method reports failure. An
                        // exception here falls to the outer catch and produces the Seg161 message.
                        await State.DatosGen.AgregarCuenta(sInstitucion, sUsuario, sPassword, regResponse, bRecordar);

                        if (HabilitarAlertasDePrueba)
                        {
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                                Acr.UserDialogs.UserDialogs.Instance.Toast("Se guardará a disco el archivo.");
                            });
                        }
                        bool bGuardado = false;
                        try
                        {
                            // If this throws, bGuardado stays false, so an exception is reported
                            // the same way as a save that returns false.
                            bGuardado = await Utils.GuardaArchivoDatosPrincipales(State.DatosGen);
                        }
                        catch
                        {
                            if (HabilitarAlertasDePrueba)
                            {
                                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                                    Acr.UserDialogs.UserDialogs.Instance.Toast("Error al guardar a disco el archivo: Seg172");
                                });
                            }
                        }


                        if (!bGuardado)
                        {
                            sMsgText = "No se pudo guardar la cuenta";
                        }
                        return new Tuple<bool, string>(bGuardado, sMsgText);
                    }
                    else
                    {
                        // The server's own message is appended so the user sees why the
                        // registration was rejected.
                        sMsgText = "No se pudo crear la cuenta. " + regResponse.Message;
                        return new Tuple<bool, string>(false, sMsgText);
                    }
                }
                catch
                {
                    sMsgText = "Error al crear la cuenta: Seg161";

                    if (HabilitarAlertasDePrueba)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                            Acr.UserDialogs.UserDialogs.Instance.Toast(sMsgText);
                        });
                    }

                    return new Tuple<bool, string>(false, sMsgText);
                }
            }
            else
            {
                sMsgText = "No se pudo crear la cuenta. No se han cargado las variables de aplicación.";
                return new Tuple<bool, string>(false, sMsgText);
            }
        }

        /// <summary>
        /// Returns (false, null) when no remembered account exists or when the account found was
        /// deleted. It returns null itself when any exception occurs, so callers must check for
        /// both cases.
        /// </summary>
        public static async Task<Tuple<bool, Cuenta>> Autologin(DatosAplicacion DatosGen)
        {
            try
            {
                bool bPudoEnviar = false;
                Cuenta CuentaActual = null;

                if (DatosGen.CuentasRegistradas != null)
                {
                    // Primero usa la última cuenta si se debe recordar.
                    if (Utils.NotNullorEmpty(DatosGen.CuentaUltima) && DatosGen.CuentasRegistradas.ContainsKey(DatosGen.CuentaUltima) && DatosGen.CuentasRegistradas[DatosGen.CuentaUltima].Recordar)
                    {
                        bPudoEnviar = true;
                        CuentaActual = DatosGen.CuentasRegistradas[DatosGen.CuentaUltima];
                    }

                    // Si no es la última cuenta usada, busca otra
                    if (!bPudoEnviar)
                    {
                        // Takes the first remembered account in dictionary enumeration order.
                        foreach (KeyValuePair<string, Cuenta> ActualCuenta in DatosGen.CuentasRegistradas)
                        {
                            if (ActualCuenta.Value.Recordar)
                            {
                                bPudoEnviar = true;
                                CuentaActual = ActualCuenta.Value;
                                break;
                            }
                        }
                    }
                }

                if (bPudoEnviar)
                {
                    bool bBorrarCuenta = false;
                    // Looks the account up again by the key Institucion + "-" + Usuario; for
                    // example, institution "A" and user "u" give "A-u". If the registered key has
                    // a different form, the lookup throws and the method returns null.
                    if (Seguridad.CuentaDesvinculada(CuentaActual.Institucion, CuentaActual.Usuario, DatosGen.CuentasRegistradas[CuentaActual.Institucion + "-" + CuentaActual.Usuario].IDPersona, DatosGen.CuentasRegistradas[CuentaActual.Institucion + "-" + CuentaActual.Usuario].UID))
                    {
                        bBorrarCuenta = true;
                    }

                    if (bBorrarCuenta)
                    {
                        // After deletion the result is (false, null), the same as when no account
                        // was remembered.
                        await DatosGen.BorrarCuenta(CuentaActual.Institucion, CuentaActual.Usuario);
                        bPudoEnviar = false;
                        CuentaActual = null;
                    }
                }

                return new Tuple<bool, Cuenta>(bPudoEnviar, CuentaActual);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
