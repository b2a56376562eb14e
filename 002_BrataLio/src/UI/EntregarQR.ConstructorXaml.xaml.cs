/*
 * Defines the EntregarQR page's constructor, which builds its XAML-compiled layout.
 */
using TELNOLIXEntidades.Modelo;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntregarQR : ContentPage
    {
        public EntregarQR()
        {
            // Creates the XAML-declared elements; code touching named controls must run after this
            // call.
            InitializeComponent();
        }
    }
}
