/*
 * Shows and edits the preferences of the account at
 * VariablesGlobales.State.DatosGen.CuentasRegistradas[CuentaActual]. The constructor localizes the
 * labels and calls LlenarInformacion, which builds the theme toolbar, checks the user's role,
 * copies the stored values into the switches and entries, and attaches the change handlers. Each
 * handler writes the new value back into that same account record and saves the whole DatosGen
 * through Utils.GuardaArchivoDatosPrincipales. Night mode and theme changes also call
 * App.CambiodeInterfaz so the new look is applied at once. The two numeric entries refuse bad
 * input by putting back the previous text, and they fall back to "5" and "10" when empty.
 */
using InteractiveAlert;
using System;
using BrataLio.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    public partial class PreferenciasPage : ContentPage
    {
        public Command EscogerColor;

        private bool inicializado;
        private bool NumAlumnosInicializado;


        /// <summary>
        /// LlenarInformacion is async void, so the constructor returns before the role check
        /// finishes. Only CrearToolbar, which runs before the first await, is sure to be done when
        /// construction ends.
        /// </summary>
        public PreferenciasPage()
        {
            InitializeComponent();
            this.Title = Lenguaje.AppIdioma.Preferencias;
            RecordarIns.Text = Lenguaje.AppIdioma.RecordarInstitucion;
            RecordarUsu.Text = Lenguaje.AppIdioma.RecordarUsuario;
            LlenarInformacion();
        }

        /// <summary>
        /// Controls are filled only from the constructor, so showing the page again does not reread
        /// the stored preferences.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void LlenarInformacion()
        {
            CrearToolbar();

            // Every step below this await runs only after the role lookup completes. The result is
            // used only at the end, to decide whether FrameEntregar is shown.
            bool permiso = await Utils.TieneRol("Guardia de entrega", VariablesGlobales.State.DatosGen);
            // Label margins are adjusted only on iOS phones and tablets. Other idioms and
            // platforms keep the margins set in the markup.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:

                        RecordarIns.Margin = new Thickness(0, 0, 8, 0);
                        RecordarUsu.Margin = new Thickness(0, 0, 31, 0);

                        break;
                    case TargetIdiom.Tablet:

                        RecordarIns.Margin = new Thickness(0, 0, 18, 0);
                        RecordarUsu.Margin = new Thickness(0, 0, 42, 0);

                        break;
                }
            }
            // The switches get their stored values before their Toggled handlers are attached, so
            // these assignments do not save anything or change the theme.
            swRecInstituto.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].RecordarInstitucion;
            swRecUsuario.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].RecordarUsuario;
            swInicioAutomatico.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Recordar;
            swModoNocturno.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno;
            swIngresoManual.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].IngresoManual;
            // Removing each handler before adding it keeps a single subscription per control, even
            // if this setup runs more than once.
            swRecInstituto.Toggled -= ActivaDesactiva;
            swRecInstituto.Toggled += ActivaDesactiva;
            swRecUsuario.Toggled -= ActivaDesactiva;
            swRecUsuario.Toggled += ActivaDesactiva;
            swModoNocturno.Toggled -= ActivaDesactiva;
            swModoNocturno.Toggled += ActivaDesactiva;
            swInicioAutomatico.Toggled -= ActivaDesactiva;
            swInicioAutomatico.Toggled += ActivaDesactiva;
            swIngresoManual.Toggled -= ActivaDesactiva;
            swIngresoManual.Toggled += ActivaDesactiva;
            // This handler is attached before the text is assigned, so a text change here runs
            // Cambio_SegundosVoceo. For example, an empty stored value becomes "5", and the
            // handler then stores "5" and saves.
            eSegundosVoceo.TextChanged -= Cambio_SegundosVoceo;
            eSegundosVoceo.TextChanged += Cambio_SegundosVoceo;
            if (!string.IsNullOrEmpty(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].SegundosVoceoAlumnos))
            {
                eSegundosVoceo.Text = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].SegundosVoceoAlumnos;
            }
            else
            {
                eSegundosVoceo.Text = "5";
            }

            // Same order as for the seconds entry. A missing count shows "10", and the handler
            // stores and saves it.
            eAlumnosVoceo.TextChanged -= Cambio_NumAlumnosVoceo;
            eAlumnosVoceo.TextChanged += Cambio_NumAlumnosVoceo;
            if (!string.IsNullOrEmpty(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].NumAlumnosVoceo))
            {
                eAlumnosVoceo.Text = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].NumAlumnosVoceo;
            }
            else
            {
                eAlumnosVoceo.Text = "10";
            }
            if (Device.RuntimePlatform.Equals(Device.UWP))
            {
                eSegundosVoceo.Margin = new Thickness(0, 0, 5, 0);
                eSegundosVoceo.HorizontalTextAlignment = TextAlignment.Center;
            }

            // The delivery frame is only ever made visible here and is never hidden, so its hidden
            // state must come from the markup.
            if (permiso)
                FrameEntregar.IsVisible = true;
        }

        private void RestauraEstado()
        {
            swRecInstituto.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].RecordarInstitucion;
            swRecUsuario.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].RecordarUsuario;
            swInicioAutomatico.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Recordar;
            swIngresoManual.IsToggled = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].IngresoManual;
            if (!string.IsNullOrEmpty(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].SegundosVoceoAlumnos))
            {
                eSegundosVoceo.Text = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].SegundosVoceoAlumnos;
            }
            else
            {
                eSegundosVoceo.Text = "5";
            }

            if (!string.IsNullOrEmpty(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].NumAlumnosVoceo))
            {
                eAlumnosVoceo.Text = VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].NumAlumnosVoceo;
            }
            else
            {
                eAlumnosVoceo.Text = "10";
            }
        }

        /// <summary>
        /// The seconds value is kept as text of at most 3 characters. A change that is longer, or
        /// that contains '.', ',' or '-', is undone by putting back OldTextValue. That assignment
        /// raises TextChanged again with the old text, which passes and is saved. For example,
        /// typing "12.5" after "12" reverts to "12".
        /// </summary>
        private void Cambio_SegundosVoceo(object sender, TextChangedEventArgs e)
        {
            Entry entryCustom = sender as Entry;

            if (e.NewTextValue.Length > 3 || e.NewTextValue.Contains(".") || e.NewTextValue.Contains(",") || e.NewTextValue.Contains("-"))
            {
                var _str = e.OldTextValue;
                entryCustom.Text = _str;
            }
            else
            {
                // A cleared entry stays empty on screen, but "5" is stored in its place.
                if (!string.IsNullOrEmpty(entryCustom.Text))
                    VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].SegundosVoceoAlumnos = entryCustom.Text;
                else
                    VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].SegundosVoceoAlumnos = "5";
                // The returned task is not awaited, so the handler returns before the save
                // completes.
                Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
            }
        }

        /// <summary>
        /// Works like Cambio_SegundosVoceo, but with a 2-character limit and "10" as the stored
        /// fallback. For example, typing "100" after "10" has length 3, so the entry reverts to
        /// "10".
        /// </summary>
        private void Cambio_NumAlumnosVoceo(object sender, TextChangedEventArgs e)
        {
            Entry entryCustom = sender as Entry;

            if (e.NewTextValue.Length > 2 || e.NewTextValue.Contains(".") || e.NewTextValue.Contains(",") || e.NewTextValue.Contains("-"))
            {
                var _str = e.OldTextValue;
                ((Entry)sender).Text = _str;
            }
            else
            {
                if (!string.IsNullOrEmpty(entryCustom.Text))
                    VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].NumAlumnosVoceo = entryCustom.Text;
                else
                    VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].NumAlumnosVoceo = "10";
                Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
            }
        }

        /// <summary>
        /// One handler serves all five switches and finds the source by comparing sender with each
        /// field. e.Value and IsToggled carry the same new state here.
        /// </summary>
        private async void ActivaDesactiva(object sender, ToggledEventArgs e)
        {
            if ((sender as Switch).Equals(swRecInstituto))
            {
                VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].RecordarInstitucion = e.Value;
                await Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
            }
            else if ((sender as Switch).Equals(swRecUsuario))
            {
                VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].RecordarUsuario = e.Value;
                await Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
            }
            else if ((sender as Switch).Equals(swModoNocturno))
            {
                // The flag is stored before CambiodeInterfaz runs, so the interface change sees
                // the new night-mode setting. The save follows afterwards.
                VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno = ((Switch)sender).IsToggled;
                App.CambiodeInterfaz(VariablesGlobales.State, false);
                await Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
            }
            else if ((sender as Switch).Equals(swInicioAutomatico))
            {
                VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Recordar = ((Switch)sender).IsToggled;
                await Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
            }
            else if ((sender as Switch).Equals(swIngresoManual))
            {
                VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].IngresoManual = ((Switch)sender).IsToggled;
                await Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
            }
        }

        /// <summary>
        /// If night mode is on, a warning is shown first, because picking a theme turns night mode
        /// off.
        /// </summary>
        private async void ToolbarCambiaTema(object sender, EventArgs e)
        {
            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                await DisplayAlert("", "Al seleccionar el tema, se desactivará el modo nocturno", "Entendido");
            }
            string[] colores = { "Marino", "Rubí", "Natura", "Orange", "Amarella", "Aqua" };
            string action = await DisplayActionSheet("Escoge un tema", "Cancelar", null, colores);

            // The chosen theme is stored as its position in colores, so "Natura" becomes Tema 2.
            // Cancel or dismissing the sheet gives a value that is not in the array, so IndexOf
            // returns -1 and nothing changes. Reordering the array changes which stored index maps
            // to which name.
            int _indice = Array.IndexOf(colores, action);
            if (_indice != -1)
            {
                VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno = false;
                // Switching this off raises Toggled when night mode was on. ActivaDesactiva then
                // stores TemaNocturno false and applies the interface while Tema still holds the
                // old index. The CambiodeInterfaz call below is the one that applies the newly
                // chosen index.
                swModoNocturno.IsToggled = false;
                VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Tema = _indice;
                Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
                App.CambiodeInterfaz(VariablesGlobales.State, false);
            }
        }

        /// <summary>
        /// Rebuilds the toolbar from scratch with one theme button, so calling it again does not
        /// add a duplicate.
        /// </summary>
        public void CrearToolbar()
        {
            string _iconSource = null, _texto = null;

            ToolbarItems.Clear();

            // The same file name is used directly on iOS and under the Recursos folder on UWP.
            // Android uses its own resource name. On any other platform the icon stays null and
            // only the "Tema" text is available.
            _texto = "palette.png";
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    _iconSource = "ic_palette.png";
                    break;
                case "UWP":
                    _iconSource = "Recursos/" + _texto;
                    break;
                case "iOS":
                    _iconSource = _texto;
                    break;
            }

            ToolbarItem TCambiaTema = new ToolbarItem
            {
                IconImageSource = _iconSource,
                Priority = 0,
                Text = "Tema",
                Order = ToolbarItemOrder.Primary
            };

            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(TCambiaTema);
                TCambiaTema.Clicked -= ToolbarCambiaTema;
                TCambiaTema.Clicked += ToolbarCambiaTema;
            }
        }

        private void TapGesture_txtLenguaje_Tapped(object sender, EventArgs e)
        {
        }

        private void LenguajeActual()
        {
        }
    }
}
