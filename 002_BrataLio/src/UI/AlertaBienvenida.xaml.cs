/*
 * Shows a popup that greets a person at an entry point with their name, time, stored photo and up
 * to two enrollment periods, or a sentence-cased block message that marks the entry as not
 * admitted. The current account's manual-entry setting decides the flow. Without manual entry,
 * each appearance saves the entry record and closes the popup after a configured number of
 * seconds. With manual entry, two buttons let the operator save and close, or just close. Each
 * size change recomputes the frame's margins from the main page's dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ResourceAPI.Entidades;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertaBienvenida : PopupPage
    {

        public string nombre;
        public DateTime fecha;
        public string IdPersona;
        /// <summary>
        /// Read from the current account in the constructor; it controls both button visibility and
        /// whether OnAppearing saves on its own.
        /// </summary>
        bool ingresoManual;
        /// <summary>
        /// Starts true and becomes false only when a block message is given; it is sent as the
        /// record's Admitido value.
        /// </summary>
        bool admitido;
        string DestinatarioE;
        string DestinatarioP;
        public AlertaBienvenida(string nombre, DateTime fecha, string IdPersona, List<PeriodoEscolarAlumno> Inscripciones, string DestinatarioE, string DestinatarioP, string MensajeBloqueo)
        {
            InitializeComponent();

            admitido = true;
            this.nombre = nombre;
            this.fecha = fecha;
            this.IdPersona = IdPersona;
            this.DestinatarioE = DestinatarioE;
            this.DestinatarioP = DestinatarioP;
            // Removing before adding keeps the handler attached only once.
            SizeChanged -= AlertaBienvenida_SizeChanged;
            SizeChanged += AlertaBienvenida_SizeChanged;
            
            // A block message replaces the welcome text and cycle grid and turns the confirm
            // button red; the buttons themselves still show only when manual entry is on.
            if (!string.IsNullOrEmpty(MensajeBloqueo))
            {
                admitido = false;
                lblBloqueo.Text = ConvertirATipoOracion(MensajeBloqueo);
                lblBloqueo.IsVisible = true;
                lblBienvenido.IsVisible = false;
                gridCiclos.IsVisible = false;
                btnBienvenido.Text = "  Bloqueado  ";
                btnBienvenido.BackgroundColor = Color.Red;
                btnCancelar.BackgroundColor = Color.LightGray;
            }


            if (Inscripciones != null)
            {
                // Only the first two enrollments are shown and any others are ignored; a null or
                // empty list leaves the labels as they are.
                if (Inscripciones.Count > 0)
                {
                    lCicloA.Text = "Ciclo: " + Inscripciones[0].Ciclo;
                    lSeccionA.Text = Inscripciones[0].SeccionDesc;
                    lVigenciaA.Text = "Vigencia: " + Inscripciones[0].Inicia.ToString("dd/MM/yyyy") + " a " + Inscripciones[0].Termina.ToString("dd/MM/yyyy");
                }

                if (Inscripciones.Count > 1)
                {
                    lCicloB.Text = "Ciclo: " + Inscripciones[1].Ciclo;
                    lSeccionB.Text = Inscripciones[1].SeccionDesc;
                    lVigenciaB.Text = "Vigencia: " + Inscripciones[1].Inicia.ToString("dd/MM/yyyy") + " a " + Inscripciones[1].Termina.ToString("dd/MM/yyyy");
                }
            }

            ingresoManual = BrataLio.Core.VariablesGlobales.State.DatosGen.CuentasRegistradas[BrataLio.Core.VariablesGlobales.State.DatosGen.CuentaActual].IngresoManual;
            btnBienvenido.IsVisible = ingresoManual;
            btnCancelar.IsVisible = ingresoManual;
        }

        /// <summary>
        /// Lowercases everything and then uppercases the first character after each ". " separator,
        /// so "ACCESO DENEGADO. PAGO PENDIENTE" becomes "Acceso denegado. Pago pendiente";
        /// sentences split any other way stay lowercase.
        /// </summary>
        string ConvertirATipoOracion(string texto)
        {
            // Convertir todo a minúsculas
            texto = texto.ToLower();
            // Dividir el texto en oraciones
            var oraciones = texto.Split(new[] { ". " }, StringSplitOptions.None);
            // Convertir la primera letra de cada oración a mayúscula
            for (int i = 0; i < oraciones.Length; i++)
            {
                // Consecutive separators produce empty pieces, which are skipped so that indexing
                // [0] does not fail.
                if (oraciones[i].Length > 0)
                {
                    oraciones[i] = char.ToUpper(oraciones[i][0]) + oraciones[i].Substring(1);
                }
            }
            // Unir las oraciones de nuevo
            return string.Join(". ", oraciones);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Nombre.Text = nombre;
            Rol.Text = "";
            // 12-hour clock with an AM/PM designator, e.g. "07:45 AM".
            ResHora.Text = fecha.ToString("hh:mm tt");

            //La imagen debe existir en donde se guardó
            string FotoUsuario = BrataLio.Core.Utils.ObtenRutaArchivoSync("FotoIngreso.jpg", BrataLio.Core.VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);
            // The photo is looked up by the "account-person" key; a null path leaves the image as
            // designed.
            if (FotoUsuario != null)
                imgPersona.Source = FotoUsuario;

            // In automatic mode this runs on every appearance, so each one saves a record.
            if (!ingresoManual)
                GuardarIngreso();
        }

        async void GuardarIngreso()
        {
            // Only a user holding the "Guardia de entrega" role has their own person id stored as
            // the record's Guardia.
            bool EsGuardia = await BrataLio.Core.Utils.TieneRol("Guardia de entrega", BrataLio.Core.VariablesGlobales.State.DatosGen);

            PersonaIngreso nuevoIngreso = new PersonaIngreso()
            {
                Admitido = admitido,//true admitido, false no admitido
                Persona = Convert.ToInt64(IdPersona),
                PuntoControl = Convert.ToInt64(BrataLio.Service.Configuracion.PuertaEscogidaID),
                Temperatura = null,
                Fecha = DateTime.Now,
                Hora = DateTime.Now
            };
            if (EsGuardia)
                nuevoIngreso.Guardia = Convert.ToInt64(BrataLio.Core.VariablesGlobales.State.DatosActuales.Persona.Id);

            // Bundles the school, the chosen door's description, notification settings, the time
            // zone and both recipients for the server call.
            Dictionary<string, object> parametros = await BrataLio.Core.DatosCuentaHelper.ObtenParametrosGuardarPersonaIngreso(
                BrataLio.Core.VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, nuevoIngreso,
                nombre, BrataLio.Core.VariablesGlobales.State.DatosActuales.Puertas[BrataLio.Service.Configuracion.PosPuertaEscogida].Descripcion,
                BrataLio.Service.Configuracion.ConfiguracionBSE.AlumnoNotificarIngreso, BrataLio.Service.Configuracion.ConfiguracionBSE.AlumnoNotificarTempAlta,
                BrataLio.Core.VariablesGlobales.State.DatosActuales.Configuracion.Variables["ZonaHoraria"],
                BrataLio.Service.Configuracion.ConfiguracionBSE.PersonaNotificarIngreso,
                DestinatarioE, DestinatarioP);

            var ResultadoUsuario = await BrataLio.Core.ServidorRecursos.GuardarPersonaIngreso(BrataLio.Core.VariablesGlobales.State.DatosGen.TokenServer, parametros);

            // The popup closes by itself only after a successful save in automatic mode; on an
            // error it stays open.
            if (ResultadoUsuario.SinError)
                if (!ingresoManual)
                {
                    // The configured value is in seconds, so 5 becomes a 5000 ms wait.
                    await Task.Delay(BrataLio.Service.Configuracion.ConfiguracionBSE.TiempoDespliegueMensajeBienvenida * 1000);
                    if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                }
        }

        async void RegistrarDatos_Clicked(object sender, EventArgs e)
        {
            // GuardarIngreso is not awaited, so the popup closes right away while the save
            // continues; in manual mode the save never closes anything itself.
            GuardarIngreso();
            Cancelar_Clicked(sender, e);
        }
        /// <summary>
        /// Closes the popup without saving, and does nothing when the popup stack is empty.
        /// </summary>
        async void Cancelar_Clicked(object sender, EventArgs e)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private void AlertaBienvenida_SizeChanged(object sender, EventArgs e)
        {
            // Margins are fractions of the main page, e.g. an 800×400 page gives 120 above and
            // below and 32 on each side.
            double margen = Application.Current.MainPage.Height * 0.15; //15% espacio del cancelar/bienvenida con respecto al alto de la pantalla
            double marginLateral = Application.Current.MainPage.Width * 0.08;
            MiFrame.Margin = new Thickness(marginLateral, margen, marginLateral, margen);
        }

    }
}
