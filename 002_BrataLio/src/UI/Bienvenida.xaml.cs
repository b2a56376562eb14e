/*
 * Welcome page that opens a popup and an undo snackbar, asks before closing the app on back press,
 * and resets shared App state each time it is shown. The back-press override and OnAppearing are
 * the parts that affect the rest of the app.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using BrataLio.Lenguaje;
using Plugin.InputKit.Shared.Controls;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.CommunityToolkit.Extensions;
using Acr.UserDialogs;
using BrataLio.Core.Interfaces;
using BrataLio.Core;

namespace BrataLio.UI{
    public partial class Bienvenida : ContentPage {
        private Image _ImagenFondo;
        private string nImagenFondo;
        private double width;
        private double height;
        private bool regresa;

        public Bienvenida() {
            InitializeComponent();
            Title = "Bienvenido";
        }

        private async void Alerta_Clicked(object sender, EventArgs e) {
            await PopupNavigation.Instance.PushAsync(new AlertaDeshacer(), true);
            // After three seconds the popup is closed, but only if the popup stack still holds
            // something, so nothing is popped from an empty stack.
            await Task.Delay(3000); //Colocar el tiempo en milisegundos.
            if (PopupNavigation.Instance.PopupStack.Count > 0) {
                await PopupNavigation.Instance.PopAsync();
            }
        }

        private void Snackbar_Clicked(object sender, EventArgs e) {
            // Tapping DESHACER runs DeshacerOperacion while the three-second snackbar is showing.
            var action = new SnackBarActionOptions {
                Text = "DESHACER",
                Font = Font.SystemFontOfSize(16),
                Action = DeshacerOperacion,
                ForegroundColor = Color.FromHex("#2e7d32")
            };
            var snackresult = this.DisplaySnackBarAsync(new SnackBarOptions {
                MessageOptions = new MessageOptions {
                    Message = "Se entregó a Pérez Ruiz Ana Lucía",
                    Foreground = Color.FromHex("#eeeeee"),
                    Font = Font.SystemFontOfSize(14),
                },
                Duration = TimeSpan.FromSeconds(3),
                Actions = new[] { action }
            });
        }

        async Task DeshacerOperacion() {
            await DisplayAlert("titulo", "mensaje", "ok");
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // The confirmation is queued on the main thread because this override must return
            // synchronously. Returning true stops the default back navigation, so the app closes
            // only when the user confirms through ICloseApplication.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var confirm = await DisplayAlert(AppIdioma.Salir, AppIdioma.SeguroDeseaSalir, AppIdioma.Salir, AppIdioma.Cancelar);

                if (confirm)
                {
                    DependencyService.Get<ICloseApplication>().closeApplication();

                }
            });
            return true;
        }


        protected override void OnAppearing()
        { 
            base.OnAppearing();
            // Every appearance sets IdChat to "-10", clears both App lists when they exist, and
            // turns off RecogerATodos.
            VariablesGlobales.IdChat = "-10";
            if(App.lAlumnosActivados != null) {
                App.lAlumnosActivados.Clear();
}
            if(App.lEntregarMute != null) {
                App.lEntregarMute.Clear();
}
            App.RecogerATodos = false;
        }

    }
}
