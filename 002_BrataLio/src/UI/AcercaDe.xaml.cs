using System;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcercaDe : Rg.Plugins.Popup.Pages.PopupPage
    {
        //Constructor de la página
        public AcercaDe()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the labels this method writes.
            LlenarInformacion();
        }

        private void LlenarInformacion()
        {
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.Android:
                    version.Text = "Versión 2.0.34";
                    release.Text = "Release 241122";
                    break;
                case Xamarin.Forms.Device.iOS:
                    version.Text = "Versión v2.0.34";
                    release.Text = "Release 241122";
                    break;
                case Xamarin.Forms.Device.UWP:
                    version.Text = "Versión v2.0.34";
                    release.Text = "Release 241122";
                    break;
                // On any other platform the version and release labels are left untouched.
                default:
                    break;
            }
            // The year is read when the popup is built, from the device clock.
            this.reservados.Text = "Derechos reservados " + DateTime.Now.Year.ToString();
        }

        private async void Cerrar(object sender, EventArgs e)
        {
            // The true argument animates the popup's removal.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void Abrir_AvisoPrivacidad(object sender, EventArgs e)
        {
            try
            {
                await Browser.OpenAsync("http://www.empresa-ejemplo.example/avisodeprivacidad.pdf");
            }
            catch (Exception)
            {
                // Any failure opening the browser becomes a short toast rather than leaving the
                // event handler.
                UserDialogs.Instance.Toast("Ocurrió un error, inténtelo más tarde");
            }
        }

        private async void Abrir_Terminos(object sender, EventArgs e)
        {
            try
            {
                await Browser.OpenAsync("https://www.cliente-ejemplo.example/terminosycondiciones.pdf");
            }
            catch (Exception)
            {
                // Same failure handling as the privacy notice handler.
                UserDialogs.Instance.Toast("Ocurrió un error, inténtelo más tarde");
            }
        }
    }
}
