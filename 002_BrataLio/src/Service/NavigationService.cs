/*
 * Drives side-menu navigation and account switching. Navigate(string) resets shared App state from
 * the previous module, shows a loading dialog, switches to a pending tutor account through
 * CambiaCuenta, then pushes the requested module's page and records its name in
 * Configuracion.PaginaAnteriorEscogida. The generic Navigate pushes a page and hides the loading
 * dialog. cerrarsesion confirms and shows a modal login page. CambiaCuenta changes the current
 * account, refreshing its data from the server when possible and otherwise from the cached file.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Geolocator;
using ResourceAPI.Entidades;
using BrataLio.Core;
using BrataLio.Core.Interfaces;
using BrataLio.Lenguaje;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Style = Xamarin.Forms.Style;

namespace BrataLio.Service
{
    public class NavigationService
    {
        string nav;

        string foto;
        string nombre;
        string apellidoPaterno;
        string apellidoMaterno;
        string cedula;
        string idPersona;
        // listas globales

        string fechanacimiento;
        string edadconmeses;
        string lugarnacimiento;
        List<string> lsta_inscripciones;
        List<string> lsta_domicilio;
        List<string> lsta_asociados;
        List<string> lsta_serviciosweb;
        List<string> lsta_familiares;
        List<string> lsta_telefonos;
        List<string> lsta_infoAlum;
        List<string> lsta_infoProf;
        /// <summary>
        /// Records whether this call showed the loading dialog, so the switch hides it only in that
        /// case.
        /// </summary>
        bool mostrandoLoad = false;
        /// <summary>
        /// Recomputed on each call; Android always pushes a fresh page, while other platforms skip
        /// pushing the page already recorded.
        /// </summary>
        bool esDroid = false;

        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions; the switch runs
        /// only after the cleanup and any pending account switch have finished.
        /// </summary>
        internal async void Navigate(string NombrePagina)
        {
            mostrandoLoad = false;

            App.CambiodeInterfaz(VariablesGlobales.State, false);

            // The location listener is stopped before leaving the current page, and the map flag
            // is cleared to match.
            if (CrossGeolocator.Current.IsListening)
            {
                await CrossGeolocator.Current.StopListeningAsync();
                App.bMapaActivado = false;
            }
            // Shared lists are emptied rather than replaced, so every holder of the same instance
            // sees them empty; null lists are skipped.
            if (App.lAlumnosActivados != null)
            {
                App.lAlumnosActivados.Clear();
            }
            if (App.lEntregarMute != null)
            {
                App.lEntregarMute.Clear();
            }
            if (App.PinesMemoria != null)
            {
                App.PinesMemoria.Clear();
            }
            App.RecogerATodos = false;
            App.stutPestanaActiva = "btAlumnos";
            App.sGuarPestanaActiva = "btAlumnos";
            // Logout and app info push no page here, so no loading dialog is shown for them and
            // mostrandoLoad stays false.
            if (NombrePagina != "cerrarsesion" && NombrePagina != "infoAplicacion")
            {
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    UserDialogs.Instance.ShowLoading("Cargando...");
                }
                else
                {
                    UserDialogs.Instance.ShowLoading("");
                }

                mostrandoLoad = true;
            }

            esDroid = false;
            if (Device.RuntimePlatform.Equals("Android"))
            {
                esDroid = true;
            }

            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                App.Master.IsPresented = false;
            }
            else
            {
                App.Master.IsPresented = false;
            }

            // When CuentaTutor is set, the app first switches to that account using its person id
            // from CuentasRegistradas, then clears it so the switch happens only once.
            if (VariablesGlobales.State.DatosGen.CuentaTutor != null)
            {
                await CambiaCuenta(VariablesGlobales.State.DatosGen.CuentaTutor,
                    VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaTutor].IDPersona, TipoCuenta.Cuenta, false);
                VariablesGlobales.State.DatosGen.CuentaTutor = null;
            }

            // Off Android, a Recoger page still on screen has its map deactivated before leaving;
            // it is recognized by its runtime type name.
            if (!esDroid)
            {
                if (Configuracion.PaginaAnteriorEscogida == "recoger")
                {
                    var pantalla = App.Navigator.CurrentPage;
                    if (pantalla != null)
                    {
                        if (pantalla.GetType().Name.Equals("Recoger"))
                        {
                            BrataLio.UI.Recoger rec = ((BrataLio.UI.Recoger)pantalla);
                            rec.DesactivaMapa();
                        }
                    }
                }
            }

            // Each module case sets ModuloActual, pushes the page, stores the name and hides
            // loading. For example, on iOS with previous page "recoger" and a new request for
            // "recoger", nothing is pushed and only the loading dialog is hidden.
            switch (NombrePagina)
            {
                case "miscuentas":
                    VariablesGlobales.ModuloActual = TipoModulo.Cuentas;
                    if (esDroid)
                    {
                        await Navigate(new UI.GeneralModulosPage(false,""));
                    }
                    else
                    {
                        if (Configuracion.PaginaAnteriorEscogida != NombrePagina)
                        {
                            await Navigate(new UI.GeneralModulosPage(false,""));
                        }
                    }

                    // Stored even when no page was pushed, which keeps the comparison above in
                    // step with the page on screen.
                    Configuracion.PaginaAnteriorEscogida = "miscuentas";
                    if (mostrandoLoad)
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                    break;
                case "preferencias":
                    VariablesGlobales.ModuloActual = TipoModulo.Configuracion;
                    if (esDroid)
                    {
                        await Navigate(new UI.PreferenciasPage());
                    }
                    else
                    {
                        if (Configuracion.PaginaAnteriorEscogida != NombrePagina)
                        {
                            await Navigate(new UI.PreferenciasPage());
                        }
                    }

                    Configuracion.PaginaAnteriorEscogida = "preferencias";
                    if (mostrandoLoad)
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                    break;
                case "recoger":
                    VariablesGlobales.ModuloActual = TipoModulo.Recoger;
                    if (esDroid)
                    {
                        await Navigate(new UI.Recoger());
                    }
                    else
                    {
                        if (Configuracion.PaginaAnteriorEscogida != NombrePagina)
                        {
                            await Navigate(new UI.Recoger());
                        }
                    }

                    Configuracion.PaginaAnteriorEscogida = "recoger";
                    if (mostrandoLoad)
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                    break;
                case "entregar":
                    VariablesGlobales.ModuloActual = TipoModulo.Entregar;

                    if (esDroid)
                    {
                        await Navigate(new UI.Entregar());
                    }
                    else
                    {
                        if (Configuracion.PaginaAnteriorEscogida != NombrePagina)
                        {
                            await Navigate(new UI.Entregar());
                        }
                    }

                    Configuracion.PaginaAnteriorEscogida = "entregar";
                    if (mostrandoLoad)
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                    break;
                case "infoAplicacion":
                    VerInformacionAplicacion();
                    break;
                case "cerrarsesion":
                    cerrarsesion();
                    break;
            }
        }

        /// <summary>
        /// Shows the back button only on Android, pushes the page onto App.Navigator, then hides
        /// the loading dialog whether or not one was shown; the string overload may hide it again
        /// afterwards.
        /// </summary>
        internal static async Task Navigate<T>(T page) where T : Page
        {
            if (Device.RuntimePlatform.Equals("Android"))
            {
                NavigationPage.SetHasBackButton(page, true);
            }
            else
            {
                NavigationPage.SetHasBackButton(page, false);
            }
            await App.Navigator.PushAsync(page);
            UserDialogs.Instance.HideLoading();
        }

        private async void VerInformacionAplicacion()
        {
        }

        /// <summary>
        /// On confirmation, turns off Recordar for the current account, saves the main data file
        /// synchronously, switches the interface and pushes the login page modally over the
        /// navigator.
        /// </summary>
        internal async void cerrarsesion()
        {
            bool answer = false;
            answer = await App.Navigator.DisplayAlert(AppIdioma.Confirme, AppIdioma.SeguroCerrarSesion, AppIdioma.CerrarSesion, AppIdioma.Cancelar);
            if (answer.Equals(true))
            {
                VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Recordar = false;
                Utils.GuardaArchivoDatosPrincipalesSync(VariablesGlobales.State.DatosGen);
                App.CambiodeInterfaz(VariablesGlobales.State, true);
                UI.LoginPage login = new UI.LoginPage((Xamarin.Forms.Application.Current as ILoginManager), false);
                await App.Navigator.Navigation.PushModalAsync(login);
            }
        }

        internal async void DesvincularCuentas()
        {
            await VariablesGlobales.State.DatosGen.DesvincularCuentas();
        }

        /// <summary>
        /// Every path shown returns true, including the unlinked-account path, so the result does
        /// not signal success; callers see the outcome through CuentaActual and DatosActuales.
        /// </summary>
        internal async Task<bool> CambiaCuenta(string cuenta, string IDPersona, TipoCuenta Tipo, bool VolverABienvenida)
        {
            string CuentaAnterior = VariablesGlobales.State.DatosGen.CuentaActual;
            bool DatosObtenidos = false;
            // Switched before any server call; the unlinked-account path below restores
            // CuentaAnterior.
            VariablesGlobales.State.DatosGen.CuentaActual = cuenta;
            
            // Without internet the server steps are skipped and the data comes from the cached
            // file below.
            if(await Utils.HayInternet() == true)
            {
                if (Tipo == TipoCuenta.Cuenta)
                {
                    // If no token is obtained, the account is checked for being unlinked: if it
                    // is, the previous account is restored and the method returns; otherwise the
                    // token request is repeated once and its result is not checked.
                    if (!await VariablesGlobales.State.DatosGen.ObtenTokenServer())
                    {
                        if (Seguridad.CuentaDesvinculada(VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].Institucion,
                            VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].Usuario,
                            VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].IDPersona,
                            VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].UID))
                        {
                            VariablesGlobales.State.DatosGen.CuentaActual = CuentaAnterior;
                            return true;
                        }
                        else
                        {
                            await VariablesGlobales.State.DatosGen.ObtenTokenServer();
                        }
                    }

                    // Reached for Cuenta accounts whenever the method did not return above; it
                    // clears any pending tutor account and records this one as the last used
                    // before saving.
                    VariablesGlobales.State.DatosGen.CuentaTutor = null;
                    VariablesGlobales.State.DatosGen.CuentaUltima = cuenta;
                    await Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
                }

                
                if (await VariablesGlobales.State.DatosGen.ValidaTokenServer(""))
                {
                    string rol = VariablesGlobales.State.DatosGen.TokenServer.Payload.role;

                    // For associated accounts, the role from the token is replaced with the
                    // literal "50" before the request parameters are built.
                    if (Tipo == TipoCuenta.Asociados)
                    {
                        rol = "50";
                    }

                    var Parametros = await DatosCuentaHelper.ObtenParametrosCrearCuenta(
                                                                             VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                                                                             IDPersona,
                                                                             rol,
                                                                             false
                                                                             );

                    RecipienteGenerico<DatosCuentaVPT> Datos = await ServidorRecursos.ObtenDatosCuenta(VariablesGlobales.State.DatosGen.TokenServer, Parametros);
                    // On success the data becomes current and is cached for this account, so a
                    // later offline switch can load it; on failure only the message is read.
                    if (Datos.SinError)
                    {
                        VariablesGlobales.State.DatosActuales = Datos.Data;
                        DatosObtenidos = true;
                        await Utils.GuardaArchivoDatosCuenta(Datos.Data, cuenta);
                    }
                    else
                    {
                        string Error = Datos.Mensaje;
                    }
                }
            }


            // Covers no internet, an invalid token and a failed request: the cached data for this
            // account is loaded instead, and the checks below allow it to be null.
            if (!DatosObtenidos)
            {
                VariablesGlobales.State.DatosActuales = await Utils.CargaArchivoDatosCuenta(cuenta);
            }


            if (VariablesGlobales.State.DatosActuales != null)
            {
                if (VariablesGlobales.State.DatosActuales.Persona != null)
                {
                    // The photo is fetched on the main thread only for own accounts that have a
                    // person record, and any exception there is swallowed so it cannot affect the
                    // switch.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if(Tipo.Equals(TipoCuenta.Cuenta))
                            {
                                Utils.ObtenFoto(cuenta);
                            }
                        }
                        catch { }
                    });
                }
            }

            return true;
        }
    }
}
