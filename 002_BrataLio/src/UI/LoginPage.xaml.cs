/*
 * Drives the login screen. It loads the stored account data into shared global state, fills in the
 * institution and user of a remembered account, and runs the sign-in sequence when the user
 * submits. Iniciar checks input and connectivity, then Operaciones tries a local login through
 * DatosGen.Ingresar and falls back to creating the account remotely with CrearCuenta. After that
 * it gets and validates a server token, downloads the account data, saves to disk, and then opens
 * a two-factor popup or asks the ILoginManager for the main page. All shared state lives in
 * VariablesGlobales.State.DatosGen, whose accounts are keyed by "institution-user" strings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using BrataLio.Lenguaje;
using BrataLio.Core;
using Acr.UserDialogs;
using BrataLio.ImplementacionNativa;
using BrataLio.Service;
using BrataLio.Core.Interfaces;
using Geolocalizacion;
using ResourceAPI.Entidades;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace BrataLio.UI
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// sInstitucion and sUsuario hold the remembered values read by Inicializa. sMsgText
        /// receives the message text that Ingresar fills or that CrearCuenta and Operaciones set.
        /// </summary>
        string sInstitucion; string sUsuario; string sContraseña; string sMsgText;
        /// <summary>
        /// DeMisCuentas is true when the page is opened to add another account. It sets the title,
        /// decides whether CuentaActual or CuentaUltima is used to fill the entries, and stops the
        /// back button from closing the app.
        /// </summary>
        bool Autologin; bool DeMisCuentas;
        /// <summary>
        /// Login manager from the constructor. Its ShowMainPage is called only after a successful,
        /// saved login that needs no second factor.
        /// </summary>
        ILoginManager ilm;
        /// <summary>
        /// When true, each step of the login shows a diagnostic alert with a code such as LP395. At
        /// false, only the alerts that are not guarded by this flag reach the user.
        /// </summary>
        bool HabilitarAlertasDePrueba = false;
        /// <summary>
        /// Background image path, chosen by platform in the constructor. It stays null on platforms
        /// the switch does not list.
        /// </summary>
        string fondopantalla;

        public LoginPage(ILoginManager ilm1, bool DeMisCuentas)
        {
            InitializeComponent();

            // Inicializa is started but not awaited, so the constructor goes on while the account
            // file loads. Filling in the entries happens later, after the load completes.
            Inicializa();
            ilm = ilm1;
            this.DeMisCuentas = DeMisCuentas;

            if (DeMisCuentas)
            {
                Title = AppIdioma.AgregarCuenta;
            }
            // Android and iOS share the portrait background, iPad replaces it with its own image,
            // and UWP uses an image under Recursos.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                case "iOS":
                    fondopantalla = "fondo_portrait.png";
                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        if (Device.Idiom.Equals(TargetIdiom.Tablet))
                        {
                            fondopantalla = "fondo_portraitipad.png";
                        }
                    }
                    break;
                case "UWP":
                    fondopantalla = "Recursos/splashscreensuwp.png";
                    break;
            }

            this.BackgroundImageSource = fondopantalla;
            CambiosEsteticos();

            // Queues the location permission check on the main thread; the constructor does not
            // wait for it.
            IniDatosGeo();

            // Publishes this page globally so other code can reach the login page.
            VariablesGlobales.login = this;
        }

        /// <summary>
        /// Applies fixed sizes by platform and idiom. The 60-unit top margin on the button is set
        /// in every branch. iOS tablets get a larger button, and the iPadPro129 flag widens the
        /// logo, entries and switch further.
        /// </summary>
        void CambiosEsteticos()
        {
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                if (Device.Idiom.Equals(TargetIdiom.Phone))
                {
                    btnIniciar.Margin = new Thickness(0, 60, 0, 0);
                    if (VariablesGlobales.CambiarWidth_Logo)
                    {
                        LogoInicial.WidthRequest = 250;
                    }
                }
                else
                {
                    btnIniciar.HeightRequest = 80;
                    btnIniciar.WidthRequest = 250;
                    btnIniciar.Margin = new Thickness(0, 60, 0, 0);
                    if (VariablesGlobales.iPadPro129)
                    {
                        btnIniciar.HeightRequest = 80;
                        btnIniciar.WidthRequest = 350;
                        LogoInicial.WidthRequest = 450;
                        eInstitucion.WidthRequest = 400;
                        eInstitucion.HeightRequest = 50;
                        eUsuario.WidthRequest = 400;
                        eUsuario.HeightRequest = 50;
                        eContrasena.WidthRequest = 400;
                        eContrasena.HeightRequest = 50;
                        swRecordar.WidthRequest = 400;
                    }
                }
            }
            else
            {
                btnIniciar.Margin = new Thickness(0, 60, 0, 0);
            }

            // When this branch runs, the page uses the iOS safe area and turns off large titles.
            // It then takes the safe-area insets as padding, with the top forced to 80.
            if (Device.Idiom.Equals("iOS"))
            {
                //mejor visualización en iOS (mostrar fondo en zona segura)
                On<iOS>().SetUseSafeArea(true);
                //-fin

                //mejor visualización en iOS (mostrar Title en zona segura)
                this.On<iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Never);

                // Thickness is a struct, so changing Top edits this local copy; the value takes
                // effect only when assigned to Padding.
                Thickness Margin = On<iOS>().SafeAreaInsets();
                Margin.Top = 80;
                this.Padding = Margin;
                //-fin
            }

            VariablesGlobales.login = this;
        }

        /// <summary>
        /// Sizes controls as fractions of the current MainPage size each time the page size
        /// changes. The later assignments overwrite the earlier ones, so the button height always
        /// ends at 10% of the page height.
        /// </summary>
        private void LoginPage_SizeChanged(object sender, EventArgs e)
        {
            double v = Application.Current.MainPage.Height * 0.1;

            v = Application.Current.MainPage.Height * 0.3;
            v = Application.Current.MainPage.Height * 0.1;

            // Example: a page height of 800 gives a button height of 80.
            btnIniciar.HeightRequest = v;

            // On phones, a width of 400 gives 280 for the institution and user entries and 232
            // (400 × 0.58) for the password entry.
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                double vi = Application.Current.MainPage.Width * 0.7;

                eInstitucion.WidthRequest = vi;
                eUsuario.WidthRequest = vi;
                vi = Application.Current.MainPage.Width * 0.58;
                eContrasena.WidthRequest = vi;
            }
            else
            {
                // On tablets the fractions are 0.72 and 0.65. iOS tablets then override them with
                // 0.75 and 0.68, so a width of 1000 gives 750 and 680.
                double vi = Application.Current.MainPage.Width * 0.72;
                eInstitucion.WidthRequest = vi;
                eUsuario.WidthRequest = vi;

                vi = Application.Current.MainPage.Width * 0.65;
                eContrasena.WidthRequest = vi;

                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    vi = Application.Current.MainPage.Width * 0.75;
                    eInstitucion.WidthRequest = vi;
                    eUsuario.WidthRequest = vi;

                    vi = Application.Current.MainPage.Width * 0.68;
                    eContrasena.WidthRequest = vi;
                }
            }

            double w = Application.Current.MainPage.Width / 12;
            double h = Application.Current.MainPage.Height / 13;

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                if (Device.Idiom.Equals(TargetIdiom.Tablet))
                {
                    double msgLoc = Application.Current.MainPage.Height / 8.4;
                }
            }
        }

        /// <summary>
        /// The try surrounds only the call that schedules the check. The awaited permission request
        /// itself runs later inside the lambda on the main thread.
        /// </summary>
        public void IniDatosGeo()
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await Permisos.CheckPermissionLocationAlways();
                });
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Makes sure the global state exists, loads DatosGen from the stored file, and fills in
        /// the entries from a remembered account. Failures in either stage are shown only when
        /// diagnostic alerts are enabled.
        /// </summary>
        async Task Inicializa()
        {
            // The first login page creates the MyAppForm; later instances reuse the existing one.
            if (VariablesGlobales.State == null)
            {
                VariablesGlobales.State = new MyAppForm();
            }
            try
            {
                // Each new page replaces DatosGen with what is loaded from the file.
                VariablesGlobales.State.DatosGen = await Utils.CargaArchivoDatosPrincipales();
            }
            catch (Exception et)
            {
                if (HabilitarAlertasDePrueba) await DisplayAlert("LP655", "Error al cargar datos principales." + et.Message, AppIdioma.Entendido);
            }

            try
            {
                // When adding an account, the current account is the source; otherwise the last
                // account that logged in is used. Keys look like "uni-ana" for institution "uni"
                // and user "ana".
                if (DeMisCuentas)
                {
                    // All three guards must pass: the dictionary exists, the key is non-empty, and
                    // the key is registered. Otherwise nothing is read from the accounts.
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas != null
                        && Utils.NotNullorEmpty(VariablesGlobales.State.DatosGen.CuentaActual)
                        && VariablesGlobales.State.DatosGen.CuentasRegistradas.ContainsKey(VariablesGlobales.State.DatosGen.CuentaActual))
                    {
                        // Each value is copied only if its own remember flag is on, so the
                        // institution can be filled in while the user entry stays empty.
                        if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].RecordarInstitucion)
                        {
                            sInstitucion = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Institucion;
                        }
                        if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].RecordarUsuario)
                        {
                            sUsuario = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Usuario;
                        }
                    }
                    // The null checks leave the entries as they are when nothing was remembered.
                    if (sInstitucion != null) { eInstitucion.Text = sInstitucion; }
                    if (sUsuario != null) { eUsuario.Text = sUsuario; }
                }
                else
                {
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas != null
                        && Utils.NotNullorEmpty(VariablesGlobales.State.DatosGen.CuentaUltima)
                        && VariablesGlobales.State.DatosGen.CuentasRegistradas.ContainsKey(VariablesGlobales.State.DatosGen.CuentaUltima))
                    {
                        if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaUltima].RecordarInstitucion)
                        {
                            sInstitucion = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaUltima].Institucion;
                        }
                        if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaUltima].RecordarUsuario)
                        {
                            sUsuario = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaUltima].Usuario;
                        }
                    }
                    if (sInstitucion != null) { eInstitucion.Text = sInstitucion; }
                    if (sUsuario != null) { eUsuario.Text = sUsuario; }
                }
            }
            catch (Exception e)
            {
                if (HabilitarAlertasDePrueba) await DisplayAlert("LP667", "Error al procesar datos principales." + e.Message, AppIdioma.Entendido);
            }
        }

        /// <summary>
        /// Runs from the login button and from the password entry's Completed event. It checks
        /// connectivity first, then requires all three fields to be non-blank before any login work
        /// starts.
        /// </summary>
        public async void Iniciar(object sender, EventArgs e)
        {
            if (!await Utils.HayInternet())
            {
                await DisplayAlert(AppIdioma.ErrorConexion, AppIdioma.RequiereInternet, AppIdioma.Entendido);
                return;
            }

            if (!string.IsNullOrWhiteSpace(eInstitucion.Text) && !string.IsNullOrWhiteSpace(eUsuario.Text) && !string.IsNullOrWhiteSpace(eContrasena.Text))
            {
                // Trimmed values are written back to the entries because Operaciones and
                // CrearCuenta read them from there. For example, " ana " becomes "ana"; the
                // password is trimmed as well.
                eInstitucion.Text = eInstitucion.Text.Trim();
                eUsuario.Text = eUsuario.Text.Trim();
                eContrasena.Text = eContrasena.Text.Trim();
                // The loading overlay stays up until a HideLoading call in Operaciones or
                // CrearCuenta.
                UserDialogs.Instance.ShowLoading(AppIdioma.IniciandoSesion);
                await Task.Delay(100);
                VariablesGlobales.IdChat = "-10";
                // Operaciones is async void and is not awaited. Iniciar returns once Operaciones
                // reaches its first await, and the login continues in the background.
                Operaciones();
            }
            else
            {
                await DisplayAlert(AppIdioma.Atencion, AppIdioma.FavorLlenaDatos, AppIdioma.Entendido);
            }
        }

        //Metodo donde se llaman las Operaciones necesarias para iniciar la aplicacion
        async void Operaciones()
        {
            // Set when the token request fails and Seguridad reports the account as unlinked. It
            // triggers a second account creation further down.
            bool CuentaDesvinculada = false;
            ResLogin rL;
            try
            {
                // The institution is lowercased and the user is passed as typed. Ingresar returns
                // the result and writes its message into sMsgText.
                rL = VariablesGlobales.State.DatosGen.Ingresar(eInstitucion.Text.ToLower(), eUsuario.Text, eContrasena.Text, out sMsgText);
            }
            catch (Exception ali)
            {
                // Any exception from the local login is treated as an unknown account, which sends
                // the flow into remote account creation.
                rL = ResLogin.CuentaInexistente;
                if (HabilitarAlertasDePrueba) await DisplayAlert("LP378", "Error al ingresar en el archivo local " + ali.Message, AppIdioma.Entendido);
            }

            // This result means the credentials were rejected locally. Ingresar has already
            // filled sMsgText with the text shown to the user.
            if (rL == ResLogin.DatosIncorrectos)
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert(AppIdioma.Atencion, sMsgText, AppIdioma.Entendido);
            }
            else if ((rL == ResLogin.ErrorInesperado || rL == ResLogin.CuentaInexistente))
            {
                //* operaciones correctas
                try
                {
                    // Both ErrorInesperado and CuentaInexistente go to remote creation.
                    // CrearCuenta returns IngresoCorrecto on success and otherwise returns the
                    // value passed in.
                    if (HabilitarAlertasDePrueba) await DisplayAlert("LP395", "Inicia creación de cuenta...", AppIdioma.Entendido);
                    rL = await CrearCuenta(rL);
                    if (HabilitarAlertasDePrueba) await DisplayAlert("LP401", "Terminó la creación de cuenta...", AppIdioma.Entendido);
                }
                catch (Exception ex)
                {
                    // A thrown error during creation becomes ErrorInesperado, which skips every
                    // later success branch and ends in the final alert.
                    rL = ResLogin.ErrorInesperado;
                    UserDialogs.Instance.HideLoading();
                    if (HabilitarAlertasDePrueba) await DisplayAlert("LP408", "Error al crear cuenta. " + ex.Message, AppIdioma.Entendido);
                }

            }

            if (HabilitarAlertasDePrueba) await DisplayAlert("LP416", "Inician operaciones post ingreso...", AppIdioma.Entendido);

            // Only IngresoCorrecto continues. Every other result reaches the final else, so a
            // DatosIncorrectos result shows its own alert and then the generic one.
            if (rL == ResLogin.IngresoCorrecto)
            {
                // CuentaActual uses the same key format as the registered accounts, for example
                // "uni-ana". It is set before the lookups that later read the account by this key.
                VariablesGlobales.State.DatosGen.CuentaActual = eInstitucion.Text.ToLower() + "-" + eUsuario.Text;
                if (HabilitarAlertasDePrueba) await DisplayAlert("LP425", "Solicitando token de autorización.", AppIdioma.Entendido);

                try
                {
                    // Connectivity is checked again before each network stage; losing it hides the
                    // overlay and stops the login.
                    if (!await Utils.HayInternet())
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert(AppIdioma.ErrorConexion, AppIdioma.RequiereInternet, AppIdioma.Entendido);
                        return;
                    }
                    if (HabilitarAlertasDePrueba)
                    {
                        await DisplayAlert("LP442", "Cuenta actual " + VariablesGlobales.State.DatosGen.CuentaActual, AppIdioma.Entendido);
                        await DisplayAlert("LP443", "UID " + VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].UID, AppIdioma.Entendido);
                        await DisplayAlert("LP444", "Solicitando token de autorización.", AppIdioma.Entendido);
                    }

                    // First token request. If it fails, the account is checked for being unlinked
                    // before a second request is tried.
                    bool Obtuvotoken = await VariablesGlobales.State.DatosGen.ObtenTokenServer();
                    if (HabilitarAlertasDePrueba) await DisplayAlert("LP451", "Fin de ObtenTokenServer", AppIdioma.Entendido);

                    if (!Obtuvotoken)
                    {
                        string cuenta = eInstitucion.Text.ToLower() + "-" + eUsuario.Text;
                        // Reads IDPersona and UID from the registered account. If the key is
                        // missing, the dictionary throws and the outer catch shows the LP310
                        // authorization error.
                        if (Seguridad.CuentaDesvinculada(eInstitucion.Text.ToLower(), eUsuario.Text, VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].IDPersona, VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].UID))
                        {
                            if (HabilitarAlertasDePrueba) await DisplayAlert("LP460", "Se detectó que la cuenta está desvinculada.", AppIdioma.Entendido);
                            CuentaDesvinculada = true;
                        }
                        else
                        {
                            if (HabilitarAlertasDePrueba) await DisplayAlert("LP469", "Solicitando token de autorización (2do intento).", AppIdioma.Entendido);
                            // Second token attempt, made only for accounts that are still linked.
                            // A second failure ends the login with the authorization message.
                            if (!await VariablesGlobales.State.DatosGen.ObtenTokenServer())
                            {
                                UserDialogs.Instance.HideLoading();
                                sMsgText = AppIdioma.ConsultaDatosAnterioridad;
                                await DisplayAlert(AppIdioma.NoObtenerAutorizacion, sMsgText, AppIdioma.Entendido);
                                return;
                            }
                        }
                    }
                }
                catch
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert(AppIdioma.NoObtenerAutorizacion, "Ocurrió un erro al obtener autorización: LP310", AppIdioma.Entendido);
                    return;
                }

                if (HabilitarAlertasDePrueba) await DisplayAlert("LP497", "Control de ejecución linea 404", AppIdioma.Entendido);

                // An unlinked account is created again, and rL takes the result of that creation.
                if (CuentaDesvinculada)
                {
                    try
                    {
                        if (!await Utils.HayInternet())
                        {
                            UserDialogs.Instance.HideLoading();
                            await DisplayAlert(AppIdioma.ErrorConexion, AppIdioma.RequiereInternet, AppIdioma.Entendido);
                            return;
                        }
                        if (HabilitarAlertasDePrueba) await DisplayAlert("LP516", "Se crea la cuenta por que habia sido desvinculada.", AppIdioma.Entendido);
                        // Passing CuentaInexistente means a failed recreation returns that value.
                        // The success block below is then skipped, and the only alert is the one
                        // CrearCuenta showed.
                        rL = await CrearCuenta(ResLogin.CuentaInexistente);
                        if (HabilitarAlertasDePrueba) await DisplayAlert("LP522", "Termina la creación de cuenta que habia sido desvinculada.", AppIdioma.Entendido);
                    }
                    catch (Exception exc)
                    {
                        if (HabilitarAlertasDePrueba) await DisplayAlert("LP531", "Error al crear cuenta. " + exc.Message, AppIdioma.Entendido);
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert(AppIdioma.NoObtenerAutorizacion, "Ocurrió un erro al crear una cuenta previamente desvinculada.", AppIdioma.Entendido);
                        return;
                    }
                }

                if (HabilitarAlertasDePrueba) await DisplayAlert("LP543", "Control de ejecución linea 449", AppIdioma.Entendido);

                // Checked again because the recreation above may have replaced the result.
                if (rL == ResLogin.IngresoCorrecto)
                {
                    if (HabilitarAlertasDePrueba) await DisplayAlert("LP548", "Ingreso correcto", AppIdioma.Entendido);

                    try
                    {
                        if (!await Utils.HayInternet())
                        {
                            UserDialogs.Instance.HideLoading();
                            await DisplayAlert(AppIdioma.ErrorConexion, AppIdioma.RequiereInternet, AppIdioma.Entendido);
                            return;
                        }
                        if (HabilitarAlertasDePrueba) await DisplayAlert("LP562", "Antes de Validar Token Server", AppIdioma.Entendido);

                        string ct = "";
                        // Data is downloaded only when the token validates; if it does not, the
                        // flow still goes on to save and navigate.
                        if (await VariablesGlobales.State.DatosGen.ValidaTokenServer(ct))
                        {
                            if (HabilitarAlertasDePrueba) await DisplayAlert("LP570", "Inicia descarga de datos.", AppIdioma.Entendido);
                            await ServidorRecursos.DescargaDatosAsync(VariablesGlobales.State, TipoCuenta.Cuenta);
                        }
                    }
                    catch (Exception exd)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Ocurrió un error al descargar los datos.", exd.Message, AppIdioma.Entendido);
                        return;
                    }

                    // CuentaUltima makes the next normal login page fill in this account.
                    VariablesGlobales.State.DatosGen.CuentaUltima = eInstitucion.Text.ToLower() + "-" + eUsuario.Text;
                    // The remember switch is copied onto the current account's Recordar flag
                    // before the data is saved.
                    if (swRecordar.IsToggled == true)
                    {
                        VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Recordar = true;
                    }
                    else
                    {
                        VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Recordar = false;
                    }

                    bool tuvio = false;
                    try
                    {
                        if (HabilitarAlertasDePrueba) await DisplayAlert("LP601", "Guardando datos a disco...", AppIdioma.Entendido);
                        // Saves synchronously; the returned bool decides whether navigation
                        // happens.
                        tuvio = Utils.GuardaArchivoDatosPrincipalesSync(VariablesGlobales.State.DatosGen);
                        if (HabilitarAlertasDePrueba) await DisplayAlert("LP607", "Guardado de datos finalizado...", AppIdioma.Entendido);
                    }
                    catch(Exception exs)
                    {
                        tuvio = false;
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Error al guardar datos a disco. Código LP615. "+exs.Message, AppIdioma.Entendido);
                        return;
                    }

                    UserDialogs.Instance.HideLoading();

                    // Clears the door selection kept in Configuracion before entering the main
                    // page, so the main page starts with no door chosen.
                    Configuracion.PaginaAnteriorEscogida = null;
                    Configuracion.PuertaEscogidaID = "";
                    Configuracion.NombrePuertaEscogida = "";
                    Configuracion.PosPuertaEscogida = 0;
                    if (tuvio)
                    {
                        try
                        {
                            if (HabilitarAlertasDePrueba) await DisplayAlert("LP646", "Mostrar página principal.", AppIdioma.Entendido);

                            //AutenticacionDobleFactor
                            bool Mostrar = false;
                            // Builds the two-factor check parameters from the token payload's
                            // colegio and the current person's Id.
                            Dictionary<string, object> ValidarTFAparams = DatosCuentaHelper.ObtenParamsValidarTFA(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, VariablesGlobales.State.DatosActuales.Persona.Id, null, null).Result;
                            RecipienteGenerico<bool> resultado = await ServidorRecursos.TieneDobleFactorActivo(VariablesGlobales.State.DatosGen.TokenServer, ValidarTFAparams);
                            {
                                // The popup is shown only when the call reports no error and Data
                                // is true; any other answer goes straight to the main page.
                                if (resultado.SinError && resultado.Data)
                                    Mostrar = true;
                            }

                            if (Mostrar)
                            {
                                // Stores this page in App.LoginContext before pushing the
                                // DobleFactor popup.
                                App.LoginContext = this;
                                DobleFactor dobleFactor = new DobleFactor();
                                await PopupNavigation.Instance.PushAsync(dobleFactor);
                            }
                            else
                            {
                                ilm.ShowMainPage();
                            }
                            //fin AutenticacionDobleFactor
                        }
                        catch(Exception exp)
                        {
                            await DisplayAlert("Error", "No se pudo mostrar la página principal. Código LP653. "+exp.Message, AppIdioma.Entendido);
                        }
                    }
                    else
                    {
                        // A false save result leaves the user on the login page with no message.
                        UserDialogs.Instance.HideLoading();
                    }
                }
            }
            else
            {
                // Reached for any result other than IngresoCorrecto after the handling above.
                await DisplayAlert(AppIdioma.NoPudoGuardarCuenta, "No se pudo ingresar.", AppIdioma.Entendido);
            }
        }

        /// <summary>
        /// Registers the account on the server with the entered credentials and the push token. It
        /// returns IngresoCorrecto on success; otherwise it warns the user, clears the password and
        /// returns the result it received.
        /// </summary>
        async Task<ResLogin> CrearCuenta(ResLogin rL)
        {
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                // On iOS, the platform service's CheckIfSimulator runs before creation.
                var ps = DependencyService.Get<PlatformSpecificInterface>();
                ps.CheckIfSimulator();
            }

            // The push token from Configuracion is copied only when none is stored and
            // Configuracion.Token is not "". On UWP it is always overwritten.
            if (string.IsNullOrEmpty(VariablesGlobales.State.DatosGen.TokenPUSH) && Configuracion.Token != "")
            {
                VariablesGlobales.State.DatosGen.TokenPUSH = Configuracion.Token;
            }

            if (Device.RuntimePlatform.Equals("UWP"))
            {
                VariablesGlobales.State.DatosGen.TokenPUSH = Configuracion.Token;
            }

            // Item1 of the returned tuple reports success; Item2 is not read here.
            Tuple<bool, string> CuentaCreada = await Autenticacion.CrearCuenta(VariablesGlobales.State.DatosGen.TokenPUSH, VariablesGlobales.State, eInstitucion.Text.ToLower(), eUsuario.Text, eContrasena.Text, swRecordar.IsToggled);
            if (HabilitarAlertasDePrueba) await DisplayAlert("LP608", "Terminó el proceso de creación.", AppIdioma.Entendido);
            if (CuentaCreada.Item1)
            {
                rL = ResLogin.IngresoCorrecto;
            }
            else
            {
                // Hides the overlay because the caller may end without hiding it on this path.
                UserDialogs.Instance.HideLoading();
                sMsgText = "Datos de inicio de sesión incorrectos.";
                await DisplayAlert(AppIdioma.Atencion, sMsgText, "Verificar");
                eContrasena.Text = string.Empty;
            }

            return rL;
        }

        /// <summary>
        /// Toggles password masking and swaps the eye icon to match the new state.
        /// </summary>
        void HideShow_Contra(object sender, EventArgs e)
        {
            if (eContrasena.IsPassword == true)
            {
                eContrasena.IsPassword = false;
                imgContra.Source = ObtenerImagen(false);
            }
            else
            {
                eContrasena.IsPassword = true;
                imgContra.Source = ObtenerImagen(true);
            }
        }

        /// <summary>
        /// Returns the "show" icon while the text is masked and the "hide" icon while it is
        /// visible. UWP paths sit under Recursos, and unlisted platforms get "".
        /// </summary>
        public string ObtenerImagen(bool isPassword)
        {
            string imagen = "";
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    imagen = isPassword ? "showpass.png" : "hidepass.png";
                    break;
                case "iOS":
                    imagen = isPassword ? "showpass.png" : "hidepass.png";
                    break;
                case "UWP":
                    imagen = isPassword ? "Recursos/show.png" : "Recursos/hide.png";
                    break;
            }
            return imagen;
        }

        /// <summary>
        /// The Completed chain moves focus from institution to user to password; completing the
        /// password submits through Iniciar.
        /// </summary>
        private void eInstitucion_Completed(object sender, EventArgs e)
        {
            eUsuario.Focus();
        }

        private void eUsuario_Completed(object sender, EventArgs e)
        {
            eContrasena.Focus();
        }

        private void eContrasena_Completed(object sender, EventArgs e)
        {
            Iniciar(sender, e);
        }

        /// <summary>
        /// Replaces the toolbar with a single "Tema" item. Its icon is set for UWP and iOS and left
        /// null on other platforms.
        /// </summary>
        public void IconoCerrar()
        {
            string iconFile = null;
            ToolbarItems.Clear();
            iconFile = "done.png";
            string iconFile2 = null;
            switch (Device.RuntimePlatform)
            {
                case "UWP": iconFile2 = "Recursos/" + iconFile; break;
                case "iOS": iconFile2 = iconFile; break;
            }
            var tbiAtras = new ToolbarItem
            {
                Icon = iconFile2,
                Priority = 0,
                Text = "Tema",
                Order = ToolbarItemOrder.Primary
            };
            // Clear runs first, so this count is zero when the item is added.
            if (this.ToolbarItems.Count == 0)
            {
                this.ToolbarItems.Add(tbiAtras);
            }
        }

        /// <summary>
        /// Requests a server token through DatosGen and reports by alert whether a TokenServer is
        /// now present.
        /// </summary>
        public async void Obten_TokenIndirecto(object sender, EventArgs e)
        {
            try
            {
                await VariablesGlobales.State.DatosGen.ObtenTokenServer();
                if (VariablesGlobales.State.DatosGen.TokenServer != null)
                {
                    await DisplayAlert("LP853", "Se obtuvo el token.", "Entendido");
                }
            }
            catch (Exception et)
            {
                await DisplayAlert("LP858", "Error. " + et.Message, "Entendido");
            }

        }

        /// <summary>
        /// Gets a token from Seguridad and stores it in DatosGen only when one is returned.
        /// </summary>
        public async void Obten_TokenDirecto(object sender, EventArgs e)
        {

            try
            {
                Token tkn = await Seguridad.GetToken("YOUR_APP_ID", Application.Current.MainPage);
                if (tkn != null)
                {
                    VariablesGlobales.State.DatosGen.TokenServer = tkn;
                    await DisplayAlert("LP849", "Se obtuvo el token.", "Entendido");
                }
            }
            catch (Exception et)
            {
                await DisplayAlert("LP854", "Error. " + et.Message, "Entendido");
            }


        }


        /// <summary>
        /// Sets CuentaActual to a fixed key, then downloads data for it. An alert appears on
        /// success or on an exception; a false result shows nothing.
        /// </summary>
        public async void Obten_Datos(object sender, EventArgs e)
        {
            try
            {
                VariablesGlobales.State.DatosGen.CuentaActual = "demo-UsuarioPrueba";
                Tuple<bool, string> tlr = await ServidorRecursos.DescargaDatosAsync(VariablesGlobales.State, TipoCuenta.Cuenta);
                if (tlr.Item1)
                {
                    await DisplayAlert("LP887", "Exitoso" + tlr.Item2, "Entendido");
                }
            }
            catch (Exception et)
            {
                await DisplayAlert("LP888", "Error." + et.Message, "Entendido");
            }


        }


        /// <summary>
        /// From a normal login, pressing back closes the app through ICloseApplication. From the
        /// accounts list, it just navigates back. The base result is returned in both cases.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!DeMisCuentas)
            {
                MinimizarAplicacion();
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Resolves the platform close-application service from DependencyService and calls it.
        /// </summary>
        void MinimizarAplicacion()
        {
            var closer = DependencyService.Get<BrataLio.Core.Interfaces.ICloseApplication>();
            closer.closeApplication();
        }
    }
}
