/*
 * Shows a user photo and name read from stored preferences once, when the view is constructed.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsuarioView : ContentView
    {
        public UsuarioView()
        {
            // Must run first, because it creates imgPersona and Nombre from the XAML.
            InitializeComponent();

            // Falls back to usuario.png when no "foto" preference is stored.
            this.imgPersona.Source = Preferences.Get("foto", "usuario.png");
            this.Nombre.Text = Preferences.Get("nombre", "");
        }
    }
}
