/*
 * Sets up the application's shared state, display language, starting page and colour theme, and
 * carries a group of static fields across app suspension. The constructor fixes the culture,
 * installs the MyAppForm state into VariablesGlobales, applies the sign-out light theme through
 * CambiodeInterfaz, and then shows either the login page or the home page depending on destino.
 * OnSleep writes the static lists, coordinates, map flag and active tab names into
 * Application.Current.Properties, and OnResume reads them back under the same keys.
 * CambiodeInterfaz turns an account's Tema and TemaNocturno settings into active resource
 * dictionary entries, using CambioTemaPrincipal to fill the per-theme colour fields first.
 * VerificarHorario reports whether the local time falls outside the daily operating window.
 */
using Acr.UserDialogs;
using Plugin.DeviceInfo;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Settings;
using Rg.Plugins.Popup.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using BrataLio.Core;
using BrataLio.Core.Interfaces;
using BrataLio.Lenguaje;
using BrataLio.Service;
using BrataLio.UI;
using BrataLio.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio
{
    public partial class App : Application,ILoginManager
    {
        public static MenuTipoElemento ModuloAnterior;

        /// <summary>
        /// Set true in OnStart and OnResume and false in OnSleep; isInForeground exposes it to code
        /// holding the App instance.
        /// </summary>
        private bool mIsInForegroundMode;

        public static NavigationPage Navigator
        {
            get; internal set;
        }
        public static InicioPage Master
        {
            get; internal set;
        }

        public static LoginPage LoginContext
        {
            get; internal set;
        }

        #region COLORES

        /// <summary>
        /// Hex colour strings for the current palette, written by CambioTemaPrincipal or by the
        /// sign-out branch of CambiodeInterfaz. The light branches copy several of them into the
        /// resource dictionary, so they must be filled before those copies run.
        /// </summary>
        public static string Accent;
        public static string MenuBanner;
        public static string NotificacionActivada;
        public static string NotificacionNormal;
        public static string NavPrincipal;
        public static string CeldaFondoEsp;
        #endregion

        #region Configuraciones
        public static double ScreenHeight;
        public static double ScreenWidth;

      
        #endregion
        /// <summary>
        /// Last known coordinates; saved in OnSleep and restored in OnResume as doubles.
        /// </summary>
        public static double dLatitud;
        public static double dLongitud;
        public static EventHandler<PositionEventArgs> RecogerPositionEventHandler;

        /// <summary>
        /// A destino of 0 shows LoginPage. Any other value tries InicioPage and falls back to
        /// LoginPage if building it throws. A null elState is replaced by an empty MyAppForm.
        /// </summary>
        public App(int destino, MyAppForm elState)
        {
            InitializeComponent();
            // Any exception in the culture setup is swallowed. For example, an unknown
            // DisplayLanguage name makes the CultureInfo constructor throw, which leaves the
            // culture as it was, and construction continues.
            try
            {
                // A stored DisplayLanguage wins. It is applied to the AppIdioma culture and
                // mirrored into Properties under lengElegido.
                if (Configuracion.DisplayLanguage != null)
                {
                    AppIdioma.Culture = new CultureInfo(Configuracion.DisplayLanguage);
                    Current.Properties["lengElegido"] = Configuracion.DisplayLanguage;
                    CultureInfo ci = new CultureInfo(Configuracion.DisplayLanguage);

                }
                else
                {
                    // With no stored preference, both branches store and apply "es" whatever the
                    // device's two-letter language is. Writing DisplayLanguage means the next
                    // start takes the first branch.
                    if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es")
                    {
                        Configuracion.DisplayLanguage = "es";
                        AppIdioma.Culture = new CultureInfo("es");
                        CultureInfo ci = new CultureInfo("es");
                        Current.Properties["lengElegido"] = "es";

                    }
                    else
                    {
                        Configuracion.DisplayLanguage = "es";
                        AppIdioma.Culture = new CultureInfo("es");
                        CultureInfo ci = new CultureInfo("es");
                        Current.Properties["lengElegido"] = "es";
                    }
                }

            }
            catch
            {
            }

            // VariablesGlobales.State is never left null after this point.
            if (elState != null)
            {
                VariablesGlobales.State = elState;
            }
            else
            {
                VariablesGlobales.State = new MyAppForm();
            }
            // CerrarSesion true selects the default blue light palette whatever the account, so
            // every start begins from that theme. elState is passed as given, and on that path it
            // is only handed to the native ColorComponentes service.
            CambiodeInterfaz(elState, true);
            if (destino.Equals(0))
            {
                MainPage = new LoginPage(this, false);
            }
            else
            {
                // Any exception from building the home page or clearing the lists sends the user
                // to the login page instead.
                try
                {
                    MainPage = new InicioPage();

                    // The lists are created in OnStart, so the null checks cover the case where
                    // that has not yet happened. When present, they are emptied so the home page
                    // starts with no activated or muted entries.
                    if (lAlumnosActivados != null)
                    {
                        lAlumnosActivados.Clear();
                    }
                    if (lEntregarMute!= null)
                    {
                        lEntregarMute.Clear();
                    }
                }

                catch
                {
                    MainPage = new LoginPage(this, false);
                }
            }
        }

        /// <summary>
        /// lRecogerAlumnos is not among the values saved in OnSleep or restored in OnResume.
        /// </summary>
        public static List<string> lRecogerAlumnos { get; set; }
        public static List<AlumnoARecoger> lAlumnosActivados { get; set; }
        public static List<string> lEntregarMute { get; set; }

        /// <summary>
        /// Recomputed on every VerificarHorario call, so they hold the window of the most recent
        /// call.
        /// </summary>
        static DateTime HI;
        static DateTime HF;

        /// <summary>
        /// Carried across sleep under the RecogerATodos key.
        /// </summary>
        public static bool RecogerATodos { get; set; }
        public static bool bMapaActivado { get; set; }
        /// <summary>
        /// Active tab identifiers, both set to "btAlumnos" in OnStart and carried across sleep
        /// under TutPestanaActiva and GuarPestanaActiva.
        /// </summary>
        public static string stutPestanaActiva { get; set; }
        public static string sGuarPestanaActiva { get; set; }

        /// <summary>
        /// Created empty in OnStart and carried across sleep under PinesMem.
        /// </summary>
        public static List<CustomPin> PinesMemoria { get; set; }

        /// <summary>
        /// Returns true when the local time is outside the operating window and false inside it,
        /// and texto always receives a message naming the bounds. With the defaults 06:30 to 21:30:
        /// at 05:10 the time is below HI, so it returns true; at 12:00 neither test holds, so it
        /// returns false; at 22:00 the time is above HF, so it returns true. Both tests are strict,
        /// so exactly 06:30 or 21:30 counts as inside.
        /// </summary>
        public static bool VerificarHorario(out string texto)
        {
            bool value = false;
            // Replaced below once the bounds are known, so this first text is never returned.
            texto = "Esta opción está disponible dentro del Horario de Operación de Bratalio";


            TimeZoneInfo zonahoraria = System.TimeZoneInfo.Local;

             // DateTime.Now is already local, so ToLocalTime leaves the value unchanged.
             DateTime localTime = System.DateTime.Now.ToLocalTime();

            // The defaults are 06:30 and 21:30 today. They stay in use when no configuration is
            // loaded, or when a configured bound has a year of 2000 or earlier.
            HI = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 6, 30, 0);
            HF = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 21, 30, 0);

            if (Configuracion.ConfiguracionBSE != null)
            {
                DateTime HII = Configuracion.ConfiguracionBSE.OperacionInicio;
                // A year above 2000 marks a real configured value. A default DateTime (year 1)
                // keeps the default bound.
                if (Configuracion.ConfiguracionBSE.OperacionInicio.Year > 2000)
                {
                    // Only the configured time of day is used, placed on today's date. The date
                    // stored with OperacionInicio does not take part.
                    HI = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, HII.Hour, HII.Minute, HII.Second);
                }
                DateTime HFF = Configuracion.ConfiguracionBSE.OperacionFin;
                if (Configuracion.ConfiguracionBSE.OperacionFin.Year > 2000)
                {
                    // Same rule as the start: the configured time of day on today's date is what
                    // localTime is compared against.
                    HF = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, HFF.Hour, HFF.Minute, HFF.Second);
                }
            }

            // With the defaults, the message ends in "06:30 hrs a 21:30 hrs".
            texto = "Esta opción está disponible dentro del horario de operación de Bratalio " + HI.ToString("HH:mm")+" hrs a " + HF.ToString("HH:mm") + " hrs";
            
            // The check assumes HI is not later than HF. If a configured HF is earlier, say HI
            // 22:00 and HF 02:00, every time is either before HI or after HF, so the method
            // returns true all day.
            if (localTime < HI)
            {
                value = true;
            }

            if (localTime > HF)
            {
                value = true;
            }
            return value;
        }

        internal static bool estaenproceso;

        /// <summary>
        /// Replaces the root page with a new InicioPage. It does not clear the lists that the
        /// constructor's home-page path clears.
        /// </summary>
        public void ShowMainPage()
        {
            MainPage = new InicioPage();
        }



        public static MediaFile FotoTomada { get; set; }
        public static string FotoNormal { get; set; }
        public static string FotoMicro { get; set; }
        public static string sProcesoActual { get; set; }
        public static bool ActualizarFotoExterno { get; set; }

        /// <summary>
        /// Resets the session collections and tab names to fresh values on each start. OnResume,
        /// not OnStart, restores what OnSleep saved.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            bMapaActivado = false;

            // Marks the app as in the foreground, so isInForeground reports true from the first
            // start.
            mIsInForegroundMode = true;

            lAlumnosActivados = new List<AlumnoARecoger>();
            lEntregarMute = new List<string>();
            PinesMemoria = new List<CustomPin>();
            stutPestanaActiva = "btAlumnos";
            sGuarPestanaActiva = "btAlumnos";
        }

        /// <summary>
        /// Writes the static session values into Application.Current.Properties under fixed keys
        /// that OnResume reads back. A key renamed here must be renamed there too, or that value is
        /// silently not restored.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            mIsInForegroundMode = false;

            Current.Properties["RecogerATodos"] = RecogerATodos;
            Current.Properties["AlumnosActivados"] = lAlumnosActivados;
            Current.Properties["EntregarMute"] = lEntregarMute;
            Current.Properties["dLatitud"] = dLatitud;
            Current.Properties["dLongitud"] = dLongitud;
            Current.Properties["PinesMem"] = PinesMemoria;
            Current.Properties["MapaActivado"] = bMapaActivado;
            Current.Properties["TutPestanaActiva"] = stutPestanaActiva;
            Current.Properties["GuarPestanaActiva"] = sGuarPestanaActiva;
        }

        /// <summary>
        /// Each value is restored only if its key exists, so a resume without an earlier OnSleep
        /// keeps the current statics. The casts expect the same types OnSleep wrote. A null list is
        /// ignored so the existing list stays, while the other values are taken as stored.
        /// </summary>
        protected override void OnResume()
        {
            // Handle when your app resumes
            mIsInForegroundMode = true;

            if (Current.Properties.ContainsKey("RecogerATodos"))
            {
                RecogerATodos = (bool)Application.Current.Properties["RecogerATodos"];
            }
            if (Current.Properties.ContainsKey("AlumnosActivados"))
            {
                List < AlumnoARecoger > aLisAlumna = (List<AlumnoARecoger>)Current.Properties["AlumnosActivados"];
                if (aLisAlumna != null)
                {
                    lAlumnosActivados = aLisAlumna;
                }
            }
            if (Current.Properties.ContainsKey("EntregarMute"))
            {
                List<string> aLisMute = (List<string>)Current.Properties["EntregarMute"];
                if (aLisMute != null)
                {
                    lEntregarMute = aLisMute;
                }
            }
            // Unboxing to double needs the stored value to be a boxed double, which is what
            // OnSleep writes.
            if (Current.Properties.ContainsKey("dLatitud"))
            {
                dLatitud = (double)Current.Properties["dLatitud"];
            }
            if (Current.Properties.ContainsKey("dLongitud"))
            {
                dLongitud = (double)Current.Properties["dLongitud"];
            }
            if (Current.Properties.ContainsKey("PinesMem"))
            {
                List<CustomPin> aPines = (List<CustomPin>)Current.Properties["PinesMem"];
                if (aPines != null)
                {
                    PinesMemoria = aPines;
                }
            }
            if (Current.Properties.ContainsKey("MapaActivado"))
            {
                bMapaActivado = (bool)Current.Properties["MapaActivado"];
            }
            if (Current.Properties.ContainsKey("TutPestanaActiva"))
            {
                stutPestanaActiva = (string)Current.Properties["TutPestanaActiva"];
            }
            if (Current.Properties.ContainsKey("GuarPestanaActiva"))
            {
                sGuarPestanaActiva = (string)Current.Properties["GuarPestanaActiva"];
            }
        }
        #region Cambios Interfaz

        public bool isInForeground()
        {
            return mIsInForegroundMode;
        }
        //Establecer Tema
        public static void CambiodeInterfaz(MyAppForm State, bool CerrarSesion)
        {
            try
            {

                if (!CerrarSesion)
                {
                    // CuentaActual is used as the key into CuentasRegistradas, so it must name a
                    // registered account.
                    if (State.DatosGen.CuentaActual != null)
                    {
                        // Light path: CambioTemaPrincipal must run first because the assignments
                        // below copy its Accent, NavPrincipal, MenuBanner, NotificacionActivada
                        // and CeldaFondoEsp fields. Every other key is copied from its _Claro
                        // counterpart.
                        if (!State.DatosGen.CuentasRegistradas[State.DatosGen.CuentaActual].TemaNocturno)
                        {
                            CambioTemaPrincipal(State);
                            Application.Current.Resources["CeldaTitulo"] = Application.Current.Resources["CeldaTitulo_Claro"];
                            Application.Current.Resources["CeldaSubtitulo"] = Application.Current.Resources["CeldaSubtitulo_Claro"];
                            Application.Current.Resources["CeldaFecha"] = Application.Current.Resources["CeldaFecha_Claro"];
                            Application.Current.Resources["CeldaFondo"] = Application.Current.Resources["CeldaFondo_Claro"];
                            Application.Current.Resources["CeldaFondoDos"] = Application.Current.Resources["CeldaFondoDos_Claro"];
                            Application.Current.Resources["Accent"] = Accent;
                            Application.Current.Resources["AccentText"] = Application.Current.Resources["AccentText_Claro"];
                            Application.Current.Resources["NavPrincipal"] = NavPrincipal;
                            Application.Current.Resources["TabPrincipal"] = Application.Current.Resources["TabPrincipal_Claro"];
                            Application.Current.Resources["MenuUsuario"] = Application.Current.Resources["MenuUsuario_Claro"];
                            Application.Current.Resources["MenuTitulo"] = Application.Current.Resources["MenuTitulo_Claro"];
                            Application.Current.Resources["MenuSubtitulo"] = Application.Current.Resources["MenuSubtitulo_Claro"];
                            Application.Current.Resources["MenuLineaSeparador"] = Application.Current.Resources["MenuLineaSeparador_Claro"];
                            Application.Current.Resources["MenuBanner"] = MenuBanner;
                            Application.Current.Resources["PagTitulo"] = Application.Current.Resources["PagTitulo_Claro"];
                            Application.Current.Resources["PagSubtitulo"] = Application.Current.Resources["PagSubtitulo_Claro"];
                            Application.Current.Resources["FondoPrincipal"] = Application.Current.Resources["FondoPrincipal_Claro"];
                            Application.Current.Resources["FondoSecundario"] = Application.Current.Resources["FondoSecundario_Claro"];
                            Application.Current.Resources["NotificacionActivada"] = NotificacionActivada;
                            Application.Current.Resources["NotificacionNormal"] = NotificacionActivada;
                            Application.Current.Resources["UsuarioCuenta"] = Application.Current.Resources["UsuarioCuenta_Claro"];
                            Application.Current.Resources["CeldaFondoEsp"] = CeldaFondoEsp;
                            Application.Current.Resources["CeldaFechaMNL"] = Accent;
                            Application.Current.Resources["bgChat"] = Application.Current.Resources["bgChat_Claro"];
                            Application.Current.Resources["FondoBusqueda"] = Application.Current.Resources["FondoBusqueda_Claro"];

                            // The native restyle runs only on iOS and Android; elsewhere only the
                            // resource entries change. It receives false on every path except
                            // sign-out.
                            if (Device.RuntimePlatform.Equals(Device.iOS) || Device.RuntimePlatform.Equals(Device.Android))
                            {
                                DependencyService.Get<ColorComponentes>().CambiarColorComponentes(State, false);
                            }

                            // Every registered NavigationPage gets white bar text and a bar
                            // background parsed from the NavPrincipal entry set above, so
                            // navigation stacks that are already open follow the new theme.
                            if (VariablesGlobales.ListaPages != null)
                            {
                                foreach (KeyValuePair<int, NavigationPage> item in VariablesGlobales.ListaPages)
                                {
                                    item.Value.BarTextColor = Color.FromHex("#FFF");
                                    // On this path NavPrincipal holds a hex string, for example
                                    // "#db1779" for Tema 1, which Color.FromHex parses.
                                    item.Value.BarBackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());


                                    if (State.DatosGen.CuentasRegistradas[State.DatosGen.CuentaActual].TemaNocturno)
                                    {
                                         item.Value.BarBackgroundColor = Color.FromHex("#262626");
                                    }

              
                                }
                            }
                        }
                        else
                        {
                            // Night path: every key, including the palette keys, comes from its
                            // _Nocturno counterpart, so the account's Tema and the palette fields
                            // are not used. MensajeChatSaliente is set only on this path.
                            Application.Current.Resources["CeldaTitulo"] = Application.Current.Resources["CeldaTitulo_Nocturno"];
                            Application.Current.Resources["CeldaSubtitulo"] = Application.Current.Resources["CeldaSubtitulo_Nocturno"];
                            Application.Current.Resources["CeldaFecha"] = Application.Current.Resources["CeldaFecha_Nocturno"];
                            Application.Current.Resources["CeldaFondo"] = Application.Current.Resources["CeldaFondo_Nocturno"];
                            Application.Current.Resources["CeldaFondoDos"] = Application.Current.Resources["CeldaFondoDos_Nocturno"];
                            Application.Current.Resources["Accent"] = Application.Current.Resources["Accent_Nocturno"];
                            Application.Current.Resources["AccentText"] = Application.Current.Resources["AccentText_Nocturno"];
                            Application.Current.Resources["NavPrincipal"] = Application.Current.Resources["NavPrincipal_Nocturno"];
                            Application.Current.Resources["TabPrincipal"] = Application.Current.Resources["TabPrincipal_Nocturno"];
                            Application.Current.Resources["MenuUsuario"] = Application.Current.Resources["MenuUsuario_Nocturno"];
                            Application.Current.Resources["MenuTitulo"] = Application.Current.Resources["MenuTitulo_Nocturno"];
                            Application.Current.Resources["MenuSubtitulo"] = Application.Current.Resources["MenuSubtitulo_Nocturno"];
                            Application.Current.Resources["MenuLineaSeparador"] = Application.Current.Resources["MenuLineaSeparador_Nocturno"];
                            Application.Current.Resources["MenuBanner"] = Application.Current.Resources["MenuBanner_Nocturno"];
                            Application.Current.Resources["PagTitulo"] = Application.Current.Resources["PagTitulo_Nocturno"];
                            Application.Current.Resources["PagSubtitulo"] = Application.Current.Resources["PagSubtitulo_Nocturno"];
                            Application.Current.Resources["FondoPrincipal"] = Application.Current.Resources["FondoPrincipal_Nocturno"];
                            Application.Current.Resources["FondoSecundario"] = Application.Current.Resources["FondoSecundario_Nocturno"];
                            Application.Current.Resources["NotificacionActivada"] = Application.Current.Resources["NotificacionActivada_Nocturno"];
                            Application.Current.Resources["NotificacionNormal"] = Application.Current.Resources["NotificacionNormal_Nocturno"];
                            Application.Current.Resources["UsuarioCuenta"] = Application.Current.Resources["UsuarioCuenta_Nocturno"];
                            Application.Current.Resources["CeldaFondoEsp"] = Application.Current.Resources["CeldaFondoEsp_Nocturno"];
                            Application.Current.Resources["CeldaFechaMNL"] = Application.Current.Resources["CeldaFechaMNL_Nocturno"];
                            Application.Current.Resources["bgChat"] = Application.Current.Resources["bgChat_Nocturno"];
                            Application.Current.Resources["FondoBusqueda"] = Application.Current.Resources["FondoBusqueda_Nocturno"];
                            Application.Current.Resources["MensajeChatSaliente"] = Application.Current.Resources["MensajeChatSaliente_Nocturno"];


                            if (Device.RuntimePlatform.Equals(Device.iOS) || Device.RuntimePlatform.Equals(Device.Android))
                            {
                                DependencyService.Get<ColorComponentes>().CambiarColorComponentes(State, false);
                            }

                            if (VariablesGlobales.ListaPages != null)
                            {
                                foreach (KeyValuePair<int, NavigationPage> item in VariablesGlobales.ListaPages)
                                {
                                    item.Value.BarTextColor = Color.FromHex("#FFF");
                                    item.Value.BarBackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());


                                    // TemaNocturno is true on this path, so each bar ends with
                                    // background #262626, replacing the NavPrincipal colour set
                                    // just before.
                                    if (State.DatosGen.CuentasRegistradas[State.DatosGen.CuentaActual].TemaNocturno)
                                    {
                                         item.Value.BarBackgroundColor = Color.FromHex("#262626");
                                    }


                                }
                            }
                        }
                    }
                    else
                    {
                        // No current account: CambioTemaPrincipal takes its else branch and sets
                        // the default blue palette before it is copied. Unlike the account paths,
                        // ListaPages is not recoloured here.
                        CambioTemaPrincipal(State);
                        Application.Current.Resources["CeldaTitulo"] = Application.Current.Resources["CeldaTitulo_Claro"];
                        Application.Current.Resources["CeldaSubtitulo"] = Application.Current.Resources["CeldaSubtitulo_Claro"];
                        Application.Current.Resources["CeldaFecha"] = Application.Current.Resources["CeldaFecha_Claro"];
                        Application.Current.Resources["CeldaFondo"] = Application.Current.Resources["CeldaFondo_Claro"];
                        Application.Current.Resources["CeldaFondoDos"] = Application.Current.Resources["CeldaFondoDos_Claro"];
                        Application.Current.Resources["Accent"] = Accent;
                        Application.Current.Resources["AccentText"] = Application.Current.Resources["AccentText_Claro"];
                        Application.Current.Resources["NavPrincipal"] = NavPrincipal;
                        Application.Current.Resources["TabPrincipal"] = Application.Current.Resources["TabPrincipal_Claro"];
                        Application.Current.Resources["MenuUsuario"] = Application.Current.Resources["MenuUsuario_Claro"];
                        Application.Current.Resources["MenuTitulo"] = Application.Current.Resources["MenuTitulo_Claro"];
                        Application.Current.Resources["MenuSubtitulo"] = Application.Current.Resources["MenuSubtitulo_Claro"];
                        Application.Current.Resources["MenuLineaSeparador"] = Application.Current.Resources["MenuLineaSeparador_Claro"];
                        Application.Current.Resources["MenuBanner"] = MenuBanner;
                        Application.Current.Resources["PagTitulo"] = Application.Current.Resources["PagTitulo_Claro"];
                        Application.Current.Resources["PagSubtitulo"] = Application.Current.Resources["PagSubtitulo_Claro"];
                        Application.Current.Resources["FondoPrincipal"] = Application.Current.Resources["FondoPrincipal_Claro"];
                        Application.Current.Resources["FondoSecundario"] = Application.Current.Resources["FondoSecundario_Claro"];
                        Application.Current.Resources["NotificacionActivada"] = NotificacionActivada;
                        Application.Current.Resources["NotificacionNormal"] = NotificacionActivada;
                        Application.Current.Resources["UsuarioCuenta"] = Application.Current.Resources["UsuarioCuenta_Claro"];
                        Application.Current.Resources["CeldaFondoEsp"] = CeldaFondoEsp;
                        Application.Current.Resources["CeldaFechaMNL"] = Accent;
                        Application.Current.Resources["bgChat"] = Application.Current.Resources["bgChat_Claro"];
                        Application.Current.Resources["FondoBusqueda"] = Application.Current.Resources["FondoBusqueda_Claro"];

                        if (Device.RuntimePlatform.Equals(Device.iOS) || Device.RuntimePlatform.Equals(Device.Android))
                        {
                            DependencyService.Get<ColorComponentes>().CambiarColorComponentes(State, false);
                        }
                    }

                }
                else
                {

                    // Sign-out path: the native service receives true, and the palette fields are
                    // reset to the Tema 0 blues before the light resources are copied. ListaPages
                    // is left unchanged.
                    if (Device.RuntimePlatform.Equals(Device.iOS) || Device.RuntimePlatform.Equals(Device.Android))
                    {
                        DependencyService.Get<ColorComponentes>().CambiarColorComponentes(State, true);
                    }

                    NavPrincipal = "#3787c3";
                    MenuBanner = "#3787c3";
                    Accent = "#96b4db";
                    NotificacionActivada = "#3e9ce0";
                    NotificacionNormal = "#96b4db";
                    CeldaFondoEsp = "#96b4db";

                    Application.Current.Resources["CeldaTitulo"] = Application.Current.Resources["CeldaTitulo_Claro"];
                    Application.Current.Resources["CeldaSubtitulo"] = Application.Current.Resources["CeldaSubtitulo_Claro"];
                    Application.Current.Resources["CeldaFecha"] = Application.Current.Resources["CeldaFecha_Claro"];
                    Application.Current.Resources["CeldaFondo"] = Application.Current.Resources["CeldaFondo_Claro"];
                    Application.Current.Resources["CeldaFondoDos"] = Application.Current.Resources["CeldaFondoDos_Claro"];
                    Application.Current.Resources["Accent"] = Accent;
                    Application.Current.Resources["AccentText"] = Application.Current.Resources["AccentText_Claro"];
                    Application.Current.Resources["NavPrincipal"] = NavPrincipal;
                    Application.Current.Resources["TabPrincipal"] = Application.Current.Resources["TabPrincipal_Claro"];
                    Application.Current.Resources["MenuUsuario"] = Application.Current.Resources["MenuUsuario_Claro"];
                    Application.Current.Resources["MenuTitulo"] = Application.Current.Resources["MenuTitulo_Claro"];
                    Application.Current.Resources["MenuSubtitulo"] = Application.Current.Resources["MenuSubtitulo_Claro"];
                    Application.Current.Resources["MenuLineaSeparador"] = Application.Current.Resources["MenuLineaSeparador_Claro"];
                    Application.Current.Resources["MenuBanner"] = MenuBanner;
                    Application.Current.Resources["PagTitulo"] = Application.Current.Resources["PagTitulo_Claro"];
                    Application.Current.Resources["PagSubtitulo"] = Application.Current.Resources["PagSubtitulo_Claro"];
                    Application.Current.Resources["FondoPrincipal"] = Application.Current.Resources["FondoPrincipal_Claro"];
                    Application.Current.Resources["FondoSecundario"] = Application.Current.Resources["FondoSecundario_Claro"];
                    Application.Current.Resources["NotificacionActivada"] = NotificacionActivada;
                    Application.Current.Resources["NotificacionNormal"] = NotificacionActivada;
                    Application.Current.Resources["UsuarioCuenta"] = Application.Current.Resources["UsuarioCuenta_Claro"];
                    Application.Current.Resources["CeldaFondoEsp"] = CeldaFondoEsp;
                    Application.Current.Resources["CeldaFechaMNL"] = Accent;
                    Application.Current.Resources["bgChat"] = Application.Current.Resources["bgChat_Claro"];
                    Application.Current.Resources["FondoBusqueda"] = Application.Current.Resources["FondoBusqueda_Claro"];


                    
                    }
            }
            catch { }




        }

         /// <summary>
         /// Maps an account's Tema to the same Accent colour that CambioTemaPrincipal uses for it,
         /// without changing any shared field. Example: Tema 2 gives "#BFD293", and any value
         /// outside 0 to 5 reaches default and returns the initial "#96b4db".
         /// </summary>
         public static string ObtenerColorCuentas(MyAppForm mState, string cuenta)
        {
            string color = "#96b4db";
            switch (mState.DatosGen.CuentasRegistradas[cuenta].Tema)
            {
                case 0:
                    color = "#96b4db";
                    break;
                case 1:
                    color = "#E98DB0";
                    break;
                case 2:
                    color = "#BFD293";
                    break;
                case 3:
                    color = "#FFC107";
                    break;
                case 4:
                    color = "#E6DC64";
                    break;
                case 5:
                    color = "#85CFEB";
                    break;
                default:
                    break;
            }
            return color;
        }

        /// <summary>
        /// Fills the six palette fields from the current account's Tema, or with the Tema 0 blues
        /// when no account is current. In every case NavPrincipal equals MenuBanner,
        /// NotificacionActivada is "#3e9ce0", and NotificacionNormal and CeldaFondoEsp equal
        /// Accent. A Tema outside 0 to 5 leaves all six fields as they were before the call.
        /// </summary>
        public static void CambioTemaPrincipal(MyAppForm State)
        {
            // The if has no braces: the whole switch is its body, and the else below pairs with
            // this if.
            if(State.DatosGen.CuentaActual != null)
            switch (State.DatosGen.CuentasRegistradas[State.DatosGen.CuentaActual].Tema)
            {
                case 0:
                    NavPrincipal = "#3787c3";
                    MenuBanner = "#3787c3";
                    Accent = "#96b4db";
                    NotificacionActivada = "#3e9ce0";
                    NotificacionNormal = "#96b4db";
                    CeldaFondoEsp = "#96b4db";
                    break;
                case 1:
                    NavPrincipal = "#db1779";
                    MenuBanner = "#db1779";
                    Accent = "#E98DB0";
                    NotificacionActivada = "#3e9ce0";
                    NotificacionNormal = "#E98DB0";
                    CeldaFondoEsp = "#E98DB0";
                    break;
                case 2:
                    NavPrincipal = "#92B547";
                    MenuBanner = "#92B547";
                    Accent = "#BFD293";
                    NotificacionActivada = "#3e9ce0";
                    NotificacionNormal = "#BFD293";
                    CeldaFondoEsp = "#BFD293";
                    break;
                case 3:
                    NavPrincipal = "#F29400";
                    MenuBanner = "#F29400";
                    Accent = "#FFC107";
                    NotificacionActivada = "#3e9ce0";
                    NotificacionNormal = "#FFC107";
                    CeldaFondoEsp = "#FFC107";
                    break;
                case 4:
                    NavPrincipal = "#E0D52E";
                    MenuBanner = "#E0D52E";
                    Accent = "#E6DC64";
                    NotificacionActivada = "#3e9ce0";
                    NotificacionNormal = "#E6DC64";
                    CeldaFondoEsp = "#E6DC64";
                    break;
                case 5:
                    NavPrincipal = "#54C2E6";
                    MenuBanner = "#54C2E6";
                    Accent = "#85CFEB";
                    NotificacionActivada = "#3e9ce0";
                    NotificacionNormal = "#85CFEB";
                    CeldaFondoEsp = "#85CFEB";
                    break;

                default:
                    break;
            }
            else
            {
                NavPrincipal = "#3787c3";
                MenuBanner = "#3787c3";
                Accent = "#96b4db";
                NotificacionActivada = "#3e9ce0";
                NotificacionNormal = "#96b4db";
                CeldaFondoEsp = "#96b4db";
            }

        }
        
        #endregion
    }
}
