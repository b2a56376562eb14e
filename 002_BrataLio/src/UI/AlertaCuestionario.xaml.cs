/*
 * Popup page that shows one person's photo, name and role. The constructor stores the name, flow
 * and person id, fills the view once, and attaches a size handler that keeps the frame's margins
 * proportional to the main page.
 */
using System;
using ResourceAPI.Entidades;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertaCuestionario : Rg.Plugins.Popup.Pages.PopupPage
    {
        string IdPersona;
        string nombre;
        FlujoBSE Flujo;
        public AlertaCuestionario(string Nombre, FlujoBSE Flujo, string IdPersona)
        {
            InitializeComponent();
            this.IdPersona = IdPersona;
            this.nombre = Nombre;
            this.Flujo = Flujo;
            // Removing before adding keeps the handler attached at most once.
            this.SizeChanged -= AlertaCuestionario_SizeChanged;
            this.SizeChanged += AlertaCuestionario_SizeChanged;
            LlenarInformacion();
        }

        private void AlertaCuestionario_SizeChanged(object sender, EventArgs e)
        {
            // Margins are 5% of the main page height vertically and 8% of its width horizontally,
            // so an 800-high, 400-wide page gives 40 and 32.
            var altura = Application.Current.MainPage.Height * .05;
            var ancho = Application.Current.MainPage.Width * .08;

            if (MiFrame != null)
            {
                MiFrame.Margin = new Thickness(ancho, altura, ancho, altura);
            }
        }

        private void LlenarInformacion()
        {
            // The photo is looked up under the current account and person id joined by a hyphen.
            // When nothing is returned, the image source is left unchanged.
            var url = Core.Utils.ObtenRutaArchivoSync("FotoIngreso.jpg", $"{Core.VariablesGlobales.State.DatosGen.CuentaActual}-{IdPersona}");

            if(url != null)
            {
                imgPersona.Source = url;
            }

            Nombre.Text = nombre;
            // The role name comes from the flow's user type, converted to a string.
            Rol.Text = Core.Utils.ObtenNombreRol(Convert.ToString(this.Flujo.TipoUsuario)); 
        }

    }
}
