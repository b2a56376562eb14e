/*
 * Popup page that shows a person's photo, name and role. The constructor stores its arguments,
 * attaches the resize handler, then fills the view; the photo lookup combines the current account
 * with the person id.
 */
using Rg.Plugins.Popup.Pages;
using System;
using BrataLio.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertaDenegado : PopupPage
    {
		private string IdPersona;
        private string nombre;
        private ResourceAPI.Entidades.FlujoBSE Flujo;
        public AlertaDenegado(string Nombre, ResourceAPI.Entidades.FlujoBSE Flujo, string IdPersona)
        {
            InitializeComponent();
            this.IdPersona = IdPersona;
            nombre = Nombre;
            this.Flujo = Flujo;



            // Removing before adding keeps the handler from being attached twice.
            this.SizeChanged -= AlertaCuestionario_SizeChanged;
            this.SizeChanged += AlertaCuestionario_SizeChanged;

            LlenarInformacion();
        }
        void AlertaCuestionario_SizeChanged(object sender, EventArgs e)
        {
            // Margins follow the main page size: for a 800×400 page, 40 top and bottom, 32 left
            // and right.
            double Height = Application.Current.MainPage.Height * 0.05;
            double Width = Application.Current.MainPage.Width * 0.08;
            MiFrame.Margin = new Thickness(Width, Height, Width, Height);
        }
        private void LlenarInformacion()
        {
            string rutaImagen = Utils.ObtenRutaArchivoSync("FotoIngreso.jpg", VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);
            // When no photo path is found, the image keeps its XAML source.
            if (rutaImagen != null)
            {
                imgPersona.Source = rutaImagen;
            }
            Nombre.Text = nombre;
            // The user type is converted to a string before the role name lookup.
            Rol.Text = Utils.ObtenNombreRol(Convert.ToString(Flujo.TipoUsuario));

        }
    }
}
