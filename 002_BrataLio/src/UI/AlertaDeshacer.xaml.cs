/*
 * Popup page, from the Rg.Plugins.Popup library, whose layout comes from its compiled XAML.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertaDeshacer : PopupPage
    {
        public AlertaDeshacer()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }

        void Deshacer_Tapped(object sender, EventArgs e)
        {
        }
    }
}
