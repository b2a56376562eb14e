using Xamarin.Forms;
using BrataLio.UI.EstilosApp;
using BrataLio.BO;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.UI.Views.Options;
using BrataLio.Lenguaje;
using BrataLio.UI.Template;
using BrataLio.UI.Implementation;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Asistencia : ContentPage
    {
       
		/// <summary>
		/// Page for recording attendance; all layout and controls come from the compiled XAML.
		/// </summary>
		public Asistencia()
		{
			InitializeComponent();
          
		}
    }
}
