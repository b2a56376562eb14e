using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.UI.Views.Options;
using BrataLio.Lenguaje;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    public partial class Asistencia : ContentPage
    {
       
		/// <summary>
		/// Page for recording attendance, opened on its filter form (the first screen).
		/// </summary>
		public Asistencia() : this(false, null, null)
		{
		}
    }
}
