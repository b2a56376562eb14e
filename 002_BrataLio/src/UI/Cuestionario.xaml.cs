/*
 * Pre-entry health questionnaire page that works in one of two modes, chosen by SegundaPantalla.
 * In list mode it shows the signed-in person and, when the account has students, each student.
 * Tapping a row fetches that person's FlujoBSE from the server and, if a questionnaire is still
 * needed, pushes a second instance of this page in questionnaire mode. Questionnaire mode builds
 * one Sí/No radio group per question, writes each choice back into the shared Preguntas list, and
 * on submit marks the questionnaire valid only when every answer equals its expected value, then
 * saves it and returns to the root page. Most UI work is queued with
 * Device.BeginInvokeOnMainThread, so it runs after the calling method has returned.
 */
using Acr.UserDialogs;
using InteractiveAlert;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.InputKit.Shared.Controls;
using ResourceAPI.Entidades;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using BrataLio.Core;
using BrataLio.Service;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using BrataLio.Domain.Enums;

namespace BrataLio.UI
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Cuestionario : ContentPage
    {
        /// <summary>
        /// Flow of the person being handled; in list mode it is replaced by the server result when
        /// a row is picked, and in questionnaire mode its Cuestionario is the object edited and
        /// sent.
        /// </summary>
        FlujoBSE Flujo;
        public bool EsNotificacion;
        /// <summary>
        /// False shows the people list; true shows the questionnaire form for IdPersona.
        /// </summary>
        bool SegundaPantalla;
        /// <summary>
        /// People rows in insertion order: the signed-in person first, then each student;
        /// ObtenYAbrirInformacion reads it by position.
        /// </summary>
        ObservableCollection<GeneralItem> ls;
        ObservableCollection<AlumnoARecoger> personas;
        /// <summary>
        /// Taken from Flujo.Cuestionario.Preguntas, so answers written here end up in the
        /// questionnaire that gets sent.
        /// </summary>
        List<CuestionarioCOVIDPregunta> Preguntas;
        CuestionarioCOVID CuestionarioCOVID;
        CuestionarioCOVID DCuestionario;
        string IdPersona;

        bool EsGuardia = false;
        /// <summary>
        /// True when the current data has at least one student; it decides whose Id goes into
        /// AplicoCuestionario and whether PrincipalRoot does anything after popping.
        /// </summary>
        bool EsTutor = false;
        string miTipoUsuario;
        bool? Admitido;
        string rol;
        ObservableCollection<GeneralItem> PersonasCollection;

        /// <summary>
        /// LlenarFormulario reads the keys "Nombre", "IdPersona" and "Rol", so questionnaire mode
        /// needs all three.
        /// </summary>
        public Dictionary<string, string> DicPersona;

        /// <param name="IdPersona"> Id de la persona navegada al cuestionario </param>
        /// <param name="SegundaPantalla"> Es el llenado del cuestionario o la lista de personas designadas </param>
        public Cuestionario(FlujoBSE Flujo, string IdPersona = null, Dictionary<string, string> DicPersona = null, bool SegundaPantalla = false, bool EsNotificacion = false)
        {
            InitializeComponent();
            this.Flujo = Flujo;
            this.IdPersona = IdPersona;
            this.SegundaPantalla = SegundaPantalla;
            this.EsNotificacion = EsNotificacion;
            this.DicPersona = DicPersona;
            miTipoUsuario = Convert.ToString(Flujo.TipoUsuario);
            // Removing the handler before adding it keeps a single subscription.
            this.SizeChanged -= Cuestionario_SizeChanged;
            this.SizeChanged += Cuestionario_SizeChanged;
            // The work is queued on the main thread, so the page content is filled after the
            // constructor has returned.
            ObtenerInformacion();
            if (App.Master != null)
                App.Master.IsPresented = false;
        }

        private void ObtenerInformacion()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                EsGuardia = await Utils.TieneRol("Guardia de entrega", VariablesGlobales.State.DatosGen);
                // EsTutor starts false and stays false when there is no current data to check.
                EsTutor = false;
                if (VariablesGlobales.State.DatosActuales != null)
                    EsTutor = await Utils.ListNotNullorEmpty<AlumnoRecoger>(VariablesGlobales.State.DatosActuales.Alumnos);

                if (SegundaPantalla)
                {
                    Title = "Cuestionario preingreso";

                    // The photo is looked up under the key "CuentaActual-IdPersona", the same key
                    // ObtenYAbrirInformacion uses when saving FotoMicro; without a path the image
                    // keeps its default source.
                    string sRutaArchivo = Utils.ObtenRutaArchivoSync("Foto.jpg", VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);
                    if (sRutaArchivo != null)
                    {
                        imgPersona.Source = sRutaArchivo;
                    }

                    TPersonas.IsVisible = false;
                    TTCuestionario.IsVisible = true;
                    SVCuestionario.IsVisible = true;
                    LlenarFormulario();
                }
                else
                {
                    var RegistradoenPortal = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Roles;

                    Title = "Cuestionario preingreso";
                    ls = new ObservableCollection<GeneralItem>();
                    // The first row is the signed-in person, named as paternal surname, maternal
                    // surname and given name, each lowercased and then word-capitalized.
                    ls.Add(new GeneralItem(Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno.ToLower()) + " " + Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno.ToLower()) + " " + Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.Nombre.ToLower()), "", VariablesGlobales.State.DatosActuales.Persona.Id, "70", Utils.ObtenNombreRol("70")));
                    if (await Utils.ListNotNullorEmpty<AlumnoRecoger>(VariablesGlobales.State.DatosActuales.Alumnos))
                    {
                        // Students are fetched for the school in the token payload and each
                        // becomes a row after the signed-in person.
                        personas = await DatosCuentaHelper.ListaAlumnosCuestionario(VariablesGlobales.State.DatosActuales, VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio);
                        foreach (var x in personas)
                        {
                            ls.Add(new GeneralItem(Utils.Core_UppercaseWords(x.NombreCompleto.ToLower()), "", x.ID, "70", Utils.ObtenNombreRol("50")));
                        }


                    }

                    // Personas_ItemSelected takes the tapped item's index in this collection, and
                    // ObtenYAbrirInformacion uses that index on ls, so both must hold the same
                    // rows in the same order.
                    PersonasCollection = Utils.ConvertListaToGeneralItem(ls);
                    lvPersonasTutor.ItemsSource = PersonasCollection;

                    BindingContext = this;
                    TPersonas.IsVisible = true;
                }

            });
        }

        /// <summary>
        /// Keeps the separator line at 80% of the main page width while the form header is visible;
        /// for example, a width of 400 gives porcentaje 80 and a width request of 320.
        /// </summary>
        private void Cuestionario_SizeChanged(object sender, EventArgs e)
        {
            if (TTCuestionario.IsVisible)
            {
                double porcentaje = Xamarin.Forms.Application.Current.MainPage.Width * 0.20;
                Linea.WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width - porcentaje;
            }
        }


        private void LlenarFormulario()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The loading dialog is hidden later, either by CrearCuestionario or by the else
                // branch below.
                UserDialogs.Instance.ShowLoading();
                await Task.Delay(200);
                // Every "Yo: " in the name is removed before display; the change is made in the
                // dictionary passed by the caller.
                if (DicPersona["Nombre"].Contains("Yo: "))
                {
                    DicPersona["Nombre"] = DicPersona["Nombre"].Replace("Yo: ", "");
                }

                // Day/month/year followed by 12-hour time and an AM/PM marker.
                Fecha.Text = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");
                Nombre.Text = DicPersona["Nombre"];
                rol = DicPersona["Rol"];
                Rol.Text = Utils.ObtenNombreRol(DicPersona["Rol"]);
                IdPersona = DicPersona["IdPersona"];
                Preguntas = Flujo.Cuestionario.Preguntas;
                // From here CuestionarioCOVID and Flujo.Cuestionario are the same object, so
                // PrincipalRoot later sees the Valido value set on submit.
                CuestionarioCOVID = Flujo.Cuestionario;

                // An unanswered questionnaire (null) or a rejected one (false) gets its questions
                // built; one already valid leaves the grid empty.
                if (!CuestionarioCOVID.Valido.HasValue) {
                    CrearCuestionario();
                } else if (!CuestionarioCOVID.Valido.Value) {
                    CrearCuestionario();
                } else {
                    UserDialogs.Instance.HideLoading();
                }

                // The queued CrearCuestionario can run during this pause, before the grid is made
                // visible.
                await Task.Delay(500);
                GCuestionario.IsVisible = true;
                TPersonas.IsVisible = false;
                SVCuestionario.IsVisible = true;
            });
        }


        private void CrearCuestionario()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // One auto-height row per question and a single star column; question j goes in
                // row j.
                var rdc = new RowDefinitionCollection();
                var cdc = new ColumnDefinitionCollection();

                var PreguntasCNT = Preguntas.Count;
                for (int i = 0; i < PreguntasCNT; i++)
                {
                    rdc.Add(new RowDefinition { Height = GridLength.Auto });

                }

                cdc.Add(new ColumnDefinition { Width = GridLength.Star });

                GCuestionario.RowDefinitions = rdc;
                GCuestionario.ColumnDefinitions = cdc;

                // Font size is 16 by default and 14 on phones.
                var SizeText = 16.0;

                if (Device.Idiom.Equals(TargetIdiom.Phone))
                {
                    SizeText = 14;
                }

                // Index 0 is "Sí" and index 1 is "No"; Respuesta_Seleccion maps index 0 to true
                // and any other index to false.
                string[] array = new string[] { "Sí", "No" };
                for (int j = 0; j < Preguntas.Count; j++)
                {
                    var StackPregunta = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,

                        Margin = new Thickness(0, 0, 0, 10),
                    };

                    var StackRespuesta = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal
                    };

                    RadioButtonGroupView gv = new Plugin.InputKit.Shared.Controls.RadioButtonGroupView();
                    gv.Orientation = StackOrientation.Horizontal;

                    Label TxtPregunta = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = SizeText,
                        Text = Preguntas[j].Pregunta,
                        TextColor = Color.FromHex("#48484b"),
                    };
                    // With the account's night theme, the question text is white instead of dark
                    // grey.
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                    {
                        TxtPregunta.TextColor = Color.White;
                    }

                    for (int i = 0; i < array.Length; i++)
                    {
                        Plugin.InputKit.Shared.Controls.RadioButton radiobutton1 = new Plugin.InputKit.Shared.Controls.RadioButton();
                        radiobutton1.Text = array[i];
                        radiobutton1.CircleColor = Color.FromHex("#408fc6");
                        radiobutton1.Color = Color.FromHex("#408fc6");
                        radiobutton1.TextColor = Color.FromHex("#408fc6");
                        radiobutton1.TextFontSize = SizeText;
                        // Each button's MinimumWidthRequest holds its option index, 0 or 1.
                        radiobutton1.MinimumWidthRequest = i;


                        gv.Children.Add(radiobutton1);
                    }
                    // A stored answer preselects its option (true selects 0, false selects 1), and
                    // null leaves none selected. This is set before the handler is attached, so
                    // the preselection does not go through Respuesta_Seleccion.
                    if (Preguntas[j].Respuesta.HasValue)
                    {
                        gv.SelectedIndex = 0;
                        if (!Preguntas[j].Respuesta.Value)
                        {
                            gv.SelectedIndex = 1;
                        }
                    }
                    // The group's MinimumWidthRequest carries the question index;
                    // Respuesta_Seleccion reads it back, so the third group (2) writes
                    // Preguntas[2].
                    gv.MinimumWidthRequest = j;
                    gv.SelectedItemChanged -= Respuesta_Seleccion;
                    gv.SelectedItemChanged += Respuesta_Seleccion;

                    StackRespuesta.Children.Add(gv);

                    StackPregunta.Children.Add(TxtPregunta);
                    StackPregunta.Children.Add(StackRespuesta);
                    GCuestionario.Children.Add(StackPregunta, 0, j);
                }
                UserDialogs.Instance.HideLoading();
            });
        }

        /// <summary>
        /// Stores the chosen option in Preguntas at the index held in the group's
        /// MinimumWidthRequest: index 0 ("Sí") stores true, any other index stores false.
        /// </summary>
        private void Respuesta_Seleccion(object sender, EventArgs e)
        {
            bool Respuesta0 = false;
            // The double is turned into text and parsed back to an int, for example 2.0 becomes
            // "2" and then 2.
            string strID = (sender as RadioButtonGroupView).MinimumWidthRequest.ToString();
            int id = Convert.ToInt32(strID);

            int Seleccionado = (sender as RadioButtonGroupView).SelectedIndex;

            if (Seleccionado == 0)
                Respuesta0 = true;


            Preguntas[id].Respuesta = Respuesta0;
        }

        private void EnviarDatos_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool Continuar = true;
                // Completeness is checked only while the question grid is visible; otherwise
                // submission goes ahead with whatever answers exist.
                if (GCuestionario.IsVisible)
                {
                    for (int i = 0; i < Preguntas.Count; i++)
                    {
                        if (!Preguntas[i].Respuesta.HasValue)
                        {
                            Continuar = false;
                        }
                    }
                }


                if (Continuar)
                {
                    // ValidarRespuestas returns true when any answer is wrong, so Valido is its
                    // negation.
                    bool respuesta = ValidarRespuestas();
                    CuestionarioCOVID.Valido = !respuesta;
                    CuestionarioCOVID.Persona = Convert.ToInt64(IdPersona);
                    // An existing timestamp is kept; only the default DateTime.MinValue is
                    // replaced with the current time.
                    if (CuestionarioCOVID.FechayHora == DateTime.MinValue)
                        CuestionarioCOVID.FechayHora = DateTime.Now;

                    // The applier is the questioned person, unless the account has students, in
                    // which case it is the signed-in person.
                    CuestionarioCOVID.AplicoCuestionario = Convert.ToInt64(IdPersona);
                    if (EsTutor)
                    {
                        CuestionarioCOVID.AplicoCuestionario = Convert.ToInt64(VariablesGlobales.State.DatosActuales.Persona.Id);
                    }

                    EnviarAServidor(CuestionarioCOVID);
                }
                else
                {
                    // UWP uses a plain DisplayAlert; other platforms use InteractiveAlerts, with a
                    // title only on iOS.
                    if (Device.RuntimePlatform.Equals("UWP"))
                    {
                        string advertencia = "Favor de contestar todas las preguntas";
                        string ok = "Entendido";

                        await DisplayAlert("", advertencia, ok);
                    }
                    else
                    {
                        InteractiveAlertConfig AlertIAConfig = new InteractiveAlertConfig();
                        AlertIAConfig.Style = InteractiveAlertStyle.Error;
                        if (Device.RuntimePlatform.Equals("iOS"))
                        {
                            AlertIAConfig.Title = "Atención";
                        }
                        AlertIAConfig.Message = "Favor de contestar todas las preguntas";
                        AlertIAConfig.OkButton = new InteractiveActionButton()
                        {
                            Title = "Entendido",
                        };
                        InteractiveAlerts.Instance.ShowAlert(AlertIAConfig);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the questionnaire and reports the outcome. DatosCuentaHelper builds the parameters
        /// from the school, questionnaire, user type, portal name and mail flag. On success the
        /// message depends on Valido; on failure the server's message is shown and the page stays
        /// as it is.
        /// </summary>
        private void EnviarAServidor(CuestionarioCOVID cuestionarioCOVID)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                UserDialogs.Instance.ShowLoading();
                await Task.Delay(150);
                Dictionary<string, object> _param = await DatosCuentaHelper.ObtenParametrosGuardarCuestionario(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, cuestionarioCOVID, Convert.ToInt32(Flujo.TipoUsuario), VariablesGlobales.State.DatosActuales.PortalNombre, Flujo.EnviarCuestionarioCorreo, false, "", "");
                RecipienteGenerico<bool> resultado = await ServidorRecursos.GuardarCuestionario(VariablesGlobales.State.DatosGen.TokenServer, _param);
                if (resultado.SinError)
                {
                    UserDialogs.Instance.HideLoading();
                    // Valido was set in EnviarDatos_Clicked before this call, so .Value is
                    // present. In the rejected branch, PrincipalRoot runs only when the user taps
                    // the button.
                    if (!cuestionarioCOVID.Valido.Value)
                    {
                        if (Device.RuntimePlatform.Equals("UWP"))
                        {
                            if (await DisplayAlert("Atención", Flujo.MensajeAccesoNoPermitido, "Entendido", null))
                            {
                                PrincipalRoot();
                            }
                        }
                        else
                        {

                            InteractiveAlertConfig AlertIAConfig = new InteractiveAlertConfig();
                            AlertIAConfig.Style = InteractiveAlertStyle.Error;
                            AlertIAConfig.Message = Flujo.MensajeAccesoNoPermitido;
                            AlertIAConfig.Title = "Atención";
                            AlertIAConfig.OkButton = new InteractiveActionButton()
                            {
                                Title = "Entendido",
                                Action = PrincipalRoot
                            };
                            InteractiveAlerts.Instance.ShowAlert(AlertIAConfig);
                        }

                    }
                    else
                    {
                        // In the accepted branch on non-UWP platforms, the alert closes itself
                        // after VariablesGlobales.ocultaralerta, and PrincipalRoot then runs
                        // without waiting for a tap.
                        if (Device.RuntimePlatform.Equals("UWP"))
                        {
                            if (await DisplayAlert("Admitido", Flujo.MensajeAccesoPermitido, "Entendido", null))
                            {
                                PrincipalRoot();
                            }
                        }
                        else
                        {
                            InteractiveAlertConfig AlertIAConfig = new InteractiveAlertConfig();
                            AlertIAConfig.Style = InteractiveAlertStyle.Success;
                            AlertIAConfig.Message = Flujo.MensajeAccesoPermitido;
                            AlertIAConfig.Title = "Admitido";
                            AlertIAConfig.OkButton = new InteractiveActionButton()
                            {
                                Title = "Entendido",
                            };
                            var alert = InteractiveAlerts.Instance.ShowAlert(AlertIAConfig);
                            await Task.Delay(VariablesGlobales.ocultaralerta);
                            alert.Dispose();
                            PrincipalRoot();
                        }
                    }
                }
                else {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Error", resultado.Mensaje, "Entendido");
                }
            });
        }

        /// <summary>
        /// Returns true when at least one Respuesta differs from its ValorCorrecto, and false for
        /// an empty list; for example, answers [true, false] against expected [true, true] give
        /// true.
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

        /// <summary>
        /// Opens the entry-pass page with the displayed name, the role code, the flow and the
        /// person Id.
        /// </summary>
        private async void PaginaSiguiente()
        {
            await Navigation.PushAsync(new PaseIngreso(Nombre.Text, rol, Flujo, IdPersona));
        }

        /// <summary>
        /// Pops to the root page. Only in questionnaire mode, for a non-tutor with a flow, it then
        /// rebuilds the form when the questionnaire was rejected, or hides the form and opens the
        /// welcome menu entry when it was accepted.
        /// </summary>
        private async void PrincipalRoot()
        {
            await Navigation.PopToRootAsync();
            if (!EsTutor && Flujo != null && SegundaPantalla)
            {
                UserDialogs.Instance.HideLoading();
                if (!Flujo.Cuestionario.Valido.Value)
                {
                    GCuestionario.Children.Clear();
                    // Clearing the grid first keeps the rebuilt questions from stacking on top of
                    // the old ones.
                    ObtenerInformacion();
                }
                else
                {
                    SVCuestionario.IsVisible = false;
                    UserDialogs.Instance.HideLoading();
                    App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
                }
            }

        }

        private void Personas_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = sender as ListView;
            // Resetting the selection at the end fires this handler again with null, which is
            // ignored here; the reset also lets the same row be tapped again.
            if (listView.SelectedItem == null)
            {
                return;
            }
            int pos = PersonasCollection.IndexOf(e.SelectedItem as GeneralItem);
            ObtenYAbrirInformacion(pos);
            listView.SelectedItem = null;
        }

        /// <summary>
        /// Loads the flow for the person at pos in ls and decides what to show: a denial popup, a
        /// questionnaire page, or a notice.
        /// </summary>
        private void ObtenYAbrirInformacion(int pos)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                Dictionary<string, string> _DicPersona = new Dictionary<string, string>();
                _DicPersona.Add("Nombre", ls[pos].Texto1);
                _DicPersona.Add("IdPersona", ls[pos].Texto3);
                _DicPersona.Add("Rol", ls[pos].Texto5);

                // Texto3 holds the person Id, the same value stored as "IdPersona" above.
                Dictionary<string, object> _param = await DatosCuentaHelper.ObtenParametrosFlujo(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, ls[pos].Texto3, Configuracion.ConfiguracionBSE, false);
                RecipienteGenerico<FlujoBSE> resultado = await ServidorRecursos.ObtenFlujo(VariablesGlobales.State.DatosGen.TokenServer, _param);
                if (resultado.SinError)
                {
                    Flujo = resultado.Data;

                    // The photo is saved under "CuentaActual-Id" so the questionnaire page for
                    // this person can show it.
                    if (!string.IsNullOrEmpty(Flujo.FotoMicro))
                    {
                        await Utils.GuardarArchivoBinario(new Archivo() { Nombre = "Foto.jpg", Data = Flujo.FotoMicro }, VariablesGlobales.State.DatosGen.CuentaActual + "-" + ls[pos].Texto3);
                    }

                    // A person who may not attend gets a popup for ocultaralerta, which is closed
                    // if still open; nothing else follows.
                    if (!Flujo.PuedeAsistir)
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertaDenegado(ls[pos].Texto1, resultado.Data, ls[pos].Texto3), true);
                        await Task.Delay(VariablesGlobales.ocultaralerta);
                        if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                        return;
                    }
                    // An unanswered or rejected questionnaire pushes a new page in questionnaire
                    // mode for this person; an accepted one only shows a notice.
                    if (Flujo.PedirCuestionario == true)
                    {
                        if (!Flujo.Cuestionario.Valido.HasValue)
                        {
                            await Navigation.PushAsync(new Cuestionario(Flujo, ls[pos].Texto3, _DicPersona, true, false));
                        }
                        else if (Flujo.Cuestionario.Valido.Value == false)
                        {
                            await Navigation.PushAsync(new Cuestionario(Flujo, ls[pos].Texto3, _DicPersona, true, false));
                        }
                        else if (Flujo.Cuestionario.Valido.Value)
                        {
                            UserDialogs.Instance.HideLoading();
                            await DisplayAlert("Atención", "Cuestionario contestado. Puede pasar al colegio.", "Entendido");
                        }


                    }
                    else
                    {
                        await DisplayAlert("Atención", "No se requiere cuestionario. Puede pasar al colegio.", "Entendido");
                    }


                }
                else
                {
                    await DisplayAlert("Error", resultado.Mensaje, "Entendido");
                }
            });
        }

        /// <summary>
        /// In list mode the list is rebuilt each time the page appears, for example after returning
        /// from the questionnaire page, in addition to the constructor's call.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!SegundaPantalla)
                ObtenerInformacion();

        }

        /// <summary>
        /// Opens the LinksCOVID popup with animation.
        /// </summary>
        private async void MostrarInformacion(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new LinksCOVID(), true);
        }

    }
}
