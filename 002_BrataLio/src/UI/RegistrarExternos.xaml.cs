/*
 * Drives an enrolment form that registers a person either as "Externos" or as "Otros autorizados"
 * with associated students. The surname and name fields are first checked against the server for
 * homonyms, and only then is the save button enabled. Saving validates every field, builds a
 * Persona with email, phone, role, photos and the students gathered in
 * VariablesGlobales.EnrolamientoAlumnos, and sends it through ServidorRecursos.GuardarPersona.
 * Photos taken or picked are handed to a FotoNormal page in App.FotoTomada, and OnAppearing shows
 * the base64 images from App.FotoNormal and App.FotoMicro when App.ActualizarFotoExterno is set. A
 * successful save or a cancel resets the form and the shared global lists.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrataLio.Core;
using Acr.UserDialogs;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using InteractiveAlert;
using ResourceAPI.Entidades;
using Plugin.Settings;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrarExternos : ContentPage
    {
        #region ATRIBUTOS    
        bool? Admitido;
        string titulo;
        string mensaje;
        InteractiveAlertStyle ias;
        bool EsGuardia;
        #endregion

        #region CONTROLES
        Image imgEditar;
        private Image imgEliminar;
        /// <summary>
        /// Picker options whose selected index drives the rest of the page. Index 0 shows the QR
        /// option and saves role "100". Index 1 shows the student section, requires at least one
        /// student and saves role "70".
        /// </summary>
        string[] tipousuario = { "Externos", "Otros autorizados" };
        #endregion

        public RegistrarExternos()
        {
            InitializeComponent();
            // Unsubscribing first does nothing when no handler is attached, and it keeps the
            // handler from being attached twice.
            SizeChanged -= Cuestionarios_SizeChanged;
            SizeChanged += Cuestionarios_SizeChanged;
            // Camera and storage permissions are requested up front so the photo actions offered
            // by Cambiar_Tapped can reach the camera and the gallery.
            Utils.SolicitarPermisoCamara(true);
            Utils.SolicitarPermisoAlmacenamiento();
            // Both global lists are replaced rather than cleared, so students left from an earlier
            // enrolment do not carry into this person. Guardar_Clicked sends EnrolamientoAlumnos
            // as the Asociados.
            VariablesGlobales.EnrolamientoAlumnos = new List<Asociado>();                  
            VariablesGlobales.TempEnrolamientoAlumnos = new List<MiAlumno>();

            // Index 0 starts the page as "Externos", the same state that BorrarDatos and
            // Cancelar_Externos return to.
            PTipoUsuario.ItemsSource = tipousuario;
            PTipoUsuario.SelectedIndex = 0;

            lblTipoUsuario.IsVisible = true;
            PTipoUsuario.IsVisible = true;

            Title = "Enrolamiento";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The flag is cleared before the images are loaded, so later appearances, such as
            // returning from the student modal, do not reload the same photos.
            if (App.ActualizarFotoExterno)
            {
                App.ActualizarFotoExterno = false;
                if (App.FotoMicro != null && App.FotoNormal != null)
                {
                    // Each FromStream lambda decodes the base64 text into a fresh MemoryStream
                    // whenever the image asks for its stream. The strings must therefore still
                    // hold valid base64 at that time.
                    var imageSource = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(App.FotoNormal)));
                    var imageSourceMicro = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(App.FotoMicro)));
                    FotoNormal.Source = imageSource;
                    FotoMicro.Source = imageSourceMicro;
                }
            }
            // After the modal opened by AbrirAgregarAlumno closes, the page appears again.
            // LlenarListaAlumnos is called only for "Otros autorizados" and only when at least one
            // student has been collected.
            if (PTipoUsuario.SelectedIndex==1 && VariablesGlobales.EnrolamientoAlumnos.Count > 0)
            {
                LlenarListaAlumnos();
            }
        }

        async void Cuestionarios_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Evento que busca que no ahya registros con el mismo nombre
        /// </summary>
        async void Confirmar_Clicked(object sender, EventArgs e)
        {
            // Only the three name fields are required here; phone and email are checked later by
            // Validaciones. All three fields are checked before deciding, so every failing field
            // shows its own error label.
            bool Continuar = true;

            if (await Utils.HayInternet())
            {
                if (String.IsNullOrEmpty(eNombre.Text))
                {
                    Continuar = false;
                    lblNombreError.IsVisible = true;
                }
                if (String.IsNullOrEmpty(eAPaterno.Text))
                {
                    Continuar = false;
                    lblApePatError.IsVisible = true;
                }
                if (String.IsNullOrEmpty(eAMaterno.Text))
                {
                    Continuar = false;
                    lblApeMatError.IsVisible = true;
                }
                if (Continuar)
                {
                    // The short delay gives the loading dialog a chance to render before the
                    // server call starts.
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Espere un momento...");
                    await Task.Delay(100);

                    // The search string is built surname first. For eAPaterno "PEREZ", eAMaterno
                    // "Lopez" and eNombre "ana" it becomes "perez lopez ana" before
                    // Utils.Core_UppercaseWords is applied, and it is filtered by the school taken
                    // from the current token.
                    var nombre = Utils.Core_UppercaseWords(eAPaterno.Text.ToLower() + " " + eAMaterno.Text.ToLower() + " " + eNombre.Text.ToLower());
                    var ddParams = DatosCuentaHelper.FiltradoBusqueda(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, nombre);
                    var recipiente = await ServidorRecursos.ObtenBusquedaPersona(VariablesGlobales.State.DatosGen.TokenServer, ddParams);
                    if (recipiente.SinError)
                    {
                        if (recipiente.Data != null)
                        {
                            // Any match means a possible homonym. Answering No wipes the whole
                            // form through BorrarDatos, and answering Yes enables the save button.
                            // With no match the button is enabled and the user is told to
                            // continue. When Data is null the button stays as it was.
                            if (recipiente.Data.Count > 0)
                            {
                                bool answer = await DisplayAlert("Atención", "Ya existe una persona registrada con este nombre. ¿Desea registrarla como homónimo?", "Sí", "No");
                                if (!answer)
                                {
                                    BorrarDatos();
                                }
                                else
                                {
                                    HabilitarBoton();
                                }
                            }
                            else
                            {
                                HabilitarBoton();
                                await DisplayAlert("", "Puede continuar registro de esta persona", "Entendido");
                            }
                        }
                        // Focus moves to the phone field after any successful search, including
                        // after BorrarDatos has cleared the form.
                        eTelefono.Focus();
                    }
                    else
                    {
                        await DisplayAlert("Error", recipiente.Mensaje, "Entendido");
                    }
                    // The loading dialog is hidden on both the success and the server-error paths,
                    // after any alert has been dismissed.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }
            }
            else
            {
                await DisplayAlert("Error", "Necesitas internet para esta operación", "Entendido");
            }
        }

        void HabilitarBoton()
        {
            btnAceptar.IsEnabled = true;
        }

        /// <summary>
        /// Returns the page to its initial state: empty fields, a disabled save button, QR checked,
        /// "Externos" selected, the placeholder image (under Recursos on UWP), empty photo strings
        /// and fresh global student lists. It is also the OK action of the success alert.
        /// </summary>
        void BorrarDatos()
        {
            eNombre.Text = string.Empty;
            eAPaterno.Text = string.Empty;
            eAMaterno.Text = string.Empty;
            eTelefono.Text = string.Empty;
            eCorreoElectronico.Text = string.Empty;
            eObservaciones.Text = string.Empty;
            btnAceptar.IsEnabled = false;

            chBoxQR.IsChecked = true;

            PTipoUsuario.SelectedIndex = 0;

            FotoMicro.Source = "cuentasusuario.png";
            FotoNormal.Source = "cuentasusuario.png";

            if (Device.RuntimePlatform.Equals("UWP"))
            {
                FotoMicro.Source = "Recursos/cuentasusuario.png";
                FotoNormal.Source = "Recursos/cuentasusuario.png";
            }

            // Empty strings are stored, and Guardar_Clicked compares against "" when deciding
            // which photos are sent.
            App.FotoNormal = "";
            App.FotoMicro = "";

            GridAlumnos.Children.Clear();

            VariablesGlobales.EnrolamientoAlumnos = new List<Asociado>();
            VariablesGlobales.TempEnrolamientoAlumnos = new List<MiAlumno>();
        }

        /// <summary>
        /// Every field is checked in one pass, so all error labels appear together rather than one
        /// per attempt. The result is false when any check fails.
        /// </summary>
        async Task<bool> Validaciones()
        {
            bool Continuar = true;
            if (String.IsNullOrEmpty(eNombre.Text))
            {
                Continuar = false;
                lblNombreError.IsVisible = true;
            }
            if (String.IsNullOrEmpty(eAPaterno.Text))
            {
                Continuar = false;
                lblApePatError.IsVisible = true;
            }
            if (String.IsNullOrEmpty(eAMaterno.Text))
            {
                Continuar = false;
                lblApeMatError.IsVisible = true;
            }
            if (String.IsNullOrEmpty(eTelefono.Text))
            {
                Continuar = false;
                lblTelError.IsVisible = true;
            }
            // The phone must have exactly 10 characters: "5512345678" passes, while "551234" shows
            // lblTelError. Only the length is checked, not the characters.
            if (!String.IsNullOrEmpty(eTelefono.Text) && eTelefono.Text.Length != 10)
            {
                Continuar = false;
                lblTelError.IsVisible = true;
            }
            if (String.IsNullOrEmpty(eCorreoElectronico.Text))
            {
                Continuar = false;
                lblCorreoError.IsVisible = true;
            }
            // ValidarCorreo runs only on non-empty text, because an empty field is already
            // reported by the check above.
            if (!String.IsNullOrEmpty(eCorreoElectronico.Text) && !ValidarCorreo(eCorreoElectronico.Text))
            {
                Continuar = false;
                lblCorreoError.IsVisible = true;
            }
            // For "Otros autorizados" the QR box is unchecked as a side effect, so the flag sent
            // by Guardar_Clicked is false for that type. At least one collected student is
            // required; no label is shown for missing students, only the general alert.
            if (PTipoUsuario.SelectedIndex==1)
            {
                chBoxQR.IsChecked = false;
                if (VariablesGlobales.EnrolamientoAlumnos.Count == 0)
                {
                    Continuar = false;
                }
            }
            return Continuar;
        }

        bool ValidarCorreo(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Evento para el guardado del registro de la persona
        /// </summary>
        async void Guardar_Clicked(object sender, EventArgs e)
        {
            if (await Validaciones())
            {
                List<String> Roles = new List<string>();

                // The role code comes from the picker: "100" for index 0 and "70" otherwise.
                // Exactly one role is sent per person.
                if (PTipoUsuario.SelectedIndex == 0)
                {
                    Roles.Add("100");
                }
                else 
                {
                    Roles.Add("70");
                }

                List<CuentaWeb> cuentasLocal = new List<CuentaWeb>();
                CuentaWeb cuenta = new CuentaWeb()
                {
                    Cuenta = eCorreoElectronico.Text,
                    Tipo = "EMAIL"
                };

                cuentasLocal.Add(cuenta);
                List<Telefono> telefonos = new List<Telefono>();
                Telefono tel = new Telefono()
                {
                    Numero = eTelefono.Text,
                    Tipo = "2"
                };

                telefonos.Add(tel);

                // When there is no micro photo, the normal photo is cleared too. With FotoMicro ""
                // the Persona is sent with both photos empty rather than with only the full-size
                // one.
                if (App.FotoMicro == "")
                {
                    App.FotoNormal = "";
                }

                // Names are lowercased before Utils.Core_UppercaseWords, the same treatment the
                // homonym search in Confirmar_Clicked gives them.
                var new_persona = new Persona
                {
                    Nombre = Utils.Core_UppercaseWords(eNombre.Text.ToLower()),
                    ApellidoPaterno = Utils.Core_UppercaseWords(eAPaterno.Text.ToLower()), 
                    ApellidoMaterno = Utils.Core_UppercaseWords(eAMaterno.Text.ToLower()),
                    CuentasWeb = cuentasLocal,
                    Telefonos = telefonos,
                    Roles = Roles,
                    Asociados = VariablesGlobales.EnrolamientoAlumnos,
                    Observaciones = eObservaciones.Text,
                    Foto = App.FotoNormal,
                    FotoMicro = App.FotoMicro
                };

                // The QR checkbox is read here, after Validaciones may have unchecked it for
                // "Otros autorizados".
                var ddParams = await DatosCuentaHelper.ObtenParametrosGuardarPersona(
                    VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, new_persona, chBoxQR.IsChecked);
                var recipiente = await ServidorRecursos.GuardarPersona(VariablesGlobales.State.DatosGen.TokenServer, ddParams);
                if (recipiente.SinError)
                {
                    string titulo = "Aviso", mensaje = "Se guardó registro exitosamente", boton = "Entendido";

                    // On UWP the form is cleared only after the native alert is dismissed.
                    // Elsewhere the InteractiveAlert's OK action calls BorrarDatos, and the alert
                    // title is set only on iOS.
                    if (Device.RuntimePlatform.Equals("UWP"))
                    {
                        await DisplayAlert(titulo, mensaje, boton);
                        BorrarDatos();
                    }
                    else
                    {

                        var alertconfig = new InteractiveAlertConfig
                        {
                            Style = InteractiveAlertStyle.Style_1,

                            OkButton = new InteractiveActionButton
                            {
                                Title = boton,
                                Action = BorrarDatos
                            }
                        };

                        if (Device.RuntimePlatform.Equals("iOS"))
                        {
                            alertconfig.Title = titulo;
                        }
                        alertconfig.Message = mensaje;
                        InteractiveAlerts.Instance.ShowAlert(alertconfig);
                    }
                }
                else
                {
                    await DisplayAlert("Error", recipiente.Mensaje, "Entendido");
                }
            }
            else
            {
                await DisplayAlert("Atención", "Favor de verificar los datos", "Entendido");
            }

        }

        /// <summary>
        /// Performs the same reset as BorrarDatos step for step, so cancelling and saving leave the
        /// page in the same state.
        /// </summary>
        void Cancelar_Externos(object sender, EventArgs e)
        {
            eNombre.Text = string.Empty;
            eAPaterno.Text = string.Empty;
            eAMaterno.Text = string.Empty;
            eTelefono.Text = string.Empty;
            eCorreoElectronico.Text = string.Empty;
            eObservaciones.Text = string.Empty;
            btnAceptar.IsEnabled = false;

            chBoxQR.IsChecked = true;

            PTipoUsuario.SelectedIndex = 0;

            FotoMicro.Source = "cuentasusuario.png";
            FotoNormal.Source = "cuentasusuario.png";

            if (Device.RuntimePlatform.Equals("UWP"))
            {
                    FotoMicro.Source = "Recursos/cuentasusuario.png";
                    FotoNormal.Source = "Recursos/cuentasusuario.png";                
            }

            App.FotoNormal = "";
            App.FotoMicro = "";

            GridAlumnos.Children.Clear();

            VariablesGlobales.EnrolamientoAlumnos = new List<Asociado>();
            VariablesGlobales.TempEnrolamientoAlumnos = new List<MiAlumno>();
        }

        #region EVENTOS PARA SALTAR CONTROLES

        /// <summary>
        /// The Return key moves through the fields in the order apellido paterno, apellido materno,
        /// nombre, which matches the order of the search string.
        /// </summary>
        void eAPaterno_Completed(object sender, System.EventArgs e)
        {
            eAMaterno.Focus();
        }

        void eAMaterno_Completed(object sender, EventArgs e)
        {
            eNombre.Focus();
        }

        void eNombre_Completed(object sender, System.EventArgs e)
        {
            // Finishing the name runs the homonym search directly. Confirmar_Clicked does not read
            // its sender or arguments, so nulls are passed.
            Confirmar_Clicked(null, null);
        }

        void eTelefono_Completed(object sender, EventArgs e)
        {
            eCorreoElectronico.Focus();
        }

        void eCorreoElectronico_Completed(object sender, System.EventArgs e)
        {
            eObservaciones.Focus();
        }

        #endregion

        async void Cambiar_Tapped(object sender, System.EventArgs e)
        {
            // The result is the label of the chosen button. Cancelar, or dismissing the sheet,
            // matches neither branch, so nothing happens.
            string act = await DisplayActionSheet("Foto de perfil", "Cancelar", null, "Tomar foto", "Seleccionar foto de galeria");
            if(act == "Tomar foto"){
                // These async void calls are not awaited, and each one reports its own exceptions
                // in an alert.
                TomarFotoAsync();
            }else if(act == "Seleccionar foto de galeria"){
                SeleccionaFotoAsync();
            }
        }

        public async void TomarFotoAsync()
        {
            try
            {
                // Initialize must complete before the availability flags are read.
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("Aviso", "No se detectó cámara", "Entendido");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    CompressionQuality = 100,
                    SaveToAlbum = false,
                    AllowCropping = false,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small
                });

                // A null file means the user backed out of the camera, so the page is left
                // unchanged.
                if (file == null)
                    return;

                // The photo is handed to the next page through App.FotoTomada. Back on this page,
                // OnAppearing shows App.FotoNormal and App.FotoMicro once
                // App.ActualizarFotoExterno is set.
                App.FotoTomada = file;
                await Navigation.PushAsync(new FotoNormal(true));
            }
            catch (Exception e2)
            {
                await DisplayAlert("Error", e2.Message, "Entendido");
            }
        }

        public async void SeleccionaFotoAsync()
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Aviso", "No se puede seleccionar foto", "Entendido");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Small,
                });

                // The file is null when the gallery picker is cancelled.
                if (file == null)
                    return;

                App.FotoTomada = file;
                await Navigation.PushAsync(new FotoNormal(true));
            }
            catch (Exception e2)
            {
                await DisplayAlert("Error", e2.Message, "Entendido");
            }
        }

        async void SeleccionTipoUsuario(object sender, EventArgs e)
        {
            // Every type change discards the collected students and the grid, so switching to
            // "Externos" and back starts the list from empty.
            VariablesGlobales.EnrolamientoAlumnos = new List<Asociado>();
            VariablesGlobales.TempEnrolamientoAlumnos = new List<MiAlumno>();

            int id = (sender as Picker).SelectedIndex;
            GridAlumnos.Children.Clear();
            switch (id)
            {
                case 0:
                    stllEnviarQR.IsVisible = true;
                    lblAlumnos.IsVisible = false;
                    GridAlumnos.IsVisible = false;
                    imgAgregar.IsVisible = false;
                    break;
                case 1:
                    stllEnviarQR.IsVisible = false;
                    lblAlumnos.IsVisible = true;
                    GridAlumnos.IsVisible = true;
                    imgAgregar.IsVisible = true;
                    break;
                // Reached when the picker has no selection, which is index -1.
                default:
                    await DisplayAlert("Aviso","Selecciona tipo de usuario para continuar","Entendido");
                    break;
            }
        }

        async void AbrirAgregarAlumno(object sender, EventArgs e)
        {
            // The student editor opens modally inside its own NavigationPage so that it has a bar.
            // When it closes, OnAppearing calls LlenarListaAlumnos if students were collected.
            var navPage = new NavigationPage(new AgregarAlumnos(null,""));
            navPage.BarBackgroundColor = Color.FromHex((Application.Current.Resources["NavPrincipal"]).ToString());
            // The bar color comes from the NavPrincipal resource and is replaced by a dark gray
            // when the current account uses the night theme. The text stays white either way.
            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                navPage.BarBackgroundColor = Color.FromHex("#262626");
            }
            navPage.BarTextColor = Color.FromHex("#FFF");
            await Navigation.PushModalAsync(navPage, true);
        }
    }
}
