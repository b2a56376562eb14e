/*
 * Shows a pre-entry yes/no questionnaire for one person, taken from the flow object, and records
 * each tapped answer on the question list it shares with that questionnaire. The constructor
 * stores its inputs and starts the asynchronous load, which fills the header and builds one radio
 * group per question unless the questionnaire is already marked valid. Each radio group carries
 * its question index in MinimumWidthRequest, and the selection handler reads that index back. When
 * every question is answered, the answers are compared with the expected values, the questionnaire
 * is marked valid or not, and it is saved to the server. After a successful save, a failing
 * questionnaire shows the not-allowed message and returns to the root page; a passing one goes to
 * the temperature page or to the welcome popup, depending on configuration.
 */
using System;
using ResourceAPI.Entidades;

namespace BrataLio.UI
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using InteractiveAlert;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Plugin.InputKit.Shared.Controls;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using BrataLio.Core;
    using BrataLio.Service;
    using static BrataLio.Service.Configuracion;
    using Xamarin.Forms;
    using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;
    
    using Xamarin.Forms.Xaml;
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestCovid : ContentPage
    {
        /// <summary>
        /// Filled during loading from whether the current account has the "Guardia de entrega"
        /// role.
        /// </summary>
        bool EsGuardia;
        FlujoBSE Flujo;
        bool? Admitido = null;
        public string IdPersona;
        bool ECIA;
        string nombre, rol;
        /// <summary>
        /// Holds the same list as Flujo.Cuestionario.Preguntas, so answers written here are already
        /// on the questionnaire object that gets sent to the server.
        /// </summary>
        List<CuestionarioCOVIDPregunta> Preguntas;
        CuestionarioCOVID CuestionarioCOVID;

        /// <summary>
        /// ObtenerInformacion is async void and is not awaited, so the header and question grid are
        /// filled after the constructor returns.
        /// </summary>
        public TestCovid(string Nombre, string IdPersona, FlujoBSE Flujo, bool ECIA)
        {
            InitializeComponent();

            Title = "Cuestionario preingreso";

            // Removing the handler before adding it keeps it subscribed exactly once.
            this.SizeChanged -= TestCovid_SizeChanged;
            this.SizeChanged += TestCovid_SizeChanged;

            this.Flujo = Flujo;
            this.IdPersona = IdPersona;
            this.ECIA = ECIA;
            nombre = Nombre;

            rol = Utils.ObtenNombreRol(Convert.ToString(Flujo.TipoUsuario));
            ObtenerInformacion();
        }

        /// <summary>
        /// Sizes the separator line to 80% of the main page width. For example, a 400-wide page
        /// gives a margin of 80 and a line width of 320.
        /// </summary>
        private void TestCovid_SizeChanged(object sender, EventArgs e)
        {
            if (Application.Current.MainPage != null)
            {                
                double margenLateral = Application.Current.MainPage.Width * 0.2;
                if (Linea != null)
                {
                    Linea.WidthRequest = Application.Current.MainPage.Width - margenLateral;
                }
            }
        }

        private async void ObtenerInformacion()
        {
            UserDialogs.Instance.ShowLoading("");
            // The short delay gives the loading indicator a chance to show before the role lookup
            // runs.
            await Task.Delay(200);

            EsGuardia = await Utils.TieneRol("Guardia de entrega", VariablesGlobales.State.DatosGen);
            
            Nombre.Text = nombre;
            Rol.Text = rol;

            Rol.Text = Utils.ObtenNombreRol(Convert.ToString(Flujo.TipoUsuario));
            Fecha.Text = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");
            Preguntas = Flujo.Cuestionario.Preguntas;
            CuestionarioCOVID = Flujo.Cuestionario;

            // The photo path is keyed by the current account, a hyphen and the person id. When it
            // is null, the image source is left unchanged.
            string urlImg = Utils.ObtenRutaArchivoSync("FotoIngreso.jpg", VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);

            if (urlImg != null)
            {
                imgPersona.Source = urlImg;
            }

            // A questionnaire that is unanswered (null) or failed (false) is rebuilt with any
            // stored answers preselected. One already marked valid only hides the loader, and no
            // questions are built.
            if (CuestionarioCOVID.Valido == null)
            {
                CrearCuestionario();
            }
            else
            {
                if (CuestionarioCOVID.Valido == false)
                {
                    CrearCuestionario();
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }

            
        }

        private void CrearCuestionario()
        {
            RowDefinitionCollection rows = new RowDefinitionCollection();
            ColumnDefinitionCollection columnas = new ColumnDefinitionCollection();

            // Creates one auto-height row per question in a single star-width column, so each
            // question block sits in its own row.
            int altoFila = Preguntas.Count;

            for (int i = 0; i < altoFila; i++)
            {
                rows.Add(new RowDefinition { Height = GridLength.Auto });
            }

            columnas.Add(new ColumnDefinition { Width = GridLength.Star });

            GCuestionario.RowDefinitions = rows;
            GCuestionario.ColumnDefinitions = columnas;

            double fontSize = 16;

            // Phones use a 14-point font; other idioms keep 16.
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                fontSize = 14;
            }

            // The order matters: index 0 means true ("Sí") and index 1 means false ("No"). Both
            // the preselection below and Respuesta_Seleccion depend on it.
            string[] respuestas = { "Sí", "No" };

            for (int i = 0; i < Preguntas.Count; i++)
            {
                StackLayout spStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(0, 0, 0, 10)
                };

                StackLayout spStack2 = new StackLayout { Orientation = StackOrientation.Horizontal };
                RadioButtonGroupView RadioGroup = new RadioButtonGroupView();
                RadioGroup.Orientation = StackOrientation.Horizontal;

                Label lblPregunta = new Label();
                lblPregunta.FontAttributes = FontAttributes.Bold;
                lblPregunta.FontSize = fontSize;
                lblPregunta.Text = Preguntas[i].Pregunta;
                lblPregunta.TextColor = Color.FromHex("#48484b");

                // Under the night theme of the current account, the question text turns white.
                if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                {
                    lblPregunta.TextColor = Color.White;
                }

                for (int j = 0; j < respuestas.Length; j++)
                {
                    RadioButton rdRespuesta = new RadioButton();
                    rdRespuesta.Text = respuestas[j];
                    rdRespuesta.CircleColor = Color.FromHex("#408fc6");
                    rdRespuesta.Color = Color.FromHex("#408fc6");
                    rdRespuesta.TextColor = Color.FromHex("#408fc6");
                    rdRespuesta.TextFontSize = fontSize;
                    // Each button's MinimumWidthRequest holds its answer position, 0 or 1.
                    rdRespuesta.MinimumWidthRequest = j;
                    RadioGroup.Children.Add(rdRespuesta);
                }

                // A stored true selects index 0 and a stored false selects index 1. A null answer
                // leaves nothing selected, so the completeness check in EnviarDatos_Continuar will
                // reject it. The handler is attached only after this, so preselection does not
                // trigger it.
                if (Preguntas[i].Respuesta != null)
                {
                    RadioGroup.SelectedIndex = 0;

                    if (Preguntas[i].Respuesta == false)
                    {
                        RadioGroup.SelectedIndex = 1;
                    }
                }

                // The group's MinimumWidthRequest holds the question index. For example, the third
                // question's group gets 2, and Respuesta_Seleccion uses that value to find the
                // question to update.
                RadioGroup.MinimumWidthRequest = i;

                RadioGroup.SelectedItemChanged -= Respuesta_Seleccion;
                RadioGroup.SelectedItemChanged += Respuesta_Seleccion;

                spStack2.Children.Add(RadioGroup);

                spStack.Children.Add(lblPregunta);
                spStack.Children.Add(spStack2);

                // Places the question block in column 0, row i.
                GCuestionario.Children.Add(spStack, 0, i);
            }

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Reads the question index back from the group's MinimumWidthRequest. Selected index 0
        /// stores true on that question; any other index stores false.
        /// </summary>
        private void Respuesta_Seleccion(object sender, EventArgs e)
        {
            bool value = false;
            int index = Convert.ToInt32(((RadioButtonGroupView)sender).MinimumWidthRequest);

            if ((sender as RadioButtonGroupView).SelectedIndex == 0)
            {
                value = true;
            }

            Preguntas[index].Respuesta = value;
        }

        private async void EnviarDatos_Continuar(object sender, EventArgs e)
        {
            bool allCompleted = true;

            // Every question must have a non-null answer before anything is sent.
            for (int i = 0; i < Preguntas.Count; i++)
            {
                if (Preguntas[i].Respuesta == null)
                {
                    allCompleted = false;
                }
            }

            if (allCompleted)
            {
                // ValidarRespuestas returns true when any answer differs, so Valido is its
                // negation. For example, if three questions expect "No" and one is answered "Sí",
                // valid is true and Valido becomes false.
                bool valid = ValidarRespuestas();
                CuestionarioCOVID.Valido = !valid;
                // Both the person and the applier fields get the same id. Convert.ToInt64 throws
                // FormatException for a non-numeric id.
                CuestionarioCOVID.Persona = Convert.ToInt64(IdPersona);
                CuestionarioCOVID.AplicoCuestionario = Convert.ToInt64(IdPersona);
                CuestionarioCOVID.FechayHora = DateTime.Now;
                EnviarAServidor(CuestionarioCOVID);
            }
            else
            {
                // On UWP a built-in DisplayAlert is used. Other platforms use a single-button
                // InteractiveAlert, which gets a title only on iOS.
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    string message = "Favor de contestar todas las preguntas";
                    string ok = "Entendido";

                    await DisplayAlert("Atención", message, ok);
                }
                else
                {
                    InteractiveAlertConfig alertConfig = new InteractiveAlertConfig()
                    {
                        Style = InteractiveAlertStyle.SingleButton
                    };

                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        alertConfig.Title = "Atención";
                    }

                    alertConfig.Message = "Favor de contestar todas las preguntas";
                    alertConfig.OkButton = new InteractiveActionButton() { Title = "Entendido" };

                    InteractiveAlerts.Instance.ShowAlert(alertConfig);
                }
            }

        }

        /// <summary>
        /// Builds the save parameters from the school in the token, the questionnaire, the user
        /// type, the portal name, the notification settings and the person's name, then saves them.
        /// On a server error it shows the server's message and stays on this page, so the user can
        /// resend.
        /// </summary>
        private async void EnviarAServidor(CuestionarioCOVID dCuestionario)
        {
            UserDialogs.Instance.ShowLoading("");
            await Task.Delay(150);

            var parametros = await DatosCuentaHelper.ObtenParametrosGuardarCuestionario
                (
                    VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio
                    , dCuestionario, Flujo.TipoUsuario
                    , VariablesGlobales.State.DatosActuales.PortalNombre
                    , Flujo.EnviarCuestionarioCorreo
                    , ConfiguracionBSE.NotificarSiAlumnoRespondeAlIngresar
                    , nombre
                    , ConfiguracionBSE.MensajeNotificacionAlumnoResponde
                );


            RecipienteGenerico<bool> respuesta = await ServidorRecursos.GuardarCuestionario(VariablesGlobales.State.DatosGen.TokenServer, parametros);

            if (respuesta.SinError)
            {
                UserDialogs.Instance.HideLoading();

                // A failed questionnaire blocks entry. UWP waits for the button press; other
                // platforms show the alert, close it after VariablesGlobales.ocultaralerta
                // milliseconds, and then restart.
                if (dCuestionario.Valido == false)
                {
                    if (Device.RuntimePlatform.Equals("UWP"))
                    {
                        // With no cancel text, answer is true when the single button is pressed,
                        // which leads to the restart.
                        bool answer = await DisplayAlert("Atención", Flujo.MensajeAccesoNoPermitido, "Entendido", null);

                        if (answer)
                        {
                            EmpezarOtraVez();
                        }
                    }
                    else
                    {
                        InteractiveAlertConfig alertConfig = new InteractiveAlertConfig()
                        {
                            Style = InteractiveAlertStyle.SingleButton,
                            Message = Flujo.MensajeAccesoNoPermitido,
                            Title = "Atención",
                            OkButton = new InteractiveActionButton() { Title = "Entendido" }
                        };

                        var alert = InteractiveAlerts.Instance.ShowAlert(alertConfig);
                        await Task.Delay(VariablesGlobales.ocultaralerta);
                        alert.Dispose();

                        EmpezarOtraVez();
                    }
                }
                else
                {
                    if (dCuestionario.Valido == true)
                    {
                        UserDialogs.Instance.HideLoading();

                        string MensajeARBBloqueo = null;

                        // The optional "Bloqueo" entry in DatosExtra is read as a JObject and
                        // converted to a KeyValuePair<bool, string>. Its text goes to the welcome
                        // popup only when the key is true; otherwise the message stays null.
                        if (Flujo.DatosExtra != null)
                        {
                           if (Flujo.DatosExtra.ContainsKey("Bloqueo"))
                            {
                                //Bloqueo
                                var bloqueoJson = Flujo.DatosExtra["Bloqueo"] as JObject;

                                if (bloqueoJson != null)
                                {
                                    KeyValuePair<bool, string> bloqueo = bloqueoJson.ToObject<KeyValuePair<bool, string>>();

                                    if (bloqueo.Key == true)
                                    {
                                        MensajeARBBloqueo = bloqueo.Value;
                                    }
                                }
                            }

                        }
                
                        // When temperature taking is enabled, that page continues the flow and
                        // receives the same flow object and ECIA flag. Otherwise the welcome popup
                        // is shown and the app returns to the root page.
                        if (ConfiguracionBSE.ActivarTomaTemperatura)
                        {
                            await Navigation.PushAsync(new TomaTemperatura(Nombre.Text, IdPersona, Flujo, ECIA));
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertaBienvenida(nombre, DateTime.Now, IdPersona, Flujo.Inscripciones, Flujo.DestinatarioE, Flujo.DestinatarioP, MensajeARBBloqueo), true);

                            EmpezarOtraVez();
                        }
                    }
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();

                await DisplayAlert("Error", respuesta.Mensaje, "Entendido");
            }
        }

        /// <summary>
        /// Sets the EntrarCodigo flag before clearing the navigation stack back to the root page.
        /// </summary>
        private async void EmpezarOtraVez()
        {
            VariablesGlobales.EntrarCodigo = true;
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Returns true if at least one answer differs from ValorCorrecto, using nullable
        /// comparison, so an unanswered question would also count as a mismatch.
        /// </summary>
        private bool ValidarRespuestas()
        {
            bool respuesta = false;
            for (int i = 0; i < Preguntas.Count; i++)
            {
                if (Preguntas[i].Respuesta != Preguntas[i].ValorCorrecto)
                {
                    respuesta = true;
                }
            }

            return respuesta;
        }
    }
}
