/*
 * A Xamarin.Forms page where a visitor's names, phone, e-mail and notes are entered into named
 * entry controls that all the handlers read directly. Confirmar_Clicked needs internet access and
 * the three name fields; it searches the server for people in the token's colegio with that full
 * name and warns on each exact match. Guardar_Clicked passes Validaciones first, then assembles a
 * Persona from the entries. Cancelar_Externos clears the entries and re-checks the QR box.
 */
using System;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using InteractiveAlert;
using Acr.UserDialogs;
using System.Collections.Generic;
using System.Threading.Tasks;
using ResourceAPI.Entidades;
using BrataLio.Core;
using static BrataLio.Core.VariablesGlobales;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Visitantes : ContentPage
    {
        /// <summary>
        /// Being a nullable bool, Admitido has three states, and null is its starting value.
        /// </summary>
        private bool? Admitido = null;
        private string titulo;
        private string mensaje;
        private InteractiveAlertStyle ias;
        private bool EsGuardia;
        public Visitantes()
        {
            InitializeComponent();
            // Detaching before attaching keeps the handler from being subscribed twice to
            // SizeChanged.
            this.SizeChanged -= Cuestionarios_SizeChanged;
            this.SizeChanged += Cuestionarios_SizeChanged;

            // Runs after InitializeComponent, so the named controls already exist when it is
            // called.
            ObtenerInformacion();
        }

        private void ObtenerInformacion()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {


            });
        }
        private void Cuestionarios_SizeChanged(object sender, EventArgs e)
        {


        }
        /// <summary>
        /// Only builds the Persona when Validaciones returns true; otherwise the user gets a
        /// generic alert.
        /// </summary>
        async void Guardar_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Validaciones())
            {

                List<CuentaWeb> lstCorreo = new List<CuentaWeb>();
                // E-mail and phone each go into a one-element list with a fixed Tipo string,
                // because Persona holds them as collections.
                CuentaWeb correo = new CuentaWeb()
                {
                    Cuenta = eCorreoElectronico.Text,
                    Tipo = "e-mail"
                };
                lstCorreo.Add(correo);
                List<Telefono> lstTelefono = new List<Telefono>();
                Telefono Celular = new Telefono()
                {
                    Numero = eTelefono.Text,
                    Tipo = "Móvil"
                };
                lstTelefono.Add(Celular);
                Persona Visitante_ = new Persona();
                // Each name is lowercased before Core_UppercaseWords, so the helper gets the same
                // input however the user typed it.
                Visitante_.Nombre = Core.Utils.Core_UppercaseWords(eNombre.Text.ToLower());
                Visitante_.ApellidoPaterno = Core.Utils.Core_UppercaseWords(eAPaterno.Text.ToLower());
                Visitante_.ApellidoMaterno = Core.Utils.Core_UppercaseWords(eAMaterno.Text.ToLower());
                Visitante_.CuentasWeb = lstCorreo;
                Visitante_.Telefonos = lstTelefono;
                // Validaciones does not check Observaciones, so it may be null or empty here.
                Visitante_.Observaciones = eObservaciones.Text;

            }
            else
            {
                await DisplayAlert("Aviso", "Favor de llenar completar todos los datos", "Entendido");
            }

        }
        /// <summary>
        /// Needs all five fields to be non-null and non-empty. A field holding only spaces still
        /// passes, and Observaciones is optional.
        /// </summary>
        bool Validaciones()
        {
            bool DatosCompletos = false;
            if (!string.IsNullOrEmpty(eNombre.Text) && !string.IsNullOrEmpty(eAPaterno.Text) && !string.IsNullOrEmpty(eAMaterno.Text) && !string.IsNullOrEmpty(eTelefono.Text) && !string.IsNullOrEmpty(eCorreoElectronico.Text))
            {
                DatosCompletos = true;
            }
            return DatosCompletos;
        }

        async void Confirmar_Clicked(System.Object sender, System.EventArgs e)
        {
            if (await Core.Utils.HayInternet())
            {

                // The duplicate check needs only the three name fields; phone and e-mail are not
                // used here.
                if (!string.IsNullOrEmpty(eNombre.Text) && !string.IsNullOrEmpty(eAPaterno.Text) && !string.IsNullOrEmpty(eAMaterno.Text))
                {
                    UserDialogs.Instance.ShowLoading("Espere un momento...");
                    // Awaiting 100 ms hands control back to the UI loop after ShowLoading and
                    // before the search begins.
                    await Task.Delay(100);
                    var nombre_completo = Core.Utils.Core_UppercaseWords(eAPaterno.Text.ToLower() + " " + eAMaterno.Text.ToLower() + " " + eNombre.Text.ToLower());
                    // The search filter combines the colegio from the server token's payload with
                    // the normalized full name.
                    var filtroBusqueda = DatosCuentaHelper.FiltradoBusqueda(State.DatosGen.TokenServer.Payload.colegio, nombre_completo);
                    var PersonasEncontradas = await ServidorRecursos.ObtenBusquedaPersona(State.DatosGen.TokenServer, filtroBusqueda);
                    if (PersonasEncontradas.SinError)
                    {
                        if (PersonasEncontradas.Data != null && PersonasEncontradas.Data.Count > 0)
                        {
                            foreach (var item in PersonasEncontradas.Data)
                            {
                                var nombre_completo2 = Core.Utils.Core_UppercaseWords(item.ApellidoPaterno.ToLower() + " " + item.ApellidoMaterno.ToLower() + " " + item.Nombre.ToLower());
                                // Names must be exactly equal after normalization. One alert is
                                // shown for each matching record, so two identical records give
                                // two warnings.
                                if (nombre_completo == nombre_completo2)
                                {
                                    var title = "Atención";
                                    var mensaje = "Esta persona ya existe";
                                    var okButton = "Entendido";

                                    // UWP uses the built-in DisplayAlert. Other platforms use
                                    // InteractiveAlerts, and only iOS sets a title on it.
                                    if (Device.RuntimePlatform.Equals("UWP"))
                                    {
                                        await DisplayAlert(title, mensaje, okButton);
                                    }
                                    else
                                    {


                                        var configAdvertencia = new InteractiveAlertConfig()
                                        {
                                            Style = InteractiveAlertStyle.Warning
                                        };
                                        if (Device.RuntimePlatform.Equals("iOS"))
                                        {
                                            configAdvertencia.Title = title;
                                        }
                                        configAdvertencia.Message = mensaje;
                                        configAdvertencia.OkButton = new InteractiveActionButton()
                                        {
                                            Title = okButton
                                        };
                                        InteractiveAlerts.Instance.ShowAlert(configAdvertencia);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the search reports an error, the server's own message is shown.
                        await DisplayAlert("Error", PersonasEncontradas.Mensaje, "Entendido");
                    }
                    // Reached after both the success branch and the error branch, so the loading
                    // indicator is dismissed either way.
                    UserDialogs.Instance.HideLoading();


                }
                else
                {
                    await DisplayAlert("Aviso", "Favor de llenar los datos", "Entendido");
                }

            }
            else
            {
                await DisplayAlert("Error", "Necesitas internet para esta operación", "Entendido");
            }
        }

        /// <summary>
        /// Empties all six entries and sets chBoxQR back to checked.
        /// </summary>
        void Cancelar_Externos(System.Object sender, System.EventArgs e)
        {
            eNombre.Text = string.Empty;
            eAPaterno.Text = string.Empty;
            eAMaterno.Text = string.Empty;
            eTelefono.Text = string.Empty;
            eCorreoElectronico.Text = string.Empty;
            eObservaciones.Text = string.Empty;
            chBoxQR.IsChecked = true;

        }






    }
}
