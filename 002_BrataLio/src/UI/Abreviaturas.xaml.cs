/*
 * Sets up the abbreviations view and switches its assistance image to a dark variant when the
 * current account uses the night theme. It closes by popping the topmost popup with animation.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Abreviaturas
    {
        public Abreviaturas()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because imgAsistencia only exists once the XAML
            // is loaded.
            LlenarInformacion();            
        }

        private void LlenarInformacion()
        {
            if (Core.VariablesGlobales.State.DatosGen.CuentasRegistradas[Core.VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                imgAsistencia.Source = "opcionasistencia_dark.png";
                // On UWP, the Recursos path replaces the plain file name set above.
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    imgAsistencia.Source = "Recursos/opcionasistencia_dark.png";
                }
            }
        }

        private async void Cerrar_Abreviaturas(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }


    }
}
