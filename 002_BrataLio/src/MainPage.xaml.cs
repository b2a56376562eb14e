/*
 * Code-behind page that only loads its XAML-defined layout.
 */
namespace BrataLio
{
    public partial class MainPage : Xamarin.Forms.ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
