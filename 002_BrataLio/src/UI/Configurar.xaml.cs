/*
 * A modal settings page for one thermometer kind, picked by an integer from 0 to 3, that hides the
 * caller's PuntoControl from construction until the page disappears. While the page is visible, it
 * listens for "TemperaturaLeida" messages and shows each reading in the test Entry on the main
 * thread. The test button broadcasts "BotonProbarClick" on its first tap, and on later taps it
 * sends "TDLeer" for ThermoDock only. Saving copies the ThermoDock switches into
 * Service.Configuracion before popping the modal, while closing pops it without saving.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Configurar : ContentPage
    {
        #region VARIABLES Y PROPIEDADES
        PuntoControl pc;
        int TipoTermometro;
        /// <summary>
        /// Stays false until the first test-button tap; it decides whether a tap broadcasts
        /// initialization or requests a reading.
        /// </summary>
        bool Inicializado;
        #endregion

        public Configurar(PuntoControl pc, int iTipoTermometro)
        {
            InitializeComponent();

            this.pc = pc;
            this.TipoTermometro = iTipoTermometro;
            this.pc.IsVisible = false;
            ObtenerInformacion();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Unsubscribing first keeps a repeated OnAppearing from registering the handler twice,
            // which would run it twice per message.
            MessagingCenter.Unsubscribe<string>(this, "TemperaturaLeida");
            MessagingCenter.Subscribe<string>(this, "TemperaturaLeida", (temperatura) =>
            {
                Device.BeginInvokeOnMainThread(() => {
                    // Actualiza el texto del Entry con la temperatura del termómetro
                    eTemPrueba.Text = temperatura;
                });
            });            
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            this.pc.IsVisible = true;
            // Desuscribirse del evento cuando la página desaparece para evitar fugas de memoria
            MessagingCenter.Unsubscribe<string>(this, "TemperaturaLeida");
        }

        private void ObtenerInformacion()
        {
            string sTitulo = "";
            // This is the default label, which the ThermoDock case overrides with "Inicializar"; a
            // type outside 0–3 leaves the title empty.
            this.btnProbar.Text = "Probar";
            switch (TipoTermometro)
            {
                case 0:
                    sTitulo = "Configurar K3 modelo 1";
                    break;
                case 1:
                    sTitulo = "Configurar K3 modelo 2";
                    break;
                case 2:
                    sTitulo = "Configurar K3 modelo 3";
                    break;
                case 3: // Termómetro Thermodock
                    sTitulo = "Configurar ThermoDock";
                    this.stllThermodock.IsVisible = true;
                    this.btnProbar.Text = "Inicializar";
                    this.swActivarManual.IsToggled = Service.Configuracion.TDManual;
                    this.swUsarProximidad.IsToggled = Service.Configuracion.TDSensor;
                    break;
            }
            Inicializado = false;
            this.Title = sTitulo;
        }

        private async void Guardar_Clicked(object sender, EventArgs e)
        {
            // Only ThermoDock has settings to store; other types just close the page.
            if (TipoTermometro == 3)
            {
                Service.Configuracion.TDManual = this.swActivarManual.IsToggled;
                Service.Configuracion.TDSensor = this.swUsarProximidad.IsToggled;
            }

            await Navigation.PopModalAsync();
        }

        private void btnProbar_Clicked(object sender, EventArgs e)
        {
            if (!Inicializado)
            {
                // The cast assumes this handler is wired only to a Button.
                MessagingCenter.Send<Button>((Button)sender, "BotonProbarClick");
                Inicializado = true;
                // From here on, taps for types 0–2 send nothing.
                this.btnProbar.Text = "Probar";
            }
            else
            {
                // A reading is requested only for ThermoDock (type 3).
                if (TipoTermometro.Equals(3)) MessagingCenter.Send<Button>((Button)sender, "TDLeer");
            }
        }

        private async void CerrarPagina(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
