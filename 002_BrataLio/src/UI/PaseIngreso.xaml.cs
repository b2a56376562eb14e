/*
 * Shows one person's entry pass. The constructor stores the flow, role and person id, hooks page
 * resizing, and queues ObtenerInformacion, which fills the name, role, date, photo and labels from
 * the shared State on the main thread. The flow's PedirCuestionario flag decides whether the
 * validity text appears or an alert says no questionnaire is needed. CrearCodigoQR asks the server
 * for the person's QR text and places a generated QR image in the grid. The back button returns to
 * the root page.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using InteractiveAlert;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Common;
using ZXing.Mobile;
using BrataLio.Core;
using static BrataLio.Core.DatosCuentaHelper;
using static BrataLio.Core.ServidorRecursos;
using static BrataLio.Core.Utils;
using static BrataLio.Core.VariablesGlobales;
using ZXing.Net.Mobile.Forms;
using ZXing;
using Acr.UserDialogs;
using ResourceAPI.Entidades;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaseIngreso : ContentPage
    {
        #region Privados
        string textoEtiqueta;
        string mensaje;
        InteractiveAlertStyle ias;
        private bool EsGuardia;
        private bool EsTutor;
        private string titulo;
        private string rol;
        private string IdPersona;
        private FlujoBSE Flujo;
        #endregion Privados

        #region Publicos

        #endregion Publicos

        #region Constructor
        public PaseIngreso(string nombre, string rol, FlujoBSE Flujo, string IdPersona)
        {
            InitializeComponent();
            this.Flujo = Flujo;
            this.rol = rol;
            this.IdPersona = IdPersona;
            // Removing before adding keeps exactly one subscription of the resize handler, so the
            // line width is not recalculated twice per resize.
            SizeChanged -= PaseDeIngreso_SizeChanged;
            SizeChanged += PaseDeIngreso_SizeChanged;
            // ObtenerInformacion only schedules its work, so the labels are still unset when the
            // constructor returns.
            ObtenerInformacion(nombre);
        }

        #endregion Constructor


        #region Metodos de inicio
        void ObtenerInformacion(string nombre)
        {
            // All reads of State and all control updates run inside this posted async action,
            // after the awaited role checks finish.
            Device.BeginInvokeOnMainThread(async () =>
            {
                EsGuardia = await TieneRol("Guardia de entrega", State.DatosGen);
                EsTutor = false;
                // Without current account data EsTutor stays false; otherwise it takes the result
                // of ListNotNullorEmpty for the Alumnos list.
                if (State.DatosActuales != null)
                {
                    EsTutor = await ListNotNullorEmpty(State.DatosActuales.Alumnos);
                }
                Fecha.Text = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");
                // Replace removes every occurrence, not just a leading one, e.g. "Yo: Ana" becomes
                // "Ana".
                if (nombre.Contains("Yo: "))
                {
                    nombre = nombre.Replace("Yo: ", "");
                }
                Nombre.Text = nombre;
                Rol.Text = rol;
                Title = "Pase de ingreso";
                // When the flow asks for the questionnaire, the label and a validity line dated
                // today are made visible.
                if(Flujo.PedirCuestionario.Value)
                {
                    Etiqueta.IsVisible = true;
                    Vigencia.IsVisible = true;
                    Vigencia.Text = "Vigente al " + DateTime.Now.ToString("dddd, dd MMMM yyyy");
                    Etiqueta.Text = "Pase de ingreso generado";
                }
                // The storage key joins the current account and the person id, e.g. account "A1"
                // and person "7" give "A1-7", so each person per account has its own photo; a null
                // path leaves imgPersona as it was.
                string ruta = Utils.ObtenRutaArchivoSync("FotoIngreso.jpg", State.DatosGen.CuentaActual + "-" + IdPersona);
                if(ruta != null)
                {
                    imgPersona.Source = ruta;
                }
                if(EsTutor)
                {
                    // The GTBoton button is only revealed for tutors and is never hidden again
                    // here.
                    GTBoton.IsVisible = true;
                }
                // This alert is shown when the page opens only if the flow does not require the questionnaire.
                if (!Flujo.PedirCuestionario.Value)
                {
                    await DisplayAlert("Atención", "Cuestionario no requerido", "Entendido");
                }
            });
        }
        #endregion Metodos de inicio

        #region Metodos Generales
        /// <summary>
        /// Cuando cambie el tamaño de la pantalla se ejecuta este evento para ajustar el ancho de la linea
        /// </summary>
        /// <param name="sender">La página</param>
        /// <param name="e">Argumentos del evento</param>
        void PaseDeIngreso_SizeChanged(object sender, EventArgs e)
        {
            // Uses the main page width, not this page's; e.g. width 400 gives a margin of 80 and a
            // line of 320.
            double margen = (Application.Current.MainPage.Width) * 0.2; //Cambia al 20%
            Linea.WidthRequest = Application.Current.MainPage.Width - margen;
        }

        /// <summary>
        /// Genera el código QR de la persona indicada con los datos obtenidos del servidor.
        /// </summary>
        /// <param name="idPersona">El ID de la persona</param>
        private async void CrearCodigoQR(string idPersona)
        {
            // The loading overlay is shown, then a 500 ms pause runs before the two server calls.
            UserDialogs.Instance.ShowLoading("");
            await Task.Delay(500);
            Dictionary<string, object> parametros = await ObtenParametrosJSONPersona(State.DatosGen.TokenServer.Payload.colegio, idPersona);
            RecipienteGenerico<string> resultado = await ObtenJSONPersona(State.DatosGen.TokenServer, parametros);
            // Both branches hide the loading overlay before showing anything else, so it does not
            // stay on screen after success or failure.
            if (resultado.SinError)
            {

                UserDialogs.Instance.HideLoading();
                string textoCodigoQR = resultado.Data;
                //Variables locales
                var zingBarcode = new ZXingBarcodeImageView
                {
                    BarcodeFormat = BarcodeFormat.QR_CODE
                };

                zingBarcode.BarcodeValue = textoCodigoQR;
                zingBarcode.VerticalOptions = LayoutOptions.FillAndExpand;
                zingBarcode.HorizontalOptions = LayoutOptions.FillAndExpand;
                if (Device.Idiom.Equals(TargetIdiom.Tablet))
                {
                    zingBarcode.BarcodeOptions = new EncodingOptions { Height = 500, Width = 500 };
                }
                else
                {
                    zingBarcode.BarcodeOptions = new EncodingOptions { Height = 500, Width = 500 };
                }

                // The image goes in row 0, column 0 of GCodigoQR; each call adds another view to
                // that same cell.
                GCodigoQR.Children.Add(zingBarcode, 0, 0);
                BindingContext = this;
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                // The user sees the server's own message, and no QR image is added.
                await DisplayAlert("Error", resultado.Mensaje, "Entendido");
            }
        }

        /// <summary>
        /// Al finalizar la visualización del pase se regresa al inicio.
        /// </summary>
        /// <param name="sender">El botón</param>
        /// <param name="e">Argumentos del evento</param>
        private async void Regresar_Clicked(object sender, EventArgs e)
        {
            // Pops every page above the root, including this one.
            await Navigation.PopToRootAsync();
        }
        #endregion Metodos Generales
    }
}
