/*
 * Shows a popup that explains, in Spanish, why the app collects location data, including in the
 * background, and asks the user to allow it. The accept handler closes the popup and then requests
 * always-on location permission in a platform-specific way. The later handler only closes the
 * popup.
 */
using Geolocalizacion;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrataLio.Core;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPermisoLoc : PopupPage
    {
        public PopUpPermisoLoc()
        {
            InitializeComponent();

            DateTime.Now.Year.ToString();

            LineaA.Text = "Uso de la ubicación.";
            LineaB.Text = "  Bratalio recolecta datos de ubicación para determinar si estás en el perimetro de entrega del colegio y así informar de tu cercanía al punto de recolección de alumnos incluso cuando la app esta en segundo plano.";
            LineaC.Text = "  Por favor acepta los permisos para utilizar esta funcionalidad.";

            // In the Recoger and Entregar modules the later button is hidden, so accepting is the
            // only option offered.
            if (VariablesGlobales.ModuloActual == TipoModulo.Recoger || VariablesGlobales.ModuloActual == TipoModulo.Entregar)
            {
                btnMasTarde.IsVisible = false;
            }


        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void MasTarde_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private async void Aceptar_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            // iOS uses its own always-location helper; other platforms pass
            // Permission.LocationAlways to the general request method.
            if (Device.RuntimePlatform=="iOS")
            {
                await Permisos.AskForPermissionsLocationAlways();
            }
            else
            {
                Permisos.AskForPermissions(Permission.LocationAlways);
            }


        }
    }
}
