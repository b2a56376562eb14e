/*
 * Runs the app's main flyout shell: the menu sits in the flyout and one NavigationPage per menu id
 * is shown as the Detail. NavigateFromMenu is the central path: it checks the terms and schedule
 * gates, saves pupil photos, sets VariablesGlobales.ModuloActual, stops location tracking, clears
 * shared App lists, builds the target page and then swaps Detail. Much of the state is shared with
 * other code through static members on App, VariablesGlobales and Configuracion, and through the
 * static ElFlujo field. Several pages depend on a flow object fetched from ServidorRecursos, and
 * terms acceptance is enforced by a platform-specific alert that either opens the terms URL or
 * closes the app.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Essentials;
using ResourceAPI.Entidades;
using BrataLio;
using BrataLio.Core;
using static BrataLio.Core.Utils;
using System.Threading.Tasks;
using Plugin.InputKit.Shared.Controls;
using ZXing.Mobile;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using BrataLio.Service;
using BrataLio.Core.Interfaces;
using static System.Environment;
using Plugin.Geolocator;
using System.Runtime.CompilerServices;
using ImageCircle.Forms.Plugin.Abstractions;
using PCLStorage;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms.Maps;
using Plugin.Connectivity;
using BrataLio.Lenguaje;
using System.Linq.Expressions;
using InteractiveAlert;
using BrataLio.Domain.Enums;

namespace BrataLio.UI
{
    public partial class InicioPage : MasterDetailPage
    {
        public DatosPersonales DatosPer;
        private bool PrimeraApertura;
        public string RutaFoto, RutaBanner;
        public ObservableCollection<MenuPageItem> ElMenu
        {
            get; set;
        }
        /// <summary>
        /// Maps each menu id to the NavigationPage built for it. Key 0 holds the Detail page loaded
        /// from XAML at construction. NavigateFromMenu removes and re-adds entries, and
        /// VariablesGlobales.ListaPages is pointed at this same dictionary.
        /// </summary>
        Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();
        ListView lv;
        /// <summary>
        /// Static, so it is shared by all instances and by the static ObtenerFlujo. It holds the
        /// last flow that was loaded successfully, or null after a failed request in
        /// NavigateFromMenu.
        /// </summary>
        private static FlujoBSE ElFlujo;
        /// <summary>
        /// Holds the terms alert while it is open; SalirApp and AbrirUrl set it back to null once
        /// the user picks a button.
        /// </summary>
        private InteractiveAlertConfig IACTerminos;
        /// <summary>
        /// HI and HF are the start and end of today's operating window, written by VerificarHorario
        /// each time it runs.
        /// </summary>
        private DateTime HI;
        private DateTime HF;
        private bool habilitar;
        /// <summary>
        /// Filled through the out parameter of App.VerificarHorario and shown as the alert text
        /// when that check blocks a module.
        /// </summary>
        private string mensaje;

        public InicioPage()
        {
            InitializeComponent();
            MasterBehavior = MasterBehavior.SplitOnPortrait;
            // Caches the XAML-defined Detail page under id 0 so it sits in the page dictionary
            // like any other menu page.
            MenuPages.Add(0, (NavigationPage)Detail);
            PrimeraApertura = true;
            App.CambiodeInterfaz(VariablesGlobales.State,false);
        }


        /// <summary>
        /// Runs each time the page appears, so the static App.Master and App.Navigator always point
        /// at the instance currently shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Configuracion.PaginaAnteriorEscogida = "";
            App.Master = this;
            App.Navigator = Navigator;
            // Writes an empty value under the "2FA" key in secure storage each time the shell
            // appears.
            await SecureStorage.SetAsync("2FA", string.Empty);

            // Opens the flyout only on the first appearance; the flag is cleared so later
            // appearances leave the flyout as it was.
            if (PrimeraApertura)
            {
                App.Master.IsPresented = true;
                this.PrimeraApertura = false;
            }


            // When the global flag is set, shows the current account identifier in an alert that
            // is not awaited.
            if (VariablesGlobales.mostrarBanderas)
            {
                DisplayAlert("Credenciales", VariablesGlobales.State.DatosGen.CuentaActual, "Aceptar");
            }
        }

        /// <summary>
        /// Takes a hex string such as "#1E88E5" and sets it as the navigation bar colour of the
        /// XAML Navigator page.
        /// </summary>
        public void ColorCambio(string colorselect)
        {
                Navigator.BarBackgroundColor = Color.FromHex(colorselect);
        }

        /// <summary>
        /// Steps run in this order: terms gate, schedule gate, saving pupil photos, setting
        /// ModuloActual, stopping location updates, clearing shared App state, building the page,
        /// then swapping Detail. Each early return hides the loading overlay first, so the overlay
        /// shown at the start never stays on screen.
        /// </summary>
        public async Task NavigateFromMenu(int id)
        {
            UserDialogs.Instance.ShowLoading();
            if (Device.RuntimePlatform == Device.Android)
            {
                await Task.Delay(100);
            }

            // While terms acceptance is on and not yet done, only the Cuentas, Privacidad and
            // Ayuda ids get through. Any other id closes the flyout and opens the terms prompt.
            // AceptoTerminosCondiciones is async void, so the method returns without waiting for
            // the user's answer.
            if (Configuracion.ConfiguracionBSE != null && Configuracion.ConfiguracionBSE.ActivarAceptacionTerminos && !Configuracion.ConfiguracionBSE.TerminosAceptados && id != (int)Tipos.Cuentas && id != (int)Tipos.Privacidad && id != (int)Tipos.Ayuda )
            {
                App.Master.IsPresented = false;
                UserDialogs.Instance.HideLoading();                
                AceptoTerminosCondiciones();
                return;
            }

            // Only the four pickup and handover modules are time-gated. When App.VerificarHorario
            // returns true, the message it filled is shown and navigation stops before any state
            // is changed.
            if (id == (int)Tipos.Recibir  || id == (int)Tipos.Entregar || id == (int)Tipos.Recoger || id == (int)Tipos.SalidaGrupo)
            {
                if (App.VerificarHorario(out mensaje))
                {
                    App.Master.IsPresented = false;
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Atención", mensaje, "Entendido");

                    return;
                }
            }

            // Dropping the cached entry makes the build switch below create a new page for this
            // id, so a module opened again starts from fresh state instead of reusing its old
            // page.
            if (MenuPages.ContainsKey(id))
                MenuPages.Remove(id);


            // Saves each pupil's photo that has data under the key account + "-" + pupil ID. For
            // account "abc" and pupil ID "17" the key is "abc-17". Pupils with a null or empty
            // Foto are skipped.
            if (VariablesGlobales.State.DatosActuales.Alumnos != null)
            {
                for (int i = 0; i < VariablesGlobales.State.DatosActuales.Alumnos.Count; i++)
                {
                    if (!string.IsNullOrEmpty(VariablesGlobales.State.DatosActuales.Alumnos[i].Foto))
                    {
                        await Utils.GuardarArchivoBinario(new Archivo() { Nombre = "Foto.jpg", Data = VariablesGlobales.State.DatosActuales.Alumnos[i].Foto}, VariablesGlobales.State.DatosGen.CuentaActual + "-" + VariablesGlobales.State.DatosActuales.Alumnos[i].ID);                        
                    }
                }
            }
            
            // Sets the module flag that other code reads. Historial maps to HistorialEntrada and
            // AsistenciaAlumnos to Asistencia. Ids with no case here, such as Privacidad or Ayuda,
            // fall back to Bienvenido.
            switch (id)
            {
                case (int)Tipos.Bienvenido:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Bienvenido;

                        break;
                    }
                case (int)Tipos.Configuracion:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Configuracion;

                        break;
                    }
                case (int)Tipos.Cuestionario:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Cuestionario;

                        break;
                    }
                case (int)Tipos.Recibir:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Recibir;

                        break;
                    }
                case (int)Tipos.RegistrarExternos:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.RegistrarExternos;

                        break;
                    }
                case (int)Tipos.Cuentas:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Cuentas;

                        break;
                    }
                case (int)Tipos.Historial:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.HistorialEntrada;

                        break;
                    }
                case (int)Tipos.AsistenciaAlumnos:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Asistencia;

                        break;
                    }
                case (int)Tipos.SalidaGrupo:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.SalidaGrupo;

                        break;
                    }
                case (int)Tipos.MisDatos:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.MisDatos;

                        break;
                    }
                case (int)Tipos.Entregar:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Entregar;

                        break;
                    }
                case (int)Tipos.Recoger:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Recoger;

                        break;
                    }
                default:
                    {
                        VariablesGlobales.ModuloActual = TipoModulo.Bienvenido;

                        break;
                    }
            }

            // Stops any live location listening left over from a map module and marks the map
            // inactive before another module opens.
            if (CrossGeolocator.Current.IsListening)
            {
                CrossGeolocator.Current.PositionChanged += null;
                CrossGeolocator.Current.PositionError += null;
                await CrossGeolocator.Current.StopListeningAsync();
                App.bMapaActivado = false;
            }

            // Empties the shared App lists and resets the pickup flags and active tab names to
            // "btAlumnos", so the next module starts without selections left by the previous one.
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
            App.sGuarPestanaActiva = "btAlumnos";
            App.stutPestanaActiva = "btAlumnos";
            if (!MenuPages.ContainsKey(id))
            {
                switch (id)
                {
                    case (int)Tipos.Bienvenido:
                        {
                            MenuPages.Add(id, new NavigationPage(new Bienvenida()));
                            break;
                        }

                    case (int)Tipos.Configuracion:
                        {
                            MenuPages.Add(id, new NavigationPage(new PreferenciasPage()));

                            break;
                        }

                    case (int)Tipos.AsistenciaAlumnos:
                        {
                            MenuPages.Add(id, new NavigationPage(new Asistencia()));

                            break;
                        }
                    case (int)Tipos.Historial:
                        {
                            // UnTutor comes from ListNotNullorEmpty on the pupil list. When true,
                            // the history page is built for a tutor with no name. Otherwise it
                            // gets the person's formatted name, and the flag passed is true.
                            bool UnTutor = false;
                            if (VariablesGlobales.State.DatosActuales != null)
                            {
                               UnTutor = await VariablesGlobales.State.DatosActuales.Alumnos.ListNotNullorEmpty();
                            }

                            // ElFlujo is static. It is cleared before the call, so a failed call
                            // leaves no flow from an earlier request.
                            var param = await DatosCuentaHelper.ObtenParametrosFlujo(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, VariablesGlobales.State.DatosActuales.Persona.Id, Configuracion.ConfiguracionBSE);

                            ElFlujo = null;
                            var Flujo = await ServidorRecursos.ObtenFlujo(VariablesGlobales.State.DatosGen.TokenServer, param);

                            if (Flujo != null && Flujo.SinError)
                            {
                                ElFlujo = Flujo.Data;

                                if (!string.IsNullOrEmpty(ElFlujo.FotoMicro))
                                {
                                    await Utils.GuardarArchivoBinario(new Archivo() { Nombre = "Foto.jpg", Data = ElFlujo.FotoMicro}, VariablesGlobales.State.DatosGen.CuentaActual + "-" + VariablesGlobales.State.DatosActuales.Persona.Id);                                    
                                }
                            }

                            // ElFlujo may still be null here if the flow request failed. It is
                            // passed to HistorialEntrada as it is.
                            if (UnTutor)
                            {
                                MenuPages.Add(id, new NavigationPage(new HistorialEntrada(ElFlujo, false, "", VariablesGlobales.State.DatosActuales.Persona.Id)));
                            }
                            else
                            {
                                // ApellidoPaterno, ApellidoMaterno and Nombre are each lowercased
                                // and passed through Core_UppercaseWords, joined with spaces, and
                                // the joined string goes through Core_UppercaseWords again.
                                string NombreAlumno = Core_UppercaseWords(Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno.ToLower())
                                  + " " + Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno.ToLower()) + " " + Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.Nombre.ToLower()));

                                MenuPages.Add(id, new NavigationPage(new HistorialEntrada(ElFlujo, true, NombreAlumno, VariablesGlobales.State.DatosActuales.Persona.Id)));
                            }
                            break;
                        }
                    case (int)Tipos.Cuestionario:
                        {
                            // EsTutor decides whether the tutor questionnaire page or the
                            // person-specific path is used.
                            bool EsTutor = false;
                            if (VariablesGlobales.State.DatosActuales != null)
                            {
                                EsTutor = await VariablesGlobales.State.DatosActuales.Alumnos.ListNotNullorEmpty();
                            }
                            await Utils.TieneRol("Alumno", VariablesGlobales.State.DatosGen);

                            var param2 = await DatosCuentaHelper.ObtenParametrosFlujo(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, VariablesGlobales.State.DatosActuales.Persona.Id, Configuracion.ConfiguracionBSE);

                            ElFlujo = null;
                            var Flujo2 = await ServidorRecursos.ObtenFlujo(VariablesGlobales.State.DatosGen.TokenServer, param2);

                            if (Flujo2 != null && Flujo2.SinError)
                            {
                                ElFlujo = Flujo2.Data;

                                if (!string.IsNullOrEmpty(ElFlujo.FotoMicro))
                                {
                                    await Utils.GuardarArchivoBinario(new Archivo() { Nombre = "Foto.jpg", Data = ElFlujo.FotoMicro }, VariablesGlobales.State.DatosGen.CuentaActual + "-" + VariablesGlobales.State.DatosActuales.Persona.Id);
                                }
                            }
                            // Without a flow the welcome page is cached under this id and an alert
                            // is shown. The method returns before Detail is swapped, so the
                            // visible page does not change on this call.
                            if (ElFlujo == null)
                            {
                                MenuPages.Add(id, new NavigationPage(new Bienvenida()));
                                UserDialogs.Instance.HideLoading();
                                await DisplayAlert("Atención", "No se pudo obtener un flujo para este tipo de usuario.", "Entendido");
                                return;
                            }

                            // A tutor gets the questionnaire built from the flow alone. A
                            // non-tutor gets it with the person's id and the parameter set below,
                            // unless the flow says no questionnaire is needed or it was already
                            // answered validly.
                            if (EsTutor)
                            {
                                MenuPages.Add(id, new NavigationPage(new Cuestionario(ElFlujo)));
                            }
                            else
                            {
                                string NombreAlumno = Core_UppercaseWords(Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno.ToLower())
                                   + " " + Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno.ToLower()) + " " + Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.Nombre.ToLower()));

                                // Parameters handed to the questionnaire: the formatted name, the
                                // person id and ElFlujo.TipoUsuario converted to a string.
                                Dictionary<string, string> parametros = new Dictionary<string, string>();
                                parametros.Add("Nombre", NombreAlumno);
                                parametros.Add("IdPersona", VariablesGlobales.State.DatosActuales.Persona.Id);
                                parametros.Add("Rol", Convert.ToString(ElFlujo.TipoUsuario)); 

                                // A null PedirCuestionario flag counts as not requested. A
                                // questionnaire with no Valido value, or with Valido false, must
                                // be answered. Valido true means the pupil may enter, and the
                                // welcome page is shown in its place.
                                if (ElFlujo.PedirCuestionario == true)
                                {
                                    if (!ElFlujo.Cuestionario.Valido.HasValue)
                                    {
                                        MenuPages.Add(id, new NavigationPage(new Cuestionario(ElFlujo, VariablesGlobales.State.DatosActuales.Persona.Id, parametros,true)));
                                    }
                                    else
                                    {
                                        if (ElFlujo.Cuestionario.Valido.Value)
                                        {
                                            MenuPages.Add(id, new NavigationPage(new Bienvenida()));
                                            await DisplayAlert("Atención", "Cuestionario contestado. Puede pasar al colegio.", "Entendido");
                                        }
                                        else
                                        {
                                            if (!ElFlujo.Cuestionario.Valido.Value)
                                            {
                                                MenuPages.Add(id, new NavigationPage(new Cuestionario(ElFlujo, VariablesGlobales.State.DatosActuales.Persona.Id, parametros, true)));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    MenuPages.Add(id, new NavigationPage(new Bienvenida()));
                                    await DisplayAlert("Atención", "No se requiere cuestionario. Puede pasar al colegio.", "Entendido");
                                }
                            }
                            break;

                        }
                    case (int)Tipos.SalidaGrupo:
                        {
                            MenuPages.Add(id, new NavigationPage(new SalidaGrupo()));

                            break;
                        }
                    case (int)Tipos.Recibir:
                        {
                            MenuPages.Add(id, new NavigationPage(new RecibirPersonas()));

                            break;
                        }
                    case (int)Tipos.RegistrarExternos:
                        {
                            MenuPages.Add(id, new NavigationPage(new RegistrarExternos()));
                            break;
                        }
                    case (int)Tipos.Cuentas:
                        {
                            MenuPages.Add(id, new NavigationPage(new GeneralModulosPage()));
                            break;
                        }
                    case (int)Tipos.MisDatos:
                        {
                            // The third constructor argument true is passed only for a non-tutor;
                            // both paths pass true and the person id first.
                            bool EsTutor = false;
                            if (VariablesGlobales.State.DatosActuales != null)
                            {
                                EsTutor = await VariablesGlobales.State.DatosActuales.Alumnos.ListNotNullorEmpty();
                            }

                            if (EsTutor)
                            {
                                MenuPages.Add(id, new NavigationPage(new MisDatos(true, VariablesGlobales.State.DatosActuales.Persona.Id)));
                            }
                            else
                            {
                                MenuPages.Add(id, new NavigationPage(new MisDatos(true, VariablesGlobales.State.DatosActuales.Persona.Id, true)));
                            }

                            break;
                        }
                    case (int)Tipos.Recoger:
                        {
                            MenuPages.Add(id, new NavigationPage(new Recoger()));

                            break;
                        }
                    case (int)Tipos.Entregar:
                        {
                            MenuPages.Add(id, new NavigationPage(new Entregar()));

                            break;
                        }
                }
            }


            // An id without a case in the switch leaves nothing cached. The method hides the
            // loading overlay and returns here.
            if (!MenuPages.ContainsKey(id))
            {
                UserDialogs.Instance.HideLoading();
                return;
            }

            // After the build switch this entry exists, so the lookup cannot fail. It may still be
            // the same object as the current Detail, in which case nothing is swapped.
            var newPage = MenuPages[id];
            // Shares this dictionary by reference, so later changes to MenuPages are visible
            // through VariablesGlobales.ListaPages.
            VariablesGlobales.ListaPages = MenuPages;
            if (newPage != null && Detail != newPage)
            {
                // Bar colour comes from the NavPrincipal application resource. It is overridden
                // with #262626 when the current registered account has TemaNocturno on. The bar
                // text is always white.
                newPage.BarBackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());
                if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                {
                    newPage.BarBackgroundColor = Color.FromHex("#262626");
                }

                newPage.BarTextColor = Color.FromHex("#FFF");
                
                // Assigning Detail is what shows the module. The Android-only 100 ms pause comes
                // after this assignment and before the loading overlay is hidden.
                Detail = newPage;

                if (Device.RuntimePlatform == Device.Android)
                {
                    await Task.Delay(100);
                }
            }

            UserDialogs.Instance.HideLoading();
        }


        /// <summary>
        /// Returns true when the current time is outside today's operating window, and shows an
        /// alert in that case. The default window is 06:30 to 21:30.
        /// </summary>
        async Task<bool> VerificarHorario()
        {
            bool FueraHorario = false;
            var TZLocal = TimeZoneInfo.Local;

            var HoraActual = DateTime.Now.ToLocalTime();

            HI = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 6, 30, 0);
            HF = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 21, 30, 0);


            // A configured bound replaces the default only when its year passes the threshold. A
            // default DateTime, with year 1, leaves 06:30 or 21:30 in place. Example: a start
            // configured at 07:15 with a year above the threshold makes HI 07:15 today, so at
            // 07:00 the check reports out of hours.
            if (Configuracion.ConfiguracionBSE != null)
            {
                var operacioninicio = Configuracion.ConfiguracionBSE.OperacionInicio;

                // Only the configured time of day is used, placed on today's date.
                if (Configuracion.ConfiguracionBSE.OperacionInicio.Year > 2000)
                {
                    HI = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, operacioninicio.Hour, operacioninicio.Minute, operacioninicio.Second);
                }

                var operacionfin = Configuracion.ConfiguracionBSE.OperacionFin;

                if (Configuracion.ConfiguracionBSE.OperacionFin.Year > 2000)
                {
                    HF = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, operacionfin.Hour, operacionfin.Minute, operacionfin.Second);
                }
            }

            // Both comparisons are strict, so times exactly at HI or HF still count as within the
            // window.
            if (HoraActual < HI)
            {
                FueraHorario = true;
            }

            if (HoraActual > HF)

            {
                FueraHorario = true;
            }

            if (FueraHorario)
            {
                await DisplayAlert("Atención", "No se encuentra dentro del horario de operación de Bratalio. Podrá utilizar solo las opciones básicas.", "Entendido");
            }
            return FueraHorario;
        }


        /// <summary>
        /// Does nothing unless terms acceptance is on and not yet recorded. Any exception thrown
        /// while building or showing the prompt is swallowed.
        /// </summary>
        public async void AceptoTerminosCondiciones()
        {
            if (Configuracion.ConfiguracionBSE != null && Configuracion.ConfiguracionBSE.ActivarAceptacionTerminos)
            {
                try
                {
                    if (!Configuracion.ConfiguracionBSE.TerminosAceptados)
                    {
                        // On UWP a plain alert is used. Its accept button is "Salir" and its
                        // cancel button opens the terms. closeApplication is requested after the
                        // alert returns whichever button was picked, and the URL is launched only
                        // when the terms button was chosen.
                        if (Device.RuntimePlatform.Equals("UWP"))
                        {
                            bool Resp = await DisplayAlert("Atención", "Para utilizar la aplicación debe aceptar los términos y condiciones más recientes.", "Salir", "Términos y Condiciones");
                            DependencyService.Get<ICloseApplication>()?.closeApplication();

                            if (!Resp)
                            {
                                try
                                {
                                    await Launcher.OpenAsync(Configuracion.ConfiguracionBSE.URLAceptacion);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            // On other platforms an InteractiveAlert is shown. A title is set only
                            // on iOS.
                            IACTerminos = new InteractiveAlertConfig();
                            IACTerminos.Style = InteractiveAlertStyle.DarkBlue;

                            if (Device.RuntimePlatform.Equals("iOS"))
                            {
                                IACTerminos.Title = "Atención";
                            }

                            IACTerminos.IsCancellable = false;

                            IACTerminos.Message = "Para utilizar la aplicación debe aceptar los términos y condiciones más recientes.";

                            // The same two actions go in opposite slots per platform. On iOS
                            // "Salir" is the cancel button and the terms link is OK; elsewhere the
                            // terms link is cancel and "Salir" is OK.
                            if (Device.RuntimePlatform.Equals("iOS"))
                            {
                                IACTerminos.CancelButton = new InteractiveActionButton()
                                {
                                    Title = "Salir",
                                    Action = SalirApp
                                };

                                IACTerminos.OkButton = new InteractiveActionButton()
                                {
                                    Title = "Términos y Condiciones",
                                    Action = AbrirUrl
                                };


                            }
                            else
                            {

                                IACTerminos.CancelButton = new InteractiveActionButton()
                                {
                                    Title = "Términos y Condiciones",
                                    Action = AbrirUrl
                                };


                                IACTerminos.OkButton = new InteractiveActionButton()
                                {
                                    Title = "Salir",
                                    Action = SalirApp
                                };

                            }

                            // ShowAlert is not awaited. The chosen button's Action, SalirApp or
                            // AbrirUrl, carries out the result.
                            InteractiveAlerts.Instance.ShowAlert(IACTerminos);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Releases the alert config and asks the platform service to close the app. The
        /// null-conditional call skips closing when no ICloseApplication is registered.
        /// </summary>
        private void SalirApp()
        {
            IACTerminos = null;
            DependencyService.Get<ICloseApplication>()?.closeApplication();
        }
        /// <summary>
        /// Android requests the close first and then launches the terms URL. iOS opens the URL in
        /// the external browser and then requests the close. Other platforms do neither. Exceptions
        /// are swallowed.
        /// </summary>
        private async void AbrirUrl()
        {
            try
            {
                IACTerminos = null;

                var closer = DependencyService.Get<ICloseApplication>();

                if (Device.RuntimePlatform.Equals("Android"))
                {
                    closer?.closeApplication();
                    await Launcher.OpenAsync(Configuracion.ConfiguracionBSE.URLAceptacion);
                }
                else
                {
                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        await Xamarin.Essentials.Browser.OpenAsync(Configuracion.ConfiguracionBSE.URLAceptacion, new BrowserLaunchOptions()
                        {
                            LaunchMode = BrowserLaunchMode.External,
                            TitleMode = BrowserTitleMode.Show
                        });

                        closer?.closeApplication();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled, so the system never pops
        /// or leaves on its own. With the flyout open, back asks whether to quit; with it closed,
        /// back opens the flyout.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                Salir();
            }
            else
            {
                IsPresented = true;
            }
            return true;
        }

        /// <summary>
        /// Same toggle as the back button: opens the flyout when closed, or asks to exit when it is
        /// open.
        /// </summary>
        public async void Mostrarmenu()
        {
            if (IsPresented)
            {
                Salir();
            }
            else
            {
                IsPresented = true;
            }
        }

        /// <summary>
        /// Shows the localized exit confirmation on the main thread through the current MainPage,
        /// and closes the app only if the user accepts.
        /// </summary>
        public async void Salir()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await App.Current.MainPage.DisplayAlert(AppIdioma.Salir, AppIdioma.SeguroDeseaSalir, AppIdioma.Aceptar, AppIdioma.Cancelar))
                {
                    DependencyService.Get<ICloseApplication>().closeApplication();
                }
            });
        }
        /// <summary>
        /// Fetches the flow for IdPersona and, on success, stores it in the static ElFlujo. A
        /// failed request leaves the previous ElFlujo in place. The photo is saved as
        /// FotoIngreso.jpg under the current account and DatosActuales.Persona.Id. The method
        /// returns true in every case that completes.
        /// </summary>
        async static Task<bool> ObtenerFlujo(string IdPersona)
        {
            var param = await DatosCuentaHelper.ObtenParametrosFlujo(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, IdPersona, Configuracion.ConfiguracionBSE);

            var Flujo = await ServidorRecursos.ObtenFlujo(VariablesGlobales.State.DatosGen.TokenServer, param);

            if (Flujo != null && Flujo.SinError)
            {
                ElFlujo = Flujo.Data;

                if (!string.IsNullOrEmpty(ElFlujo.FotoMicro) && !String.IsNullOrEmpty(ElFlujo.FotoMicro))
                {
                    await Utils.GuardarArchivoBinario(new Archivo() { Nombre = "FotoIngreso.jpg", Data = ElFlujo.FotoMicro }, VariablesGlobales.State.DatosGen.CuentaActual + "-" + VariablesGlobales.State.DatosActuales.Persona.Id);
                }
            }

            return true;
        }

        /// <summary>
        /// Holds the display data for the flyout header (person name, school name, a letter size
        /// string) and the menu list.
        /// </summary>
        public class DatosPersonales
        {
            public string NombrePersona;
            public string NombreColegio;
            public string SizeLetraN;

            public ObservableCollection<MenuPageItem> ElMenu
            {
                get; set;
            }

            public DatosPersonales()
            {
            }

            public DatosPersonales(string Nombre, string Colegio, string Size)
            {
                NombrePersona = Nombre;
                NombreColegio = Colegio;
                SizeLetraN = Size;
            }

            public DatosPersonales(string Nombre, string Colegio, ObservableCollection<MenuPageItem> unMenu, string Size)
            {
                NombrePersona = Nombre;
                NombreColegio = Colegio;
                ElMenu = unMenu;
                SizeLetraN = Size;
            }
            /// <summary>
            /// Async void, so callers cannot wait for it. ElMenu is replaced by a new collection
            /// only after both role checks finish, and a reference to the old collection taken
            /// earlier will not see the new items.
            /// </summary>
            public async void LoadMenu()
            {
                bool EsDocente = await Utils.TieneRol("Docente", VariablesGlobales.State.DatosGen);
                bool EsTutor = await VariablesGlobales.State.DatosActuales.Alumnos.ListNotNullorEmpty();
                // "Mis cuentas" and "Preferencias" are always present. "Recoger alumnos" is added
                // when ListNotNullorEmpty finds pupils, and "Entregar alumnos" when the Docente
                // role check is true, so a user with both gets four entries.
                ElMenu = new ObservableCollection<MenuPageItem>();
                ElMenu.Add(new MenuPageItem()    {Title = "Mis cuentas", IconSource = "cuentas.png", NombrePagina = "miscuentas"});
                ElMenu.Add(new MenuPageItem()    {Title = "Preferencias", IconSource = "preferencias.png", NombrePagina = "preferencias"});

                if (EsTutor)
                {
                    ElMenu.Add(new MenuPageItem()    {Title = "Recoger alumnos", IconSource = "recoger.png", NombrePagina = "recoger"});
                }

                if (EsDocente)
                {
                    ElMenu.Add(new MenuPageItem()   { Title = "Entregar alumnos", IconSource = "entregar.png", NombrePagina = "entregar" });
                }
            }
        }
    }
}
