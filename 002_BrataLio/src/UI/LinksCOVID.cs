/*
 * Shows a popup whose labels, when tapped, open their own text as a web address in the browser,
 * and which closes itself by popping the popup navigation stack.
 */
using Rg.Plugins.Popup.Services;
using System;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;


namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinksCOVID : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LinksCOVID()
        {
            InitializeComponent();
        }
        private async void AbrirLink_Clicked(object sender, EventArgs e)
        {
            // The tapped label's visible text serves as the address, so each linked label must
            // display a full URL.
            var LinkSeleccionado = (sender as Label).Text;
            try
            {
                await Browser.OpenAsync(LinkSeleccionado);
            }
            catch (Exception)
            {
                // Any exception from opening the browser is reduced to this toast rather than
                // propagating.
                UserDialogs.Instance.Toast("Ocurrió un error, inténtelo más tarde");
            }
        }
        private async void Cerrar_LinksCovid(object sender, EventArgs e)
        {
            // Removes the topmost popup, which is this page while it is showing.
            await PopupNavigation.Instance.PopAsync(animate: true);
        }
    }
}
