/*
 * Shows a popup with a person's photo, name, role and temperature, styled green or red by whether
 * they were admitted. The constructor stores its arguments, hooks resizing and then fills the
 * view. ObtenerColor sets the icon and message and returns the colour. LlenarInformacion stores a
 * scaled display time in a global and may speak the flow's message through SpeakNow.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertaTemperatura : PopupPage
    {
        /// <summary>
        /// Must be non-null by the time LlenarInformacion runs, since it and ObtenerColor read
        /// .Value, which throws on null.
        /// </summary>
        bool? admitido;
        string temperatura;
        string nombre;
        ResourceAPI.Entidades.FlujoBSE Flujo;
        string IdPersona;

        public AlertaTemperatura(string Nombre, bool? Admitido,  string Temperatura, ResourceAPI.Entidades.FlujoBSE Flujo, string IdPersona)
        {
            InitializeComponent();
            admitido = Admitido;
            temperatura = Temperatura;
            nombre = Nombre;
            this.Flujo = Flujo;
            this.IdPersona = IdPersona;
            // Removing the handler before adding it keeps at most one subscription from this
            // constructor.
            SizeChanged -= AlertaTemperatura_SizeChanged;
            SizeChanged += AlertaTemperatura_SizeChanged;
            // Async void, so the constructor returns before any speech finishes.
            LlenarInformacion();
        }

        void AlertaTemperatura_SizeChanged(System.Object sender, System.EventArgs e)
        {
            // Margins are 5% of the main page's height and 8% of its width; an 800×400 page gives
            // 40 top and bottom and 32 left and right.
            var alto = Application.Current.MainPage.Height * 0.05;
            var ancho = Application.Current.MainPage.Width * 0.08;
            MiFrame.Margin = new Thickness(ancho, alto, ancho, alto);
        }

        async void LlenarInformacion()
        {
            // The folder key joins the current account and the person id with a hyphen; the photo
            // is set only when a path comes back.
            var MiFoto = Core.Utils.ObtenRutaArchivoSync("FotoIngreso.jpg", Core.VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);
            if (MiFoto != null)
            {
                imgPersona.Source = MiFoto;
            }
            Temperatura.Text = temperatura + " °C";
            Temperatura.TextColor = ObtenerColor();
            ResAlerta.TextColor = ObtenerColor();
            Nombre.Text = nombre;
            Rol.Text = Core.Utils.ObtenNombreRol(Convert.ToString(Flujo.TipoUsuario));
            if (admitido.Value)
            {
                // The flow's value is multiplied by 1000, so 5 becomes 5000.
                Core.VariablesGlobales.ocultaralerta = Flujo.TiempoDespliegueMensajeTempNormal*1000;
                if (Flujo.ActivarVozTempNormal)
                {
                    await SpeakNow(Flujo.TemperaturaNormalMensaje);
                }
            }
            else
            {
                Core.VariablesGlobales.ocultaralerta = Flujo.TiempoDespliegueMensajeTempAlta * 1000;
                if (Flujo.ActivarVozTempAlta)
                {
                    await SpeakNow(Flujo.TemperaturaAltaMensaje);
                }
            }
        }

        Color ObtenerColor()
        {
            if (!admitido.Value)
            {
                imgTemperatura.Source = "rechazado.png";
                // On UWP the image path gets the Recursos/ prefix.
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    imgTemperatura.Source = "Recursos/rechazado.png";
                }
                ResAlerta.Text = Flujo.TemperaturaAltaMensaje;
                return Color.FromHex("#e1001a");
            }
            else
            {
                imgTemperatura.Source = "admitido.png";
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    imgTemperatura.Source = "Recursos/admitido.png";
                }
                ResAlerta.Text = Flujo.TemperaturaNormalMensaje;
                return Color.FromHex("#3fa52b");
            }
        }

        public async System.Threading.Tasks.Task SpeakNow(string texto)
        {
            var settings = new SpeechOptions()
            {
                Volume = 0.75f,
                Pitch = 1.0f,
            };

            // Speaks at 75% volume and default pitch.
            await TextToSpeech.SpeakAsync(texto, settings);
        }
    }
}
