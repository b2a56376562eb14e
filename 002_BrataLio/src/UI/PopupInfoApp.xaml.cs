using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInfoApp : PopupPage
    {
        public PopupInfoApp()
        {
            // This must run first, because the named elements used below are only created when the
            // XAML loads.
            InitializeComponent();
            // The year is read once, from the local clock, when the page is built.
            string year = DateTime.Now.Year.ToString();
            EmpresaReservados.Text = "Contoso Labs © " + year;
            
            // Platforms matching no case keep the XAML defaults. The UWP case only changes sizes
            // and button placement, so its release and version labels keep their XAML text.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    {
                        stackPop.VerticalOptions = LayoutOptions.Center;
                        stackPop.HorizontalOptions = LayoutOptions.Center;
                        ReleaseActual.Text = "Release 210212";
                        VersionActual.Text = "Bratalio v1.2.0";
                        break;
                    }
                case Device.Android:
                    {
                        stackPop.VerticalOptions = LayoutOptions.Center;
                        stackPop.HorizontalOptions = LayoutOptions.Center;
                        ReleaseActual.Text = "Release 210127";
                        VersionActual.Text = "Bratalio v1.2.0";
                        break;
                    }
                case "UWP":
                    {
                        framePop.HeightRequest = 300;
                        stackPop.HeightRequest = 300;
                        stackPop.WidthRequest = 500;
                        btnCerrar.Margin = new Thickness(0, 10, 0, 0);
                        btnCerrar.HorizontalOptions = LayoutOptions.End;
                        break;
                    }
            }

            // These colors are set after the switch so they apply on every platform.
            ReleaseActual.TextColor = Color.FromRgb(132, 136, 139);
            Reserva.TextColor = Color.FromRgb(132, 136, 139);
            EmpresaReservados.TextColor = Color.FromRgb(132, 136, 139);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // This removes the topmost popup on the plugin's navigation stack, with animation.
            await PopupNavigation.PopAsync(true);
        }

        void AvisoPrivacidad(object sender, EventArgs e)
        {
            // This passes the fixed URI to the platform to open.
            Device.OpenUri(new Uri("http://www.contosolabs.example/avisodeprivacidad.pdf"));
        }
    }
}
