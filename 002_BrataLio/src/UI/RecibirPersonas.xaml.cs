/*
 * A Xamarin.Forms page that checks people in at a control point, either by scanning a QR or
 * Codabar code or by searching by name. On construction it publishes its buttons to
 * VariablesGlobales, opens the PuntoControl popup if no door is chosen yet, and announces the
 * configured thermometer through MessagingCenter. Scanning pushes a ZXingScannerPage whose result
 * handler decodes the person, asks the server for that person's flow, and then routes to a denial
 * popup, a questionnaire alert or page, the temperature page, or a welcome popup. The PuedeUsar
 * flag keeps a second scanner page from opening until a result arrives or the page reappears.
 * OnAppearing consumes the one-shot VariablesGlobales.EntrarCodigo flag to reopen the last mode
 * used, by name or by scan.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BrataLio.Core;
using BrataLio.Service;
using BrataLio.ViewModel;
using Xamarin.Essentials;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using ResourceAPI.Entidades;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json.Linq;
using BrataLio.Domain.Enums;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecibirPersonas : ContentPage
    {
        List<Persona> bqda_items;
        ObservableCollection<GeneralItem> obc_bp;
        /// <summary>
        /// Scanner page currently pushed; Page_IAOnScanResult reads it to keep scanning, so it must
        /// be set before any scan result can arrive.
        /// </summary>
        ZXingScannerPage pagecodigoqr;
        /// <summary>
        /// sender and e are only passed to EligePuntoControl, which ignores its arguments, so their
        /// default null values are harmless there.
        /// </summary>
        object sender;
        EventArgs e;

        /// <summary>
        /// Gates EscanearCodigo. It is set true on each OnAppearing and on each scan result, and
        /// set false just before the scanner page is pushed, so extra taps during setup are
        /// ignored.
        /// </summary>
        bool PuedeUsar;
        /// <summary>
        /// Filled by App.VerificarHorario's out parameter and shown only when that call returns
        /// true.
        /// </summary>
        string mensaje;

        public RecibirPersonas()
        {
            InitializeComponent();

            Title = "Recibir personas";
            // Removing before adding keeps exactly one handler attached to SizeChanged.
            SizeChanged -= RecibirPersonas_SizeChanged;
            SizeChanged += RecibirPersonas_SizeChanged;
            ObtenerInformacion();
        }

        private void RecibirPersonas_SizeChanged(object sender, EventArgs e)
        {
            // Sizes come from App.Current.MainPage, not this page. Example: with width 400 and
            // height 800, width1 = 80, width2 = 320, height2 = 640, height1 = 160 and margen = 40,
            // so each button is 320 wide plus 40 on each side, filling the 400 width.
            double width1 = App.Current.MainPage.Width * 0.20;
            double width2 = App.Current.MainPage.Width - width1;
            double height2 = App.Current.MainPage.Height * 0.80;
            double height1 = App.Current.MainPage.Height - height2;
            double margen = App.Current.MainPage.Width * 0.10;

            btnPuntoControl.HeightRequest = height1;
            btnPuntoControl.WidthRequest = width2;
            btnBuscar.HeightRequest = height1;
            btnBuscar.WidthRequest = width2;
            btnEscanear.HeightRequest = height1;
            btnEscanear.WidthRequest = width2;

            btnPuntoControl.Margin = new Thickness(margen, 0, margen, 0);
            btnBuscar.Margin = new Thickness(margen, 0, margen, 0);
            btnEscanear.Margin = new Thickness(margen, 0, margen, 0);
        }

        /// <summary>
        /// async void and not awaited by the constructor, so it runs while the page is still being
        /// built.
        /// </summary>
        private async void ObtenerInformacion()
        {
            // Camera permission is requested up front so the scanner can open without a prompt
            // later.
            Utils.SolicitarPermisoCamara(false);

            // These controls are stored globally so code outside this page can reach them.
            VariablesGlobales.miPuntoControl = miPuntoControl;
            VariablesGlobales.mibtnBuscar = btnBuscar;
            VariablesGlobales.mibtnEscanear = btnEscanear;

            // With no door chosen, the PuntoControl popup opens at once; otherwise the saved door
            // name is shown.
            if(Configuracion.PuertaEscogidaID == null)
            {
                EligePuntoControl(sender, e);
            } else
            {
                miPuntoControl.Text = Configuracion.NombrePuertaEscogida;
            }

            // A TipoTermometro of -1 means no thermometer. Values 0 to 3 map to a model, in the
            // order of PuntoControl's list. The second message appears to trigger a connection
            // test for the selected device.
            if (Configuracion.TipoTermometro != -1)
            {
                // tmn stays null for any TipoTermometro other than 0 to 3, and then no message is
                // sent.
                TermometroModel tmn = null;
                switch (Configuracion.TipoTermometro)
                {
                    case 0:
                        // Only K3-1 and K3-3 set BaudRate to 115200; K3-2 and ThermoDock keep the
                        // model's default.
                        tmn = new TermometroModel() { Nombre = "K3-1", Tipo = TermometroModel.T_K3_1, BaudRate = 115200 };
                        break;
                    case 1:
                        tmn = new TermometroModel() { Nombre = "K3-2", Tipo = TermometroModel.T_K3_2 };
                        break;
                    case 2:
                        tmn = new TermometroModel() { Nombre = "K3-3", Tipo = TermometroModel.T_K3_3, BaudRate = 115200 };
                        break;
                    case 3:
                        tmn = new TermometroModel() { Nombre = "ThermoDock", Tipo = TermometroModel.T_THERMODOCK };
                        break;
                }

                if (tmn != null)
                {
                    MessagingCenter.Send<TermometroModel>(tmn, "TermometroSeleccionado");
                    MessagingCenter.Send<Button>(new Button(), "BotonProbarClick");
                }
            }

            // Extra padding applies only to iOS phones, not to iOS tablets.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                if (Device.Idiom.Equals(TargetIdiom.Phone))
                {
                    btnEscanear.Padding = new Thickness(40);
                    btnBuscar.Padding = new Thickness(40);
                    btnPuntoControl.Padding = new Thickness(40);
                }
            }
        }

        //##########################################################################################################
        //EVENTOS DE INICIO DE LA PAGINA
        //##########################################################################################################

        protected override void OnAppearing()
        {
            // Resetting here re-enables scanning whenever the user returns to this page, even if
            // no code was read.
            PuedeUsar = true;
            
            // EntrarCodigo is cleared before use so the reopen happens only once. EsPorNombre was
            // last set by AbrirBusquedaDePersona (true) or EscanearCodigo (false), so the mode
            // used last is the one reopened.
            if (VariablesGlobales.EntrarCodigo)
            {
                VariablesGlobales.EntrarCodigo = false;
                if (VariablesGlobales.EsPorNombre)
                    AbrirBusquedaDePersona(null, null);
                else
                  EscanearCodigo(null, null);
            }

            // Refreshes the label in case the PuntoControl popup changed the door while this page
            // was covered.
            if (!string.IsNullOrEmpty(Configuracion.NombrePuertaEscogida))
            {
                miPuntoControl.Text = Configuracion.NombrePuertaEscogida;
            }

            var get_image = "";
            // The search button shows only when RecPorNombre is set, and the scan button image
            // changes with it. On UWP the image path needs the Recursos/ prefix.
            btnBuscar.IsVisible = false;
            if (Configuracion.RecPorNombre)
            {
                get_image = "qr_especifico.png";
                if (Device.RuntimePlatform.Equals("UWP")) get_image = "Recursos/qr_especifico.png";
                btnBuscar.IsVisible = true;
            }
            else
            {
                get_image = "qr.png";
                if (Device.RuntimePlatform.Equals("UWP")) get_image = "Recursos/qr.png";
            }

            btnEscanear.Source = get_image;

        }

        //##########################################################################################################
        //METODOS PARA ELEGIR PUNTO DE CONTROL
        //##########################################################################################################
        private async void EligePuntoControl(object sender, EventArgs e)
        {
            // Pushes the PuntoControl popup with animation; both arguments are ignored.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PuntoControl(), true);
        }

        //##########################################################################################################
        //LECTOR DE CODIGOS
        //##########################################################################################################

        private async void EscanearCodigo(object sender, EventArgs e)
        {
            // When VerificarHorario returns true, its message is shown and the app goes to the
            // Bienvenido menu entry instead of scanning.
            if (App.VerificarHorario(out mensaje))
            {
                await DisplayAlert("Atención", mensaje, "Entendido");
                await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
            }
            else
            {
                // An empty door label blocks scanning; the user is asked to choose a door and
                // thermometer first.
                if (string.IsNullOrEmpty(miPuntoControl.Text))
                {
                    await DisplayAlert("Atención", "Seleccione punto de control y termómetro antes de continuar", "Entendido");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PuntoControl(), true);
                }
                else
                {

                    // When PuedeUsar is false the tap does nothing and shows nothing.
                    if (PuedeUsar)
                    {
                        VariablesGlobales.EsPorNombre = false;

                        // Without camera permission this only requests it, and the user must tap
                        // again after granting it.
                        if(await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted)
                        {
                            Utils.SolicitarPermisoCamara(false);
                        }
                        else
                        {
                            // Cleared before the awaits below so that a second tap while the
                            // scanner page is being built is ignored.
                            PuedeUsar = false;
                            ZXingDefaultOverlay zini = new ZXingDefaultOverlay();
                            zini.ShowFlashButton = false;
                            zini.TopText = "Acerca tu código a la cámara";
                            zini.BottomText = "El escaneo es automático";
                            zini.Opacity = 0.75;
                            var options = new ZXing.Mobile.MobileBarcodeScanningOptions();
                            // After one decoded result the scanner waits 5000 ms before reporting
                            // another.
                            options.DelayBetweenContinuousScans = 5000;
                            // QRsegundos holds a display label mapped to milliseconds, e.g. "2
                            // segundos" gives 2000. Any other label leaves the library default
                            // frame delay.
                            switch (Configuracion.QRsegundos)
                            {
                                case "0.5 segundos":
                                    options.DelayBetweenAnalyzingFrames = 500;
                                    break;
                                case "1 segundo":
                                    options.DelayBetweenAnalyzingFrames = 1000;
                                    break;
                                case "2 segundos":
                                    options.DelayBetweenAnalyzingFrames = 2000;
                                    break;
                                case "3 segundos":
                                    options.DelayBetweenAnalyzingFrames = 3000;
                                    break;
                                case "4 segundos":
                                    options.DelayBetweenAnalyzingFrames = 4000;
                                    break;
                                case "5 segundos":
                                    options.DelayBetweenAnalyzingFrames = 5000;
                                    break;
                            }

                            options.PossibleFormats = new List<BarcodeFormat>() { BarcodeFormat.QR_CODE, BarcodeFormat.CODABAR };
                            // A Camara value of 1 selects the front camera; any other value uses
                            // the default camera.
                            options.UseFrontCameraIfAvailable = Configuracion.Camara.Equals(1);
                            options.AutoRotate = true;
                            options.UseNativeScanning = true;
                            options.TryHarder = Configuracion.ReadHardQr;
                            options.TryInverted = true;

                            pagecodigoqr = new ZXingScannerPage(options, zini) { Title = "Recibir personas", DefaultOverlayShowFlashButton = true };
                            NavigationPage.SetBackButtonTitle(pagecodigoqr, "");

                            // The handler never pops this scanner page, so it stays on the stack
                            // and each decoded code starts its own server lookup.
                            pagecodigoqr.OnScanResult -= Page_IAOnScanResult;
                            pagecodigoqr.OnScanResult += Page_IAOnScanResult;

                            pagecodigoqr.IsScanning = true;

                            await Navigation.PushAsync(pagecodigoqr);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same schedule and door checks as EscanearCodigo but has no PuedeUsar gate, then
        /// opens BuscarPersonas.
        /// </summary>
        private async void AbrirBusquedaDePersona(object sender, EventArgs e)
        {
            if (App.VerificarHorario(out mensaje))
            {
                await DisplayAlert("Atención", mensaje, "Entendido");
                await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
            }
            else
            {
                if (string.IsNullOrEmpty(miPuntoControl.Text))
                {
                    await DisplayAlert("Atención", "Seleccione punto de control y termómetro antes de continuar", "Entendido");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PuntoControl(), true);
                }
                else
                {
                    VariablesGlobales.EsPorNombre = true;
                    await Navigation.PushAsync(new BuscarPersonas(false, null));
                }
            }         
        }

        /// <summary>
        /// All of the work is posted to the main thread because it updates UI, shows dialogs and
        /// navigates.
        /// </summary>
        void Page_IAOnScanResult(Result result)
        {
            Device.BeginInvokeOnMainThread(async () => {
                // Scanning and analysis are resumed, and PuedeUsar is set true again, before the
                // result is handled.
                pagecodigoqr.IsScanning = true;
                pagecodigoqr.IsAnalyzing = true;
                PuedeUsar = true;
                if (result != null)
                {
                    // The loading indicator is hidden on the success path before any navigation,
                    // and in both error paths.
                    UserDialogs.Instance.ShowLoading("");
                    await Task.Delay(300);
                    string text = result.Text;

                    try
                    {

                        DatosPersonaJSON DPJ;
                        // A code that is not valid JSON for DatosPersonaJSON falls back to the
                        // constructor that takes the raw text.
                        try
                        {
                            DPJ = JsonConvert.DeserializeObject<DatosPersonaJSON>(text);
                        }
                        catch
                        {
                            DPJ = new DatosPersonaJSON(text);
                        }

                        // The surname and name parts are lowercased and passed to
                        // Utils.Core_UppercaseWords. A null part throws here and is reported by
                        // the outer catch. On success the server's name replaces this one.
                        var Nombre = Utils.Core_UppercaseWords(
                            DPJ.ApPaterno.ToLower() + " " + DPJ.ApMaterno.ToLower() + " " + DPJ.Nombre.ToLower()
                            );

                        //obtiene el flujo de la persona

                        var dParams = await Core.DatosCuentaHelper.ObtenParametrosFlujo(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, DPJ.Id, Configuracion.ConfiguracionBSE, true);
                        
                        // The flow request uses the current token and the parameters built from
                        // the school, the scanned id and ConfiguracionBSE. SinError decides
                        // between the check-in path and showing resultado.Mensaje.
                        var resultado = await ServidorRecursos.ObtenFlujo(VariablesGlobales.State.DatosGen.TokenServer, dParams);

                        if (resultado.SinError)
                        {
                            UserDialogs.Instance.HideLoading();
                            // From here on the server's id and name are used instead of the
                            // scanned values.
                            DPJ.Id = resultado.Data.IdPersona.ToString();
                            Nombre = resultado.Data.NombrePersona;

                            string MensajeBloqueo = null;

                            // A Bloqueo entry counts only if it is a JObject convertible to
                            // KeyValuePair<bool, string> with Key true. Its Value then becomes
                            // MensajeBloqueo, which skips the temperature step and is passed to
                            // AlertaBienvenida.
                            if(resultado.Data.DatosExtra != null && resultado.Data.DatosExtra.ContainsKey("Bloqueo"))
                            {
                                if(resultado.Data.DatosExtra["Bloqueo"] is JObject razon)
                                {
                                    var raz = razon.ToObject<KeyValuePair<bool, string>>();

                                    if (raz.Key)
                                    {
                                        MensajeBloqueo = raz.Value;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(resultado.Data.FotoMicro) && !string.IsNullOrEmpty(resultado.Data.FotoMicro))
                            {
                                // The photo is saved as FotoIngreso.jpg under the key
                                // "CuentaActual-Id", e.g. account 7 and id 15 give "7-15".
                                await Utils.GuardarArchivoBinario(new Archivo
                                {
                                    Nombre = "FotoIngreso.jpg",
                                    Data = resultado.Data.FotoMicro
                                }, $"{VariablesGlobales.State.DatosGen.CuentaActual}-{DPJ.Id}");
                            }


                            // A denied person gets a popup that is closed after ocultaralerta
                            // milliseconds if it is still open, and no further step runs.
                            if (!resultado.Data.PuedeAsistir)//Valida que pueda entrar el alumno
                            {
                                // The delay below uses whatever ocultaralerta holds from earlier,
                                // because it is only updated inside the questionnaire branch
                                // further down.
                                await PopupNavigation.Instance.PushAsync(new AlertaDenegado(Nombre, resultado.Data, DPJ.Id), true);
                                
                                await Task.Delay(VariablesGlobales.ocultaralerta);
                                if (PopupNavigation.Instance.PopupStack.Count > 0)
                                    await PopupNavigation.Instance.PopAsync(true);
                                
                                return;
                            }

                            // A null PedirCuestionario skips every questionnaire rule and goes
                            // straight to temperature or welcome.
                            if (resultado.Data.PedirCuestionario != null)//Aquí comienza la validación del cuestionario
                            {
                                //valida cuestionario
                                //obtener quién responde el cuestionario
                                var EsAlumno = resultado.Data.TipoUsuario == TipoUsuario.Alumno;
                                // PuedeContestar is false only for students when
                                // SoloTutorRespondeCuestionarioAlumno is on; in that case alerts
                                // are shown but TestCovid is never opened.
                                var PuedeContestar = EsAlumno && Configuracion.ConfiguracionBSE.SoloTutorRespondeCuestionarioAlumno
                                    ? false
                                    : true;

                                // Seconds are turned into milliseconds, e.g. 5 gives 5000. The
                                // value stays global, so it also sets the delay for later alerts
                                // and for denials on later scans.
                                VariablesGlobales.ocultaralerta = resultado.Data.TiempoDespliegueMensajeCuestionario * 1000;

                                // With Valido null, AplicarAlEntrar picks the route: null means
                                // answer now or alert, false means alert only, and true means
                                // alert then the test. A non-null Valido is handled by the switch
                                // below.
                                if (resultado.Data.PedirCuestionario.Value)
                                {
                                    if(resultado.Data.Cuestionario.Valido == null && resultado.Data.AplicarAlEntrar == null)
                                    {
                                        if (PuedeContestar)
                                        {
                                            await Navigation.PushAsync(new TestCovid(Nombre, DPJ.Id, resultado.Data, true));
                                            return;
                                        }
                                        else
                                        {
                                            await PopupNavigation.Instance.PushAsync(new AlertaCuestionario(Nombre, resultado.Data, DPJ.Id), true);
                                            await Task.Delay(VariablesGlobales.ocultaralerta);
                                            // The user may close the popup during the delay, so it
                                            // is popped only if one is still on the stack.
                                            if (PopupNavigation.Instance.PopupStack.Count <= 0)
                                                return;
                                            await PopupNavigation.Instance.PopAsync(true);
                                            return;
                                        }

                                    }
                                    else if (resultado.Data.Cuestionario.Valido == null && resultado.Data.AplicarAlEntrar == false)
                                    {
                                        await PopupNavigation.Instance.PushAsync(new AlertaCuestionario(Nombre, resultado.Data, DPJ.Id), true);
                                        await Task.Delay(VariablesGlobales.ocultaralerta);
                                        if (PopupNavigation.Instance.PopupStack.Count <= 0)
                                            return;
                                        await PopupNavigation.Instance.PopAsync(true);
                                        return;
                                    }

                                    if (resultado.Data.Cuestionario.Valido == null && resultado.Data.AplicarAlEntrar == true)
                                    {
                                        await PopupNavigation.Instance.PushAsync(new AlertaCuestionario(Nombre, resultado.Data, DPJ.Id), true);
                                        await Task.Delay(VariablesGlobales.ocultaralerta);
                                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                                            await PopupNavigation.Instance.PopAsync(true);
                                        
                                        if (!PuedeContestar) return;
                                        // A one-second pause separates the closing popup from
                                        // pushing TestCovid.
                                        await Task.Delay(1000);
                                        await Navigation.PushAsync(new TestCovid(Nombre, DPJ.Id, resultado.Data, true));
                                        return;
                                    }

                                    // Each null Valido case above returns, so this switch sees
                                    // only true or false.
                                    switch (resultado.Data.Cuestionario.Valido)
                                    {
                                        case true:
                                            UserDialogs.Instance.HideLoading();
                                            // A valid questionnaire leads to the temperature page
                                            // when that step is on and nothing blocks the person;
                                            // otherwise the welcome popup is shown.
                                            if (Configuracion.ConfiguracionBSE.ActivarTomaTemperatura && string.IsNullOrEmpty(MensajeBloqueo))
                                            {
                                                await Navigation.PushAsync(new TomaTemperatura(Nombre, DPJ.Id, resultado.Data, true));
                                                return;
                                            }

                                            // The welcome popup is not closed here, unlike the
                                            // alert popups above.
                                            await PopupNavigation.Instance.PushAsync(new AlertaBienvenida(Nombre, DateTime.Now, DPJ.Id, resultado.Data.Inscripciones, resultado.Data.DestinatarioE, resultado.Data.DestinatarioP, MensajeBloqueo), true);
                                            break;
                                        case false:
                                            // An invalid questionnaire shows the alert for
                                            // ocultaralerta milliseconds, then opens TestCovid
                                            // again if this person may answer.
                                            await PopupNavigation.Instance.PushAsync(new AlertaCuestionario(Nombre, resultado.Data, DPJ.Id), true);
                                            await Task.Delay(VariablesGlobales.ocultaralerta);
                                            if (PopupNavigation.Instance.PopupStack.Count > 0)
                                                await PopupNavigation.Instance.PopAsync(true);

                                            if (!PuedeContestar) return;
                                            await Task.Delay(1000);
                                            await Navigation.PushAsync(new TestCovid(Nombre, DPJ.Id, resultado.Data, true));
                                            break;
                                    }
                                }
                                else
                                {
                                    //ingreso
                                    UserDialogs.Instance.HideLoading();
                                    // PedirCuestionario false is handled the same way as having no
                                    // questionnaire.
                                    if (Configuracion.ConfiguracionBSE.ActivarTomaTemperatura && string.IsNullOrEmpty(MensajeBloqueo))
                                    {
                                        await Navigation.PushAsync(new TomaTemperatura(Nombre, DPJ.Id, resultado.Data, true));
                                        return;
                                    }
                                    await PopupNavigation.Instance.PushAsync(new AlertaBienvenida(Nombre, DateTime.Now, DPJ.Id, resultado.Data.Inscripciones, resultado.Data.DestinatarioE, resultado.Data.DestinatarioP, MensajeBloqueo), true);
                                }
                            }
                            else//Aquí termina la validación del cuestionario
                            {
                                // With no questionnaire rule, entry goes to the temperature page
                                // or the welcome popup, the same as a valid questionnaire.
                                UserDialogs.Instance.HideLoading();
                                if (Configuracion.ConfiguracionBSE.ActivarTomaTemperatura && string.IsNullOrEmpty(MensajeBloqueo))
                                {
                                    await Navigation.PushAsync(new TomaTemperatura(Nombre, DPJ.Id, resultado.Data, true));
                                    return;
                                }
                                await PopupNavigation.Instance.PushAsync(new AlertaBienvenida(Nombre, DateTime.Now, DPJ.Id, resultado.Data.Inscripciones, resultado.Data.DestinatarioE, resultado.Data.DestinatarioP, MensajeBloqueo), true);
                            }
                            
                        }
                        else//Termina la consulta correcta
                        {
                            // A failed lookup shows the server's message, and the person is not
                            // checked in.
                            UserDialogs.Instance.HideLoading();
                            await DisplayAlert("Error", resultado.Mensaje, "Entendido");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, whether from decoding, null name parts or the server
                        // calls, hides the loader and shows its message.
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", ex.Message, "Entendido");
                    }

                }
            });
        }

        /// <summary>
        /// On UWP the message appears as a standard alert. Elsewhere it is an InteractiveAlert
        /// warning, titled only on iOS, whose handle is disposed after ocultaralerta milliseconds.
        /// </summary>
        private async void AlertaContestaTest(DatosPersonaJSON DPJ2)
        {
            var Msg = "Favor de llenar el cuestionario para ingresar";

            if (Device.RuntimePlatform.Equals("UWP"))
            {
                await DisplayAlert(Msg, "", "Entendido");
            }
            else
            {
                var config = new InteractiveAlert.InteractiveAlertConfig
                {
                    Style = InteractiveAlert.InteractiveAlertStyle.Warning,
                    Message = Msg
                };

                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    config.Title = "Atención";
                }

                config.OkButton = new InteractiveAlert.InteractiveActionButton
                {
                    Title = "Entendido"
                };

                // ShowAlert returns a handle that is kept so the alert can be disposed after the
                // delay.
                var alert = InteractiveAlert.InteractiveAlerts.Instance.ShowAlert(config);
                await Task.Delay(VariablesGlobales.ocultaralerta);
                alert.Dispose();
            }

        }
    }
}
