/*
 * Popup page where the user picks a control point (door), camera, thermometer model and QR read
 * delay, and sets two toggles. The constructor builds the thermometer list, then
 * ObtenerInformacion fills the pickers from the saved Configuracion values and the doors in
 * VariablesGlobales. Choosing a thermometer broadcasts it through MessagingCenter right away.
 * Accepting checks that a door is chosen and that ThermoDock is set up, writes every choice back
 * to Configuracion, refreshes the shared main-screen controls and closes the popup; cancelling
 * closes it without saving.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using BrataLio.Core;
using BrataLio.Service;
using BrataLio.UI;
using BrataLio.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuntoControl : PopupPage
    {
        /// <summary>
        /// Indexed with PTermometro.SelectedIndex, so its order must match the termometros labels.
        /// </summary>
        List<TermometroModel> lstTermometros;
        TermometroModel termometroSeleccionado;
        /// <summary>
        /// Picker labels in the same order as lstTermometros; Guardar_Clicked treats index 3 as
        /// ThermoDock.
        /// </summary>
        string[] termometros = new string[] { "K3 - modelo 1", "K3 - modelo 2", "K3 - modelo 3", "ThermoDock" };
        string[] camaras = new string[] { "Cámara trasera", "Cámara frontal" };
        /// <summary>
        /// Configuracion.QRsegundos stores this text itself, so these strings must match the
        /// literals in both switches below.
        /// </summary>
        string[] segundos = new string[] { "0.5 segundos", "1 segundo", "2 segundos", "3 segundos", "4 segundos", "5 segundos" };

        public PuntoControl()
        {
            InitializeComponent();
            // Removing before adding keeps the handler attached only once.
            this.SizeChanged -= PuntoControl_SizeChanged;
            this.SizeChanged += PuntoControl_SizeChanged;
            // Runs before ObtenerInformacion, so lstTermometros exists if restoring the
            // thermometer index triggers PTermometro_SelectedIndexChanged.
            CrearListaDeTermometros();
            // This is an async void call and is not awaited, so the door picker, which is filled
            // after an await, may be populated after the constructor returns.
            ObtenerInformacion();
        }

        void CrearListaDeTermometros()
        {
            lstTermometros = new List<TermometroModel>
            {
                new TermometroModel
                {
                    // Only K3-1 and K3-3 set BaudRate to 115200; the other two keep
                    // TermometroModel's default.
                    Nombre = "K3-1",
                    Tipo = TermometroModel.T_K3_1,
                    BaudRate = 115200
                },
                new TermometroModel
                {
                    Nombre = "K3-2",
                    Tipo = TermometroModel.T_K3_2
                },
                new TermometroModel
                {
                    Nombre = "K3-3",
                    Tipo = TermometroModel.T_K3_3,
                    BaudRate = 115200
                },
                new TermometroModel
                {
                    Nombre = "ThermoDock",
                    Tipo = TermometroModel.T_THERMODOCK
                }
            };
        }

        private async void PTermometro_SelectedIndexChanged(object sender, EventArgs e)
        {
            int i = PTermometro.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected, which would not be a valid list index.
            if (i > -1)
            {
                termometroSeleccionado = lstTermometros[i];
                // Subscribers to "TermometroSeleccionado" get the model before the user accepts,
                // including when the saved index is restored on open.
                MessagingCenter.Send<TermometroModel>(termometroSeleccionado, "TermometroSeleccionado");
            }
        }

        private void PuntoControl_SizeChanged(object sender, EventArgs e)
        {
            // The thermometer picker gets 70% of the main page width, for example 400 becomes 280.
            double widthPagina = Application.Current.MainPage.Width * 0.7;
            btnAceptar.Padding = new Thickness() { Left = 20, Right = 20, Top = 10, Bottom = 10 };
            btnCancelar.Padding = new Thickness() { Left = 20, Right = 20, Top = 10, Bottom = 10 };
            PTermometro.WidthRequest = widthPagina;
        }
        private async void ObtenerInformacion()
        {

            // The thermometer grid is shown only on platforms other than iOS.
            if (!Device.RuntimePlatform.Equals(Device.iOS))
            {
                gridTermometros.IsVisible = true;
            }
            swRecNombre.IsToggled = Configuracion.RecPorNombre;

            PCamara.ItemsSource = camaras;
            PCamara.SelectedIndex = Configuracion.Camara;

            pickerCodigosDificiles.ItemsSource = segundos;
            // Turns the saved text back into a picker index, for example "2 segundos" gives 2;
            // unknown text leaves the picker without a selection.
            switch (Configuracion.QRsegundos)
            {
                case "0.5 segundos":
                    pickerCodigosDificiles.SelectedIndex = 0;
                    break;
                case "1 segundo":
                    pickerCodigosDificiles.SelectedIndex = 1;
                    break;
                case "2 segundos":
                    pickerCodigosDificiles.SelectedIndex = 2;
                    break;
                case "3 segundos":
                    pickerCodigosDificiles.SelectedIndex = 3;
                    break;
                case "4 segundos":
                    pickerCodigosDificiles.SelectedIndex = 4;
                    break;
                case "5 segundos":
                    pickerCodigosDificiles.SelectedIndex = 5;
                    break;
                default:
                    break;
            }
            swCodigosDificiles.IsToggled = Configuracion.ReadHardQr;

            // The current registered account's night theme switches to the dark icon; UWP needs
            // the "Recursos/" folder prefix.
            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                string Recurso = "dark_configurar.png";
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    Recurso = "Recursos/dark_configurar.png";
                }
                btnConfigurar.Source = Recurso;
            }

            List<string> listaPuertas = new List<string>();
            // If there are no doors, the picker gets an empty list and Guardar_Clicked will stop
            // at its selection check.
            if (await Utils.ListNotNullorEmpty(VariablesGlobales.State.DatosActuales.Puertas))
            {
                foreach (ResourceAPI.Entidades.Puerta p in VariablesGlobales.State.DatosActuales.Puertas)
                {
                    listaPuertas.Add(p.Descripcion);
                }
            }
            PPuntoControl.ItemsSource = listaPuertas;
            // Restores the saved door by description; FindIndex picks the first match if
            // descriptions repeat, and no match leaves the picker unselected.
            if (Configuracion.NombrePuertaEscogida != null && Configuracion.NombrePuertaEscogida.Length > 0)
            {
                int pos = listaPuertas.FindIndex(x => x == Configuracion.NombrePuertaEscogida);
                if (pos != -1)
                {
                    PPuntoControl.SelectedIndex = pos;
                }
            }


            PTermometro.ItemsSource = termometros;
            // -1 means no thermometer was saved, so the picker keeps no selection.
            if (Configuracion.TipoTermometro != -1)
            {
                PTermometro.SelectedIndex = Configuracion.TipoTermometro;
            }

        }

        private async void btnConfigurar_Clicked(object sender, EventArgs e)
        {
            int pos = PTermometro.SelectedIndex;
            // Configurar gets this page and the current thermometer index, which is -1 when none
            // is chosen.
            NavigationPage nav = new NavigationPage(new Configurar(this, pos));

            // The bar colour comes from the "NavPrincipal" resource string as hex and is replaced
            // by a dark grey under the night theme.
            nav.BarBackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());

            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                nav.BarBackgroundColor = Color.FromHex("#262626");
            }
            nav.BarTextColor = Color.FromHex("#FFF");
            await Navigation.PushModalAsync(nav);
        }

        private async void Guardar_Clicked(object sender, EventArgs e)
        {
            int pos = PPuntoControl.SelectedIndex;

            if (pos.Equals(-1))
            {
                await DisplayAlert("Atención", "Favor de seleccionar un punto de control.", "Entendido");
                return;
            }

            pos = PTermometro.SelectedIndex;
            // Index 3 is ThermoDock; unless manual or sensor mode is on, it opens the configure
            // screen and returns without saving anything.
            if (pos.Equals(3) && Configuracion.TDManual == false && Configuracion.TDSensor == false)
            {
                await DisplayAlert("Atención", "Favor de configurar ThermoDoc.", "Entendido");
                btnConfigurar_Clicked(sender, new EventArgs());
                return;
            }

            // The sender is cast to Button, so this handler must be wired to a Button or the cast
            // throws.
            MessagingCenter.Send<Xamarin.Forms.Button>((Xamarin.Forms.Button)sender, "BotonProbarClick");
            Configuracion.Camara = PCamara.SelectedIndex;
            Configuracion.RecPorNombre = swRecNombre.IsToggled;
            pos = pickerCodigosDificiles.SelectedIndex;
            // Reverse of the mapping in ObtenerInformacion; -1 leaves QRsegundos unchanged.
            switch (pos)
            {
                case 0:
                    Configuracion.QRsegundos = "0.5 segundos";
                    break;
                case 1:
                    Configuracion.QRsegundos = "1 segundo";
                    break;
                case 2:
                    Configuracion.QRsegundos = "2 segundos";
                    break;
                case 3:
                    Configuracion.QRsegundos = "3 segundos";
                    break;
                case 4:
                    Configuracion.QRsegundos = "4 segundos";
                    break;
                case 5:
                    Configuracion.QRsegundos = "5 segundos";
                    break;
                default:
                    break;
            }
            Configuracion.ReadHardQr = swCodigosDificiles.IsToggled;
            // Indexes Puertas with the picker index, which works because listaPuertas was built
            // from Puertas in the same order.
            Configuracion.PuertaEscogidaID = VariablesGlobales.State.DatosActuales.Puertas[PPuntoControl.SelectedIndex].ID;
            Configuracion.NombrePuertaEscogida = VariablesGlobales.State.DatosActuales.Puertas[PPuntoControl.SelectedIndex].Descripcion;
            Configuracion.PosPuertaEscogida = PPuntoControl.SelectedIndex;
            Configuracion.TipoTermometro = PTermometro.SelectedIndex;
            // Updates the control-point label and search button that VariablesGlobales holds for
            // the main screen.
            VariablesGlobales.miPuntoControl.Text = Configuracion.NombrePuertaEscogida;

            VariablesGlobales.mibtnBuscar.IsVisible = swRecNombre.IsToggled;

            string iconoBoton = "";
            // Uses the RecPorNombre value just saved: a name-specific QR icon when on, the plain
            // QR icon when off, each with the UWP folder prefix.
            if (Configuracion.RecPorNombre)
            {
                iconoBoton = "qr_especifico.png";
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    iconoBoton = "Recursos/qr_especifico.png";
                }
            }
            else
            {
                iconoBoton = "qr.png";
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    iconoBoton = "Recursos/qr.png";
                }
            }
            VariablesGlobales.mibtnEscanear.Source = iconoBoton;
            // Closes the popup with animation only after every setting is written.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void Cerrar_PuntoControl(object sender, EventArgs e)
        {
            // Closing without saving leaves Configuracion unchanged, although a thermometer change
            // has already been broadcast.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
