/*
 * Builds the app's side menu and checks acceptance of the terms and conditions. The constructor
 * loads configuration, picks platform-specific icon paths and fills the ListView from the user's
 * roles and configuration flags. It then checks whether the terms must be accepted and queues the
 * binding of name, portal, photo, banner and font size. Choosing an entry closes the drawer and,
 * if the entry is neither a section header nor the module already open (App.ModuloAnterior), asks
 * the root InicioPage to navigate there. Shared state comes from VariablesGlobales.State,
 * Service.Configuracion.ConfiguracionBSE and static members of App. Logging out clears the current
 * account's remember flag, saves the main data file and shows a modal login page.
 */
using Acr.UserDialogs;
using InteractiveAlert;
using Plugin.Geolocator;
using ResourceAPI.Entidades;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BrataLio.Core;
using BrataLio.Core.Interfaces;
using BrataLio.Lenguaje;
using BrataLio.Service;
using BrataLio.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Set to a placeholder in OnAppearing, then replaced by MuestraDatosPersonales with the
        /// portal name when account data holds one.
        /// </summary>
        public string NombreColegio;
        /// <summary>
        /// Set to a placeholder in OnAppearing, then replaced by the person's full name when
        /// VariablesGlobales.State.DatosActuales.Persona is present.
        /// </summary>
        public string NombrePersona;
        /// <summary>
        /// Built by CreaMenu and used as the ListView's ItemsSource; its Count sets the list height
        /// in ListView_SizeChanged.
        /// </summary>
        List<OpcionesDelMenu> menuItems;
        bool PrimeraApertura;
        /// <summary>
        /// CreaMenu reads these icon paths by position, so the order matters: for example index 6
        /// is the questionnaire icon and index 12 the attendance icon. The UWP array keeps the same
        /// order with a "Recursos/" prefix.
        /// </summary>
        string[] imagenes;
        /// <summary>
        /// Assigned in CreaMenu by looking up the ListView named "ListViewMenu".
        /// </summary>
        ListView lv;
        public string RutaFoto;
        public string RutaBanner;
        /// <summary>
        /// Font size for every menu entry, chosen per platform in CreaMenu; stays null on any
        /// platform other than Android, iOS or UWP.
        /// </summary>
        string sizeLetra;
        /// <summary>
        /// Font size passed to the page through the key6 binding value, chosen per platform in the
        /// constructor.
        /// </summary>
        string SizeLetraN;
        bool EnDesarrollo;
        /// <summary>
        /// Holds the terms dialog configuration while the dialog is pending on Android or iOS.
        /// SalirApp and AbrirUrl set it back to null, and MenuPage_LayoutChanged treats a non-null
        /// value as an unanswered dialog.
        /// </summary>
        InteractiveAlert.InteractiveAlertConfig IACTerminos;
        DateTime HI;
        DateTime HF;
        /// <summary>
        /// Reads the application's current main page at each access; the "as" cast yields null
        /// whenever the main page is not an InicioPage.
        /// </summary>
        InicioPage RootPage
        {
            get
            {
                return Xamarin.Forms.Application.Current.MainPage as InicioPage;
            }
        }
        /// <summary>
        /// Gates the Familiar, Salida de grupo, Recibir personas and Entregar entries in CreaMenu;
        /// it starts true and nothing in this class changes it.
        /// </summary>
        bool HabilitarModulos = true;
        public MenuPage()
        {
            // Has to run before CreaMenu, which reads ListViewMenu from the XAML.
            this.InitializeComponent();
            PrimeraApertura = true;
            // Runs before CreaMenu and AceptoTerminosCondiciones, which read the configuration
            // flags.
            Core.Utils.CargarConfiguracionBSE();
            // Starting from Bienvenido means the first tap on any real entry always counts as a
            // module change in the ItemSelected handler.
            App.ModuloAnterior = MenuTipoElemento.Bienvenido;
            imagenes = new string[] { "cuentas.png", "preferencias.png", "recoger.png", "entregar.png", "salir.png", "info.png", "cuestionario.png", "recibirpersonas.png", "visitantes.png", "salidagrupo.png", "historialentrada.png", "misdatos.png", "asistencia.png" };
            // On UWP the icons live in the Recursos folder, so the array is replaced by prefixed
            // paths with the same order.
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                imagenes = new string[] { "Recursos/cuentas.png", "Recursos/preferencias.png", "Recursos/recoger.png", "Recursos/entregar.png", "Recursos/salir.png", "Recursos/info.png", "Recursos/cuestionario.png", "Recursos/recibirpersonas.png", "Recursos/visitantes.png", "Recursos/salidagrupo.png", "Recursos/historialentrada.png", "Recursos/misdatos.png", "Recursos/asistencia.png" };
            }

            // CreaMenu is async void and awaits role checks, so the constructor goes on before the
            // list is filled. The entries appear once those awaits complete.
            CreaMenu();

            //Verificar Aceptacion de terminos y condiciones si está la opción en el BSE
            AceptoTerminosCondiciones();
            //Compatibilidad hacia atras, la foto podria no existir
            RutaFoto = Core.Utils.ObtenRutaArchivoSync("Foto.jpg", VariablesGlobales.State.DatosGen.CuentaActual);
            // The banner path has no fallback, so it stays null when no Banner.png exists for the
            // current account.
            RutaBanner = Core.Utils.ObtenRutaArchivoSync("Banner.png", VariablesGlobales.State.DatosGen.CuentaActual);
            // With no stored photo for this account, a bundled default image is used; UWP again
            // needs the Recursos prefix.
            if (RutaFoto == null)
            {
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    RutaFoto = "Recursos/usuario.png";
                }
                else
                {
                    RutaFoto = "usuario.png";
                }
            }

            // Only Android, iOS and UWP get a value here; any other platform leaves SizeLetraN
            // null.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    SizeLetraN = "14";
                    break;
                case Device.iOS:
                    SizeLetraN = "16";
                    break;
                case Device.UWP:
                    SizeLetraN = "16";
                    break;
            }
            // Queued to the main thread, so the binding is set after the constructor has returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                BindingDatos();
            });
        }
        /// <summary>
        /// Waits ten seconds, then closes the app if the terms dialog is still pending. That means
        /// IACTerminos is still non-null because no button has run, and the configuration still
        /// marks the terms as required and not accepted. If no ICloseApplication implementation is
        /// registered it just returns, and exceptions are swallowed.
        /// </summary>
        private async void MenuPage_LayoutChanged(object sender, EventArgs e)
        {
            await Task.Delay(10000);
            if (IACTerminos != null)
            {
                if (Service.Configuracion.ConfiguracionBSE != null && Service.Configuracion.ConfiguracionBSE.ActivarAceptacionTerminos == true)
                {
                    try
                    {
                        if (Service.Configuracion.ConfiguracionBSE.TerminosAceptados == false)
                        {
                            ICloseApplication closer = DependencyService.Get<ICloseApplication>();
                            if (closer == null)
                            {
                                return;
                            }
                            closer.closeApplication();
                        }
                    }
                    catch (Exception exc)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Binds an anonymous object whose key1 to key6 values are read by the XAML. key1 joins
        /// first name and both surnames with single spaces, e.g. "Ana", "López", "Ruiz" give "Ana
        /// López Ruiz". When DatosActuales is null the binding context is left as it was.
        /// </summary>
        private async void BindingDatos()
        {
            if (VariablesGlobales.State.DatosActuales != null)
            {
                this.BindingContext = new
                {
                    key1 = VariablesGlobales.State.DatosActuales.Persona.Nombre + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno,
                    key2 = VariablesGlobales.State.DatosActuales.PortalNombre,
                    key3 = RutaFoto,
                    key4 = RutaBanner,
                    key5 = this.ElMenu,
                    key6 = this.SizeLetraN
                };
            }
        }
        /// <summary>
        /// Runs its body on the main thread and acts only when the configuration exists, requires
        /// acceptance and reports the terms as not accepted. Every path offered to the user ends in
        /// a request to close the app, either at once or through a button action. Any exception
        /// inside is ignored.
        /// </summary>
        public async void AceptoTerminosCondiciones()
        {
            //Verificar Aceptacion de terminos y condiciones si está la opción en el BSE
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Service.Configuracion.ConfiguracionBSE != null && Service.Configuracion.ConfiguracionBSE.ActivarAceptacionTerminos == true)
                {
                    try
                    {
                        if (Service.Configuracion.ConfiguracionBSE.TerminosAceptados == false)
                        {
                            if (Device.RuntimePlatform.Equals("UWP"))
                            {
                                // DisplayAlert returns true for the accept button ("Salir") and
                                // false for the cancel button, which here is the terms option.
                                bool response = await DisplayAlert("Atención", "Para utilizar la aplicación debe aceptar los términos y condiciones más recientes.", "Salir", "Términos y Condiciones");
                                // The close request is made before the answer is examined, so the
                                // app is asked to close whichever button was chosen. The terms
                                // page is opened only for the false answer.
                                DependencyService.Get<ICloseApplication>()?.closeApplication();
                                if (response == false)
                                {
                                    try
                                    {
                                        await Xamarin.Essentials.Launcher.OpenAsync(Service.Configuracion.ConfiguracionBSE.URLAceptacion);
                                    }
                                    catch (Exception exc)
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // Android and iOS use a non-cancellable InteractiveAlert dialog
                                // instead, so the user must pick one of its two buttons.
                                IACTerminos = new InteractiveAlert.InteractiveAlertConfig();
                                IACTerminos.Style = InteractiveAlertStyle.StyleDialog;
                                // Only iOS sets a title on the dialog.
                                if (Device.RuntimePlatform.Equals("iOS"))
                                {
                                    IACTerminos.Title = "Atención";
                                }
                                IACTerminos.IsCancellable = false;
                                IACTerminos.Message = "Para utilizar la aplicación debe aceptar los términos y condiciones más recientes.";
                                // On iOS "Salir" sits in the cancel slot and the terms button in
                                // the OK slot; other platforms swap them. Each button keeps its
                                // own action either way.
                                if (Device.RuntimePlatform.Equals("iOS"))
                                {
                                    IACTerminos.CancelButton = new InteractiveAlert.InteractiveActionButton()
                                    {
                                        Title = "Salir",
                                        Action = SalirApp
                                    };
                                    IACTerminos.OkButton = new InteractiveAlert.InteractiveActionButton()
                                    {
                                        Title = "Términos y Condiciones",
                                        Action = AbrirUrl
                                    };
                                }
                                else
                                {
                                    IACTerminos.CancelButton = new InteractiveAlert.InteractiveActionButton()
                                    {
                                        Title = "Términos y Condiciones",
                                        Action = AbrirUrl
                                    };
                                    IACTerminos.OkButton = new InteractiveAlert.InteractiveActionButton()
                                    {
                                        Title = "Salir",
                                        Action = SalirApp
                                    };
                                }

                                // Showing the dialog does not wait for an answer; the work is done
                                // later by SalirApp or AbrirUrl when a button is tapped.
                                InteractiveAlert.InteractiveAlerts.Instance.ShowAlert(IACTerminos);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                    }
                }
            });
        }
        /// <summary>
        /// Its signature matches a System.Timers.Timer Elapsed handler, and it asks the platform
        /// service to close the app when that service is registered.
        /// </summary>
        void VerificarAlerta(object sender, System.Timers.ElapsedEventArgs e)
        {
            ICloseApplication closer = DependencyService.Get<ICloseApplication>();
            closer?.closeApplication();
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Clearing IACTerminos first marks the terms dialog as answered for
        /// MenuPage_LayoutChanged. The close is requested only if an ICloseApplication
        /// implementation is registered.
        /// </summary>
        private void SalirApp()
        {
            IACTerminos = null;
            ICloseApplication closer = DependencyService.Get<ICloseApplication>();
            closer?.closeApplication();
        }
        /// <summary>
        /// The order differs per platform. Android requests the close before launching the URL with
        /// the system launcher. iOS opens the URL in an external browser and requests the close
        /// afterwards. On any other platform only IACTerminos is cleared. Any failure, such as a
        /// missing configuration or URL, is swallowed.
        /// </summary>
        private async void AbrirUrl()
        {
            try
            {
                IACTerminos = null;
                ICloseApplication closer = DependencyService.Get<ICloseApplication>();
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    closer?.closeApplication();
                    await Xamarin.Essentials.Launcher.OpenAsync(Service.Configuracion.ConfiguracionBSE.URLAceptacion);
                }
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    await Xamarin.Essentials.Browser.OpenAsync(Service.Configuracion.ConfiguracionBSE.URLAceptacion, new BrowserLaunchOptions()
                    {
                        LaunchMode = BrowserLaunchMode.External,
                        TitleMode = BrowserTitleMode.Show,
                    }
                    );
                    closer?.closeApplication();
                }
            }
            catch (Exception exc)
            {

            }
        }
        /// <summary>
        /// Awaits the role and student checks, then rebuilds menuItems in a fixed order. The order
        /// is the Ingreso header, the questionnaire, the entry history, then the Familiar, Profesor
        /// and Guardia sections, then the Mis cuentas section. Headers use MenuTipoElemento.SinUso
        /// with the body hidden and the heading shown, so taps on them never navigate. For example,
        /// a teacher who is not a student, guard or family member gets 12 entries: Ingreso,
        /// Cuestionario, Historial, Profesor, Asistencia, Salida, Mis cuentas, Cuentas, Mis datos,
        /// Preferencias, Cerrar sesión and Acerca de.
        /// </summary>
        public async void CreaMenu()
        {
            bool EsDocente = await Core.Utils.TieneRol("Docente", VariablesGlobales.State.DatosGen);
            bool EsAlumno = await Core.Utils.TieneRol("Alumno", VariablesGlobales.State.DatosGen);
            bool EsDirectivo = await Core.Utils.TieneRol("Directivo", VariablesGlobales.State.DatosGen);
            bool EsGuardia = await Core.Utils.TieneRol("Guardia de entrega", VariablesGlobales.State.DatosGen);
            bool TieneAlunmos = false;
            // Without loaded account data, TieneAlunmos stays false and the Familiar section is
            // left out.
            if (VariablesGlobales.State.DatosActuales != null)
            {
                TieneAlunmos = await Core.Utils.ListNotNullorEmpty<AlumnoRecoger>(VariablesGlobales.State.DatosActuales.Alumnos);
            }
            lv = this.FindByName<ListView>("ListViewMenu");
            // Same per-platform sizes as SizeLetraN in the constructor; any other platform leaves
            // sizeLetra null.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    sizeLetra = "14";
                    break;
                case Device.iOS:
                    sizeLetra = "16";
                    break;
                case Device.UWP:
                    sizeLetra = "16";
                    break;
            }
            menuItems = new List<OpcionesDelMenu>();

            menuItems.Add(new OpcionesDelMenu
            {
                Id = MenuTipoElemento.SinUso,
                Title = "Ingreso",
                IconSource = "",
                NombrePagina = "titulo",
                CuerpoVisible = "false",
                Encabezado = "Ingreso",
                EncabezadoVisible = "true",
                BoxViewVisible = "false",
                MiFontSizeC = sizeLetra,
                MiFontSizeE = sizeLetra
            });
            // The questionnaire is shown by default and hidden only for a student when the
            // configuration says only the tutor answers student questionnaires. With no
            // configuration loaded it is shown.
            bool HabilitarOpc = true;
            if (EsAlumno && Service.Configuracion.ConfiguracionBSE != null)
            {
                HabilitarOpc = !Service.Configuracion.ConfiguracionBSE.SoloTutorRespondeCuestionarioAlumno;
            }
            if (HabilitarOpc)
            {
                menuItems.Add(new OpcionesDelMenu
                {
                    Id = MenuTipoElemento.Cuestionario,
                    Title = "Cuestionario preingreso",
                    IconSource = imagenes[6],
                    NombrePagina = "recoger",
                    CuerpoVisible = "true",
                    Encabezado = "Test preingreso",
                    EncabezadoVisible = "false",
                    BoxViewVisible = "false",
                    MiFontSizeC = sizeLetra,
                    MiFontSizeE = sizeLetra
                });
            }
            menuItems.Add(new OpcionesDelMenu
            {
                Id = MenuTipoElemento.HistorialEntrada,
                Title = "Historial de entrada",
                IconSource = imagenes[10],
                NombrePagina = "recoger",
                CuerpoVisible = "true",
                Encabezado = "Historial de entrada",
                EncabezadoVisible = "false",
                BoxViewVisible = "false",
                MiFontSizeC = sizeLetra,
                MiFontSizeE = sizeLetra
            });

            // The Familiar section, with its header and pickup entry, needs both students on the
            // account and HabilitarModulos.
            if (TieneAlunmos && HabilitarModulos)
            {
                menuItems.Add(new OpcionesDelMenu
                {
                    Id = MenuTipoElemento.SinUso,
                    Title = "Familiar",
                    IconSource = "",
                    NombrePagina = "titulo",
                    CuerpoVisible = "false",
                    Encabezado = "Familiar",
                    EncabezadoVisible = "true",
                    BoxViewVisible = "false",
                    MiFontSizeC = sizeLetra,
                    MiFontSizeE = sizeLetra
                });
                menuItems.Add(new OpcionesDelMenu
                {
                    Id = MenuTipoElemento.Recoger,
                    Title = AppIdioma.RecogerAlumnos,
                    IconSource = imagenes[2],
                    NombrePagina = "recoger",
                    CuerpoVisible = "true",
                    Encabezado = "Comunidad",
                    EncabezadoVisible = "false",
                    BoxViewVisible = "false",
                    MiFontSizeC = sizeLetra,
                    MiFontSizeE = sizeLetra
                });
            }
            // For teachers, the header and Asistencia are always added, while Salida de grupo also
            // depends on HabilitarModulos.
            if (EsDocente)
            {
                menuItems.Add(new OpcionesDelMenu
                {
                    Id = MenuTipoElemento.SinUso,
                    Title = "Profesor",
                    IconSource = "",
                    NombrePagina = "titulo",
                    CuerpoVisible = "false",
                    Encabezado = "Profesor",
                    EncabezadoVisible = "true",
                    BoxViewVisible = "false",
                    MiFontSizeC = sizeLetra,
                    MiFontSizeE = sizeLetra
                });
                menuItems.Add(new OpcionesDelMenu
                {
                    Id = MenuTipoElemento.Asistencia,
                    Title = "Asistencia",
                    IconSource = imagenes[12],
                    NombrePagina = "asistencia",
                    CuerpoVisible = "true",
                    Encabezado = "Comunidad",
                    EncabezadoVisible = "false",
                    BoxViewVisible = "false",
                    MiFontSizeC = sizeLetra,
                    MiFontSizeE = sizeLetra
                });
                if (HabilitarModulos)
                {
                    menuItems.Add(new OpcionesDelMenu
                    {
                        Id = MenuTipoElemento.Salida,
                        Title = "Salida de grupo",
                        IconSource = imagenes[9],
                        NombrePagina = "salida",
                        CuerpoVisible = "true",
                        Encabezado = "Comunidad",
                        EncabezadoVisible = "false",
                        BoxViewVisible = "false",
                        MiFontSizeC = sizeLetra,
                        MiFontSizeE = sizeLetra
                    });
                }
            }
            // For guards, the header comes first and Recibir personas follows only when
            // HabilitarModulos is set.
            if (EsGuardia)
            {
                menuItems.Add(new OpcionesDelMenu
                {
                    Id = MenuTipoElemento.SinUso,
                    Title = "Guardia",
                    IconSource = "",
                    NombrePagina = "titulo",
                    CuerpoVisible = "false",
                    Encabezado = "Guardia",
                    EncabezadoVisible = "true",
                    BoxViewVisible = "false",
                    MiFontSizeC = sizeLetra,
                    MiFontSizeE = sizeLetra
                });
                if (HabilitarModulos)
                {
                    menuItems.Add(new OpcionesDelMenu
                    {
                        Id = MenuTipoElemento.Recibir,
                        Title = "Recibir personas",
                        IconSource = imagenes[7],
                        NombrePagina = "recibir",
                        CuerpoVisible = "true",
                        Encabezado = "Recibir personas",
                        EncabezadoVisible = "false",
                        BoxViewVisible = "false",
                        MiFontSizeC = sizeLetra,
                        MiFontSizeE = sizeLetra
                    });
                }
            }
            // This second guard block appends after the first, so the guard section reads header,
            // Recibir, Entregar and then Enrolamiento.
            if (EsGuardia)
            {
                if (HabilitarModulos)
                {
                    menuItems.Add(new OpcionesDelMenu
                    {
                        Id = MenuTipoElemento.Entregar,
                        Title = AppIdioma.EntregarAlumnos,
                        IconSource = imagenes[3],
                        NombrePagina = "entregar",
                        CuerpoVisible = "true",
                        Encabezado = "Comunidad",
                        EncabezadoVisible = "false",
                        BoxViewVisible = "false",
                        MiFontSizeC = sizeLetra,
                        MiFontSizeE = sizeLetra
                    });
                }
                // HabilitarOpc is reused here. Enrolamiento is shown when no configuration is
                // loaded, and otherwise follows the ExternosPuntoControl flag.
                HabilitarOpc = true;
                if (Service.Configuracion.ConfiguracionBSE != null)
                {
                    HabilitarOpc = Service.Configuracion.ConfiguracionBSE.ExternosPuntoControl ? true : false;
                }

                if (HabilitarOpc)
                {
                    menuItems.Add(new OpcionesDelMenu
                    {
                        Id = MenuTipoElemento.Enrolamiento,
                        Title = "Enrolamiento",
                        IconSource = imagenes[8],
                        NombrePagina = "recoger",
                        CuerpoVisible = "true",
                        Encabezado = "Enrolamiento",
                        EncabezadoVisible = "false",
                        BoxViewVisible = "false",
                        MiFontSizeC = sizeLetra,
                        MiFontSizeE = sizeLetra
                    });
                }
            }

            // The account section and its five entries are added for every user regardless of
            // role.
            menuItems.Add(new OpcionesDelMenu
            {
                Id = MenuTipoElemento.SinUso,
                Title = "Mis cuentas",
                IconSource = "",
                NombrePagina = "titulo",
                CuerpoVisible = "false",
                Encabezado = "Mis cuentas",
                EncabezadoVisible = "true",
                BoxViewVisible = "false",
                MiFontSizeC = sizeLetra,
                MiFontSizeE = sizeLetra
            });
            menuItems.Add(new OpcionesDelMenu
            {
                Id = MenuTipoElemento.Cuentas,
                Title = AppIdioma.MisCuentas,
                IconSource = imagenes[0],
                NombrePagina = "miscuentas",
                CuerpoVisible = "true",
                Encabezado = "Comunidad",
                EncabezadoVisible = "false",
                BoxViewVisible = "false",
                MiFontSizeC = sizeLetra,
                MiFontSizeE = sizeLetra
            });

            menuItems.Add(new OpcionesDelMenu
            {
                Id = MenuTipoElemento.MisDatos,
                Title = "Mis datos",
                IconSource = imagenes[11],
                NombrePagina = "miscuentas",
                CuerpoVisible = "true",
                Encabezado = "Comunidad",
                EncabezadoVisible = "false",
                BoxViewVisible = "false",
                MiFontSizeC = sizeLetra,
                MiFontSizeE = sizeLetra
            });
            menuItems.Add(new OpcionesDelMenu
            {
                Id = MenuTipoElemento.Configuracion,
                Title = AppIdioma.Preferencias,
                IconSource = imagenes[1],
                NombrePagina = "preferencias",
                CuerpoVisible = "true",
                Encabezado = "Comunidad",
                EncabezadoVisible = "false",
                BoxViewVisible = "false",
                MiFontSizeC = sizeLetra,
                MiFontSizeE = sizeLetra
            });
            menuItems.Add(new OpcionesDelMenu
            {
                Id = MenuTipoElemento.CerrarSesion,
                Title = AppIdioma.CerrarSesion,
                IconSource = imagenes[4],
                NombrePagina = "cerrarsesion",
                CuerpoVisible = "true",
                Encabezado = "Comunidad",
                EncabezadoVisible = "false",
                BoxViewVisible = "false",
                MiFontSizeC = sizeLetra,
                MiFontSizeE = sizeLetra
            });
            menuItems.Add(new OpcionesDelMenu
            {
                Id = MenuTipoElemento.AcercaDe,
                Title = AppIdioma.InfoApp,
                IconSource = imagenes[5],
                NombrePagina = "infoAplicacion",
                CuerpoVisible = "true",
                Encabezado = "Comunidad",
                EncabezadoVisible = "false",
                BoxViewVisible = "false",
                MiFontSizeC = sizeLetra,
                MiFontSizeE = sizeLetra
            });
            // Assigning a new list replaces any entries from an earlier CreaMenu call.
            this.ListViewMenu.ItemsSource = menuItems;
            // Detaching before attaching keeps a single SizeChanged subscription even if CreaMenu
            // runs more than once.
            this.ListViewMenu.SizeChanged -= ListView_SizeChanged;
            this.ListViewMenu.SizeChanged += ListView_SizeChanged;

            this.ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // Clearing SelectedItem below raises ItemSelected again with a null item; this
                // check makes that second call do nothing.
                if (e.SelectedItem == null)
                {
                    return;
                }
                // The entry's MenuTipoElemento is compared as an int against each case below.
                int id = (int)((OpcionesDelMenu)e.SelectedItem).Id;
                if (id == (int)MenuTipoElemento.CerrarSesion)
                {
                    // Clearing the selection lets the same entry be tapped again; closing the
                    // drawer happens before the confirmation dialog shows.
                    this.ListViewMenu.SelectedItem = null;
                    App.Master.IsPresented = false;
                    await cerrarsesion();
                }
                else if (id == (int)MenuTipoElemento.AcercaDe)
                {
                    this.ListViewMenu.SelectedItem = null;
                    App.Master.IsPresented = false;
                    // "Acerca de" opens as a popup over the current page and leaves
                    // App.ModuloAnterior unchanged, so no module switch happens.
                    await PopupNavigation.Instance.PushAsync(new AcercaDe(), true);
                }
                else
                {
                    this.ListViewMenu.SelectedItem = null;
                    // Navigation is skipped when the entry is the module already open or a section
                    // header (SinUso); only the selection is cleared then.
                    if (App.ModuloAnterior != (MenuTipoElemento)id && id != (int)MenuTipoElemento.SinUso)
                    {
                        //El proceso de localizacion en modulo recoger se arranca en ese modulo y se detiene en el cambio de modulo
                        if (App.ModuloAnterior == MenuTipoElemento.Recoger && App.RecogerPositionEventHandler != null)
                        {
                            CrossGeolocator.Current.PositionChanged -= App.RecogerPositionEventHandler;
                            App.RecogerPositionEventHandler = null;
                        }

                        App.Master.IsPresented = false;
                        // The new module is recorded before navigating, so a repeat tap during
                        // navigation is treated as the same module.
                        App.ModuloAnterior = (MenuTipoElemento)id;
                        // Throws if the main page is not an InicioPage, since RootPage then
                        // returns null.
                        await RootPage.NavigateFromMenu(id);
                    }
                }
            };
        }
        /// <summary>
        /// Sets the list height to a fixed per-row size times the number of entries, 55 on Android,
        /// 60 on iOS and 65 on UWP. For example 12 entries on iOS give 720. Headers count as rows
        /// too.
        /// </summary>
        private void ListView_SizeChanged(object sender, EventArgs e)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    this.ListViewMenu.HeightRequest = 55 * menuItems.Count();
                    break;
                case Device.iOS:
                    this.ListViewMenu.HeightRequest = 60 * menuItems.Count();
                    break;
                case Device.UWP:
                    this.ListViewMenu.HeightRequest = 65 * menuItems.Count();
                    break;
            }
        }
        /// <summary>
        /// Placeholder names are written first and replaced by MuestraDatosPersonales when account
        /// data exists; change notifications are then raised for both names.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            NombreColegio = "Colegio";
            NombrePersona = "La persona";
            MuestraDatosPersonales();
            this.OnPropertyChanged("NombreColegio");
            this.OnPropertyChanged("NombrePersona");
        }
        /// <summary>
        /// Fetches fresh account data only when there is internet and the stored server token
        /// validates. On success it stores the data in State, updates the current account's portal
        /// name and saves both data files. It then saves each student's photo under a key joined
        /// with a hyphen, e.g. account 2 and student 57 give "2-57". A failed photo save is ignored
        /// and the loop goes on.
        /// </summary>
        public async void CargaDatos(MyAppForm State, string sNombre, string sColegio)
        {

            if (await Core.Utils.HayInternet())
            {
                if (await State.DatosGen.ValidaTokenServer(""))
                {
                    Core.RecipienteGenerico<DatosCuentaVPT> Resultado;
                    // The request parameters come from the token payload's colegio, sub and role
                    // claims, plus a false flag.
                    Dictionary<string, object> Pars = await Core.DatosCuentaHelper.ObtenParametrosCrearCuenta(State.DatosGen.TokenServer.Payload.colegio, State.DatosGen.TokenServer.Payload.sub, State.DatosGen.TokenServer.Payload.role, false);
                    Resultado = await Core.ServidorRecursos.ObtenDatosCuenta(State.DatosGen.TokenServer, Pars);
                    if (Resultado.SinError == true)
                    {
                        State.DatosActuales = Resultado.Data;
                        // The portal name is copied into the registered account entry before the
                        // main data file is saved, so the saved file carries the new name.
                        State.DatosGen.CuentasRegistradas[State.DatosGen.CuentaActual].NombrePortal = Resultado.Data.PortalNombre;
                        await Core.Utils.GuardaArchivoDatosPrincipales(State.DatosGen);
                        await Core.Utils.GuardaArchivoDatosCuenta(Resultado.Data, State.DatosGen.CuentaActual);
                        if (await Core.Utils.ListNotNullorEmpty<AlumnoRecoger>(Resultado.Data.Alumnos))
                        {
                            foreach (AlumnoRecoger Al in Resultado.Data.Alumnos)
                            {
                                if (Core.Utils.NotNullorEmpty(Al.Foto))
                                {
                                    try
                                    {
                                        await Core.Utils.GuardarArchivoBinario(new Archivo { Nombre = "Foto.jpg", Data = Al.Foto }, State.DatosGen.CuentaActual + "-" + Al.ID);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This fallback covers no internet, a token that fails validation and an unsuccessful
            // request. In each case the account data saved on the device for the current account
            // is loaded instead.
            if (State.DatosActuales == null)
            {
                State.DatosActuales = await Core.Utils.CargaArchivoDatosCuenta(State.DatosGen.CuentaActual);
            }
        }
        /// <summary>
        /// Updates the names only when the person is loaded; the school name stays as it was when
        /// PortalNombre is null.
        /// </summary>
        public async void MuestraDatosPersonales()
        {
            if (VariablesGlobales.State.DatosActuales != null && VariablesGlobales.State.DatosActuales.Persona != null)
            {
                this.NombrePersona = VariablesGlobales.State.DatosActuales.Persona.Nombre + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno;
                if (VariablesGlobales.State.DatosActuales.PortalNombre != null)
                {
                    this.NombreColegio = VariablesGlobales.State.DatosActuales.PortalNombre;
                }
            }
        }
        /// <summary>
        /// Asks for confirmation and, on confirmation, pushes a new login page. Unlike
        /// cerrarsesion, it neither clears the remember flag nor calls App.CambiodeInterfaz.
        /// </summary>
        public async void cerrarsesion_clicked(object sender, EventArgs e)
        {
            bool res = await base.DisplayAlert("Confirme", "¿Seguro que desea cerrar la sesión?", "Cerrar sesión", "Cancelar");
            if (res.Equals(true))
            {
                LoginPage paginainicio = new LoginPage(Xamarin.Forms.Application.Current as ILoginManager, false);
                await base.Navigation.PushModalAsync(paginainicio);
            }
        }
        /// <summary>
        /// Filled by LoadMenu and passed to the XAML as the key5 binding value.
        /// </summary>
        public ObservableCollection<MenuPageItem> ElMenu { get; set; }
        /// <summary>
        /// Builds a separate list of MenuPageItem entries from the teacher and student roles and
        /// whether the account has students. It reads DatosActuales.Alumnos without a null check,
        /// so account data must already be loaded.
        /// </summary>
        private async void LoadMenu()
        {
            bool EsDocente = await Core.Utils.TieneRol("Docente", VariablesGlobales.State.DatosGen);
            bool EsAlumno = await Core.Utils.TieneRol("Alumno", VariablesGlobales.State.DatosGen);
            bool TieneAlunmos = await Core.Utils.ListNotNullorEmpty<AlumnoRecoger>(VariablesGlobales.State.DatosActuales.Alumnos);

            ElMenu = new ObservableCollection<MenuPageItem>();

            ElMenu.Add(new MenuPageItem()
            {
                Title = "Mis cuentas",
                IconSource = "cuentas.png",
                NombrePagina = "miscuentas"
            });
            if (TieneAlunmos)
            {
                ElMenu.Add(new MenuPageItem()
                {
                    Title = "Familiares",
                    IconSource = "familiares.png",
                    NombrePagina = "familiares"
                });
            }
            ElMenu.Add(new MenuPageItem()
            {
                Title = "Preferencias",
                IconSource = "preferencias.png",
                NombrePagina = "preferencias"
            });
            ElMenu.Add(new MenuPageItem()
            {
                Title = "Comunicación",
                IconSource = "chat.png",
                NombrePagina = "comunicaciones"
            });
            if (EsAlumno)
            {
                ElMenu.Add(new MenuPageItem()
                {
                    Title = "Boletas",
                    IconSource = "boletas.png",
                    NombrePagina = "boletas"
                });
                ElMenu.Add(new MenuPageItem()
                {
                    Title = "Horarios",
                    IconSource = "horario.png",
                    NombrePagina = "horarioalumno"
                });
                ElMenu.Add(new MenuPageItem()
                {
                    Title = "Estado de cuenta",
                    IconSource = "edocuenta.png",
                    NombrePagina = "edocuenta"
                });
                ElMenu.Add(new MenuPageItem()
                {
                    Title = "Fichas de depósito",
                    IconSource = "fichas.png",
                    NombrePagina = "fichas"
                });
                ElMenu.Add(new MenuPageItem()
                {
                    Title = "Comprobantes fiscales",
                    IconSource = "comprobantes.png",
                    NombrePagina = "comprobantes"
                });
            }
            if (EsDocente)
            {
                ElMenu.Add(new MenuPageItem()
                {
                    Title = "Calificar",
                    IconSource = "calificar.png",
                    NombrePagina = "clases"
                });
                ElMenu.Add(new MenuPageItem()
                {
                    Title = "Horarios",
                    IconSource = "horario.png",
                    NombrePagina = "horarioprofesor"
                });
            }
        }
        /// <summary>
        /// Uses localized texts for the confirmation. If the user confirms, iOS first unregisters
        /// notifications through the registered service, when there is one. The current account's
        /// Recordar flag is then set to false and saved, App.CambiodeInterfaz is called, and a
        /// modal login page is pushed.
        /// </summary>
        internal async Task cerrarsesion()
        {
            bool res = await base.DisplayAlert(AppIdioma.Confirme, AppIdioma.SeguroCerrarSesion, AppIdioma.CerrarSesion, AppIdioma.Cancelar);
            if (res.Equals(true))
            {
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    BrataLio.Core.Interfaces.Notificaciones notif = DependencyService.Get<BrataLio.Core.Interfaces.Notificaciones>();
                    if (notif != null)
                    {
                        notif.UnRegisterNotification();
                    }
                }
                //Para no tener el problema con la leyenda del kiosko
                Core.VariablesGlobales.State.DatosGen.CuentasRegistradas[Core.VariablesGlobales.State.DatosGen.CuentaActual].Recordar = false;
                // The synchronous save stores the cleared Recordar flag before
                // App.CambiodeInterfaz and the login page run.
                Core.Utils.GuardaArchivoDatosPrincipalesSync(Core.VariablesGlobales.State.DatosGen);
                App.CambiodeInterfaz(Core.VariablesGlobales.State, true);
                LoginPage paginainicio = new LoginPage(Xamarin.Forms.Application.Current as ILoginManager, false);
                await base.Navigation.PushModalAsync(paginainicio);
            }
        }
    }
}
