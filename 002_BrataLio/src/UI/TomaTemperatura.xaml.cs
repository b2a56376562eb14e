/*
 * Temperature-capture page for one person: the constructor fills in the name, role, photo and up
 * to two enrollment cycles, then the user types a reading or a thermometer integration sends one
 * through MessagingCenter. RegistrarDatos_Clicked checks that the reading lies inside the flow's
 * accepted range, decides admission against the maximum temperature, builds a PersonaIngreso
 * record and sends it to the resource server. On success it shows an AlertaTemperatura popup for a
 * configured time, sets VariablesGlobales.EntrarCodigo and returns to the root page. The Procesado
 * flag keeps registrations from overlapping, and message subscriptions exist only between
 * OnAppearing and OnDisappearing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using System.Threading.Tasks;
using BrataLio.Core;
using BrataLio.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using ResourceAPI.Entidades;
using InteractiveAlert;
using Acr.UserDialogs;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TomaTemperatura : ContentPage
    {
        /// <summary>
        /// Flow settings supplied by the caller: the temperature range and maximum, enrollments,
        /// prompt text and notification recipients used when saving.
        /// </summary>
        private FlujoBSE Flujo { get; }

        #region 'InteractiveAlert'

        string titulo = "", mensaje = "";
        InteractiveAlertStyle ias;

        #endregion

        /// <summary>
        /// When true, cancelling also sets VariablesGlobales.EntrarCodigo before returning to the
        /// root page.
        /// </summary>
        bool ECIA;
        string nombre = "";
        string rol = "";
        /// <summary>
        /// Filled asynchronously by ObtenerInformacion; when true, the current user's person id is
        /// stored as the guard on the saved record.
        /// </summary>
        bool EsGuardia;
        string IdPersona = "";
        /// <summary>
        /// Set at the start of a registration so a second tap or an incoming reading does nothing
        /// while one is in progress; it is cleared only when the reading is empty or out of range,
        /// so the user can try again.
        /// </summary>
        bool Procesado = false;

        public TomaTemperatura(String Nombre, String idPersona, FlujoBSE Flujo, bool ECIA)
        {
            InitializeComponent();

            IdPersona = idPersona;
            this.Flujo = Flujo;
            // Removing before adding keeps the handler attached only once.
            SizeChanged -= TomaTemperatura_SizeChanged;
            SizeChanged += TomaTemperatura_SizeChanged;
            this.ECIA = ECIA;
            nombre = Nombre;
            Rol.Text = Utils.ObtenNombreRol(Convert.ToString(Flujo.TipoUsuario));

            // Runs without being awaited, so the constructor continues while the role lookup is
            // pending.
            ObtenerInformacion();

            #region 'Mostramos los ciclos'

            // Only the first two enrollments are shown, in the A and B label sets; any further
            // ones are ignored and an empty list leaves the labels untouched.
            if (Flujo.Inscripciones != null)
            {
                if (Flujo.Inscripciones.Count > 0)
                {
                    lCicloA.Text = "Ciclo: " + Flujo.Inscripciones[0].Ciclo;
                    lSeccionA.Text = (Flujo.Inscripciones[0]).SeccionDesc;
                    lVigenciaA.Text = "Vigencia: " + (Flujo.Inscripciones[0]).Inicia.ToString("dd/MM/yyyy") + " a " + (Flujo.Inscripciones[0]).Termina.ToString("dd/MM/yyyy");
                }
                if (Flujo.Inscripciones.Count > 1)
                {
                    lCicloB.Text = "Ciclo: " + Flujo.Inscripciones[1].Ciclo;
                    lSeccionB.Text = (Flujo.Inscripciones[1]).SeccionDesc;
                    lVigenciaB.Text = "Vigencia: " + (Flujo.Inscripciones[1]).Inicia.ToString("dd/MM/yyyy") + " a " + (Flujo.Inscripciones[1]).Termina.ToString("dd/MM/yyyy");
                }
            }

            #endregion 'Mostramos los ciclos'
        }

        async void ObtenerInformacion()
        {
            // The title, name, photo, prompt and date below are set only after this role lookup
            // completes.
            EsGuardia = await BrataLio.Core.Utils.TieneRol("Guardia de entrega", VariablesGlobales.State.DatosGen);

            Title = "Toma de temperatura";

            Nombre.Text = nombre;

            // Manual triggering of the reader applies only to ThermoDock (type 3) when TDManual is
            // set; otherwise readings arrive on their own or are typed in.
            if(Configuracion.TipoTermometro == 3 && Configuracion.TDManual)
            {
                btnLeer.IsVisible = true;
            }

            // The photo is looked up under a folder named from the current account and the person
            // id; the image is set only when a path is found.
            var RutaFI = Core.Utils.ObtenRutaArchivoSync("FotoIngreso.jpg", VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);

            if (RutaFI != null)
                imgPersona.Source = RutaFI;

            if (Flujo.PedirCuestionario != null && Convert.ToBoolean(Flujo.PedirCuestionario))
                Indicacion.Text = Flujo.IndicacionTomaTemp;
            else
                Indicacion.Text = Flujo.IndicacionTomaTemp;

            Fecha.Text = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");
        }

        /// <summary>
        /// Keeps the separator line at 80% of the main page width, e.g. a 400-unit page gives 400 -
        /// 80 = 320.
        /// </summary>
        void TomaTemperatura_SizeChanged(object sender, EventArgs e)
        {
            var ancho = Application.Current.MainPage.Width * 0.2;
            Linea.WidthRequest = Application.Current.MainPage.Width - ancho;
        }

        async void RegistrarDatos_Clicked(object sender, EventArgs e)
        {
            if (!Procesado)
            {
                Procesado = true;
                var Continuar = true;

                UserDialogs.Instance.ShowLoading("");

                await Task.Delay(300);

                if (!string.IsNullOrEmpty(eTemperatura.Text))
                {
                    // The bounds are exclusive: with hypothetical bounds 30 and 43, a reading of
                    // 43 is rejected as out of range, while 36.8 passes; text that does not parse
                    // as a double is also rejected.
                    if ((double.TryParse(eTemperatura.Text, out double lectura) && lectura > Flujo.TempRangoBajo && lectura < Flujo.TempRangoAlto)
                        )
                    {
                        // The admission flag is independent of the range check above: an in-range
                        // reading can still be saved as not admitted.
                        var r = ValidarTemperatura(Convert.ToDouble(eTemperatura.Text));

                        PersonaIngreso Per = new PersonaIngreso();
                        Per.Admitido = r;
                        Per.Persona = Convert.ToInt64(IdPersona);
                        // The door description passed below is read from the Puertas list at
                        // PosPuertaEscogida, so that index and PuertaEscogidaID must refer to the
                        // same door.
                        Per.PuntoControl = Convert.ToInt64(Configuracion.PuertaEscogidaID);
                        Per.Temperatura = float.Parse(eTemperatura.Text);
                        Per.Fecha = DateTime.Now;
                        Per.Hora = DateTime.Now;

                        if (EsGuardia)
                            Per.Guardia = Convert.ToInt64(VariablesGlobales.State.DatosActuales.Persona.Id);

                        try
                        {
                            var dParams = await DatosCuentaHelper.ObtenParametrosGuardarPersonaIngreso(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, Per,
                                nombre, VariablesGlobales.State.DatosActuales.Puertas[Configuracion.PosPuertaEscogida].Descripcion, Flujo.AlumnoNotificarIngreso,
                                Flujo.AlumnoNotificarTempAlta, VariablesGlobales.State.DatosActuales.Configuracion.Variables["ZonaHoraria"],
                                Configuracion.ConfiguracionBSE.PersonaNotificarIngreso, Flujo.DestinatarioE, Flujo.DestinatarioP);// Enviamos el id del colegio y los datos a guardar

                            var R = await ServidorRecursos.GuardarPersonaIngreso(VariablesGlobales.State.DatosGen.TokenServer, dParams);

                            // Only this branch shows the result popup and leaves the page; a
                            // server error or an exception only shows the message.
                            if (R.SinError)
                            {
                                UserDialogs.Instance.HideLoading();

                                await PopupNavigation.Instance.PushAsync(new AlertaTemperatura(nombre, Per.Admitido, eTemperatura.Text, Flujo, IdPersona));
                                // The result popup stays up for VariablesGlobales.ocultaralerta
                                // milliseconds before it is closed automatically.
                                await Task.Delay(VariablesGlobales.ocultaralerta);

                                VariablesGlobales.EntrarCodigo = true;

                                // The popup may already have been closed by the user during the
                                // wait, so it is popped only if the stack is non-empty.
                                if (PopupNavigation.Instance.PopupStack.Count != 0)
                                    await PopupNavigation.Instance.PopAsync(true);

                                EmpezarOtraVez();
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                await DisplayAlert("Error", R.Mensaje, "Entendido");
                            }
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            await DisplayAlert("Error", ex.Message, "Entendido");
                        }
                    }
                    else
                    {
                        eTemperatura.Text = "";
                        UserDialogs.Instance.HideLoading();

                        titulo = "Lectura fuera de rango";

                        // On UWP the standard alert waits for the user to dismiss it; elsewhere
                        // the InteractiveAlerts dialog is shown and disposed automatically after
                        // two seconds.
                        if (Device.RuntimePlatform.Equals("UWP"))
                        {
                            await DisplayAlert(titulo, "", "Entendido");
                        }
                        else
                        {
                            InteractiveAlertConfig config = new InteractiveAlertConfig();
                            config.Style = InteractiveAlertStyle.iOS;
                            config.Message = titulo;
                            if (Device.RuntimePlatform.Equals("iOS"))
                            {
                                config.Title = "Atención";
                            }
                            config.OkButton = new InteractiveActionButton
                            {
                                Title = "Entendido"
                            };
                            var alert = InteractiveAlerts.Instance.ShowAlert(config);
                            await Task.Delay(2000);
                            alert.Dispose();
                        }

                        Continuar = false;
                        Procesado = false;
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();

                    // An empty entry does not check the range and saves nothing; the alert below
                    // closes after VariablesGlobales.ocultaralerta milliseconds.
                    titulo = "Ingresa temperatura para continuar";

                    if (Device.RuntimePlatform.Equals("UWP"))
                    {
                        await DisplayAlert(titulo, "", "Entendido");
                    }
                    else
                    {
                        InteractiveAlertConfig config = new InteractiveAlertConfig();
                        config.Style = InteractiveAlertStyle.iOS;
                        config.Message = titulo;
                        if (Device.RuntimePlatform.Equals("iOS"))
                        {
                            config.Title = "Atención";
                        }
                        config.OkButton = new InteractiveActionButton
                        {
                            Title = "Entendido"
                        };
                        var alert = InteractiveAlerts.Instance.ShowAlert(config);
                        await Task.Delay(VariablesGlobales.ocultaralerta);
                        alert.Dispose();
                    }

                    Procesado = false;
                }
            }
        }
        /// <summary>
        /// Reads the text aloud through Xamarin.Essentials at 75% volume and normal pitch.
        /// </summary>
        public async Task SpeakNow(string texto)
        {
            var settings = new SpeechOptions()
            {
                Volume = 0.75f,
                Pitch = 1.0f
            };

            await TextToSpeech.SpeakAsync(texto, settings);
        }

        void Cancelar_Clicked(object sender, EventArgs e)
        {
            if (ECIA)
            {
                VariablesGlobales.EntrarCodigo = true;
            }
            // Returns to the root page without awaiting the navigation.
            Navigation.PopToRootAsync();
        }

        private async void EmpezarOtraVez()
        {
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Admits any temperature up to and including TemperaturaMaxima: with a maximum of 37.5, a
        /// reading of 37.5 is admitted and 37.6 is not.
        /// </summary>
        private bool ValidarTemperatura(double temperatura)
        {
            var r = true;

            if (temperatura > Flujo.TemperaturaMaxima)
            {
                r = false;
            }

            return r;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Unsubscribing first prevents handlers from stacking up when the page appears more
            // than once.
            MessagingCenter.Unsubscribe<string>(this, "TemperaturaLeida");
            MessagingCenter.Subscribe<string>(this, "TemperaturaLeida", (temperatura) =>
            {
                // The message may arrive off the UI thread, so the entry update and registration
                // are marshalled to the main thread; a received reading is registered straight
                // away, with no tap needed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    eTemperatura.Text = temperatura;
                    RegistrarDatos_Clicked(null, null);
                });
            });

            MessagingCenter.Unsubscribe<string>(this, "IntentarDeNuevo");
            MessagingCenter.Subscribe<string>(this, "IntentarDeNuevo", (Mensaje) =>
            {
                // The alert is shown without awaiting it.
                DisplayAlert("", Mensaje, "Entendido");
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Dropping both subscriptions keeps readings from being registered while the page is
            // not visible.
            MessagingCenter.Unsubscribe<string>(this, "TemperaturaLeida");
            MessagingCenter.Unsubscribe<string>(this, "IntentarDeNuevo");
        }

        private void btnLeer_Clicked(object sender, EventArgs e)
        {
            // Asks the thermometer integration to take a reading. The result comes back as a
            // "TemperaturaLeida" message. The button is shown only for thermometer type 3
            // (ThermoDock) with TDManual on.
            MessagingCenter.Send((Button)sender, "TDLeer");
        }
    }
}
