/*
 * Builds the attendance-taking screen for one group or class and saves the result.
 * AsistenciaAlumnos reads the header text from VAsisCaptura, adds the Guardar and Cancelar toolbar
 * items, and fills GridAlumnos2 with a header row and then one row per entry of
 * DataRAsistencia.Asistencia: a name label, a four-option attendance selector and, when seat
 * numbers are required, a seat picker. The selector and picker handlers write the user's choices
 * straight back into DataRAsistencia and raise VariablesGlobales.PreguntarGuardado.
 * GuardarListaAsistencia checks the seats, sends DataRAsistencia to the server and closes the
 * modal page on success; CancelarListaAsistencia asks whether to save pending changes before
 * closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Segmented.Event;
using ResourceAPI.Entidades;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using BrataLio.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    public partial class Asistencia : ContentPage
    {
        /// <summary>
        /// Asistencia de alumnos de grupos seleccionados
        /// </summary>
        void AsistenciaAlumnos()
        {
            // Swaps the capture grid for the attendance grid. VAsisCaptura is read by position: 0
            // to 3 and 5 fill the header labels, 4 is a "0"/"1" mode flag, and 6 is read only when
            // saving.
            GridCapturar.IsVisible = false;
            GridAsistencia.IsVisible = true;
            RequiereButacas = Service.Configuracion.ConfiguracionBSE.PedirNumeroButaca;
            lblColegio.Text = VAsisCaptura[0];
            lblCiclo.Text = VAsisCaptura[1];
            lblSeccion.Text = VAsisCaptura[2];
            lblGrupo.Text = VAsisCaptura[3];
            lblFechaHora.Text = VAsisCaptura[5];
            // With mode "0" the teacher shown is the logged-in person, built from the surname and
            // first-name parts. With any other mode, lblProfesor takes VAsisCaptura[3], which also
            // went into the now hidden group label.
            if (VAsisCaptura[4].Equals("0"))
            {
                lblCiclo.IsVisible = true;
                lblSeccion.IsVisible = true;
                lblGrupo.IsVisible = true;
                lblProfesor.Text = Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno.ToLower() + " " +
                     VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno.ToLower() + " " +
                    VariablesGlobales.State.DatosActuales.Persona.Nombre.ToLower());
            }
            else
            {
                lblCiclo.IsVisible = true;
                lblSeccion.IsVisible = true;
                lblGrupo.IsVisible = false;
                lblProfesor.Text = VAsisCaptura[3];
            }
            // Each call adds two new items to the page's ToolbarItems, so this method is expected
            // to run once per page.
            ToolbarItem GuardarData = new ToolbarItem();
            GuardarData.Text = "Guardar";
            GuardarData.Priority = 1;
            GuardarData.Clicked -= GuardarListaAsistencia;
            GuardarData.Clicked += GuardarListaAsistencia;
            GuardarData.IconImageSource = "hecho.png";
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                GuardarData.IconImageSource = "Recursos/hecho.png";
            }
            ToolbarItem CancelarData = new ToolbarItem();
            CancelarData.Text = "Cancelar";
            CancelarData.Priority = 0;
            CancelarData.Clicked -= CancelarListaAsistencia;
            CancelarData.Clicked += CancelarListaAsistencia;
            CancelarData.IconImageSource = "x.png";
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                CancelarData.IconImageSource = "Recursos/x.png";
            }
            ToolbarItems.Add(CancelarData);
            ToolbarItems.Add(GuardarData);
            lblVerMas.IsVisible = true;
            // Seat labels start as 0 to 99, but whenever DataRAsistencia is present they are
            // replaced by 0 to NumAlumnos. For example, NumAlumnos = 30 gives 31 entries, 0 to 30,
            // where index 0 is the "En línea" option.
            int[] numeroButacas = Enumerable.Range(0, 100).ToArray();
            RowDefinitionCollection vRows = new RowDefinitionCollection();
            ColumnDefinitionCollection vCols = new ColumnDefinitionCollection();
            ColumnDefinition vCol1 = null;
            ColumnDefinition vCol2 = null;
            ColumnDefinition vCol3 = null;
            if (DataRAsistencia != null)
            {
                numeroButacas = Enumerable.Range(0, DataRAsistencia.NumAlumnos + 1).ToArray();
                // Defines one auto-height row per student. The header uses row 0 and the students
                // are placed from row 1.
                for (int i = 0; i < DataRAsistencia.Asistencia.Count; i++)
                {
                    vRows.Add(new RowDefinition { Height = GridLength.Auto });
                }
                // On phones with seats, the name column is fixed at 130 units so the seat column
                // (75) and the selector column still fit. Without seats, the name column shares
                // the width as a star column.
                if (RequiereButacas)
                {
                    GridLengthNombre = 130;
                }
                else
                {
                    GridLengthNombre = GridLength.Star;
                }
                // These are the tablet and desktop widths, with every column an equal star. The
                // phone block below replaces them.
                vCol1 = new ColumnDefinition { Width = GridLength.Star };
                vCol2 = new ColumnDefinition { Width = GridLength.Star };
                if (RequiereButacas)
                    vCol3 = new ColumnDefinition { Width = GridLength.Star };
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    vCol1 = new ColumnDefinition { Width = GridLengthNombre };
                    vCol2 = new ColumnDefinition { Width = GridLength.Star };
                    if (RequiereButacas)
                        vCol3 = new ColumnDefinition { Width = 75 };
                }
                var labelCelda1 = new Label();
                labelCelda1.HorizontalTextAlignment = TextAlignment.Start;
                labelCelda1.VerticalTextAlignment = TextAlignment.Start;
                labelCelda1.TextColor = (Color)Utils.GetResourceValue("CeldaTitulo");
                labelCelda1.Text = "Alumno";
                labelCelda1.FontAttributes = FontAttributes.Bold;
                labelCelda1.FontSize = 18;
                if (Device.Idiom == TargetIdiom.Phone)
                    labelCelda1.FontSize = 16;
                var labelCelda2 = new Label();
                labelCelda2.HorizontalTextAlignment = TextAlignment.Center;
                labelCelda2.VerticalTextAlignment = TextAlignment.Center;
                labelCelda2.TextColor = (Color)Utils.GetResourceValue("CeldaTitulo");
                labelCelda2.Text = "Asistencia";
                labelCelda2.FontAttributes = FontAttributes.Bold;
                labelCelda2.FontSize = 18;
                if (Device.Idiom == TargetIdiom.Phone)
                    labelCelda2.FontSize = 16;
                Label labelCelda3 = null;
                if (RequiereButacas)
                {
                    labelCelda3 = new Label();
                    labelCelda3.HorizontalTextAlignment = TextAlignment.Start;
                    labelCelda3.VerticalTextAlignment = TextAlignment.Start;
                    labelCelda3.TextColor = (Color)Utils.GetResourceValue("CeldaTitulo");
                    labelCelda3.Text = "Butaca";
                    labelCelda3.FontAttributes = FontAttributes.Bold;
                    labelCelda3.FontSize = 18;
                    if (Device.Idiom == TargetIdiom.Phone)
                        labelCelda3.FontSize = 16;
                }
                // Header labels go in row 0; columns are 0 = name, 1 = attendance, 2 = seat.
                GridAlumnos2.Children.Add(labelCelda1, 0, 0);
                GridAlumnos2.Children.Add(labelCelda2, 1, 0);
                if (RequiereButacas)
                {
                    GridAlumnos2.Children.Add(labelCelda3, 2, 0);
                }
                vCols.Add(vCol1);
                vCols.Add(vCol2);
                if (RequiereButacas)
                {
                    vCols.Add(vCol3);
                }
                GridAlumnos2.ColumnDefinitions = vCols;
                GridAlumnos2.RowDefinitions = vRows;
                GridAlumnos2.Margin = new Thickness(10, 10, 5, 0);
                // Rows are numbered from 1 because row 0 holds the header. The row number is later
                // stored on each control, and the handlers subtract 1 from it to find the student.
                // That lookup only works because rows are assigned in the same order as the
                // DataRAsistencia.Asistencia list.
                int mFila = 1;
                string nombreAlumno = "";
                foreach (var item in DataRAsistencia.Asistencia)
                {
                    // When any part of the name is missing, the name is built from the parts that
                    // are present.
                    if (item.ApMaterno != null && item.ApPaterno != null && item.Nombre != null)
                    {
                        nombreAlumno = Utils.Core_UppercaseWords(item.ApPaterno.ToLower() + " " + item.ApMaterno.ToLower() + " " + item.Nombre.ToLower());
                    }
                    else
                    {
                        nombreAlumno = Utils.Core_UppercaseWords(string.Join(" ", new[] { item.ApPaterno, item.ApMaterno, item.Nombre }.Where(p => p != null)).ToLower());
                    }
                    AgregarAlumnos(nombreAlumno, mFila, 0);
                    AgregarBAsistencia(item, mFila, 1);
                    if (RequiereButacas)
                    {
                        AgregarButacas(item, mFila, 2, numeroButacas);
                    }
                    mFila++;
                }
            }
        }
        /// <summary>
        /// Opens the Abreviaturas popup on top of this page through Rg.Plugins.Popup; lblVerMas is
        /// made visible in AsistenciaAlumnos.
        /// </summary>
        async void AbrirVerMas(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new Abreviaturas());
        }
        /// <summary>
        /// Lugar donde se insertan los alumnos
        /// </summary>
        /// <param name="item">Nombre del Alumno</param>
        /// <param name="mRow">Coordena X</param>
        /// <param name="mCol">Coordena Y</param>
        void AgregarAlumnos(string item, int mRow, int mCol)
        {
            Label nomAlumno = new Label();
            nomAlumno.HorizontalTextAlignment = TextAlignment.Start;
            nomAlumno.VerticalTextAlignment = TextAlignment.Start;
            nomAlumno.TextColor = (Color)Utils.GetResourceValue("CeldaTitulo");
            nomAlumno.FontSize = 14;
            nomAlumno.Text = Utils.Core_UppercaseWords(item.ToLower());
            GridAlumnos2.Children.Add(nomAlumno, mCol, mRow);
        }
        /// <summary>
        /// Selector de asistencia
        /// </summary>
        /// <param name="item">Prop AlumnoGeneral</param>
        /// <param name="mRow">Coordena X</param>
        /// <param name="mCol">Coordena Y</param>
        void AgregarBAsistencia(DetalleDeAsistencia item, int mRow, int mCol)
        {
            // The segmented and option fields are overwritten for every student, so they only
            // refer to the last row built. Asistencia_Seleccion works from its sender instead of
            // these fields.
            segmented = new Plugin.Segmented.Control.SegmentedControl();
            segmented.VerticalOptions = LayoutOptions.Start;
            // MinimumWidthRequest carries the grid row number (student index + 1).
            // Asistencia_Seleccion reads it back to know which student was changed, so it must
            // stay equal to mRow.
            segmented.MinimumWidthRequest = mRow;
            segmented.TintColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());
            segmented.SelectedTextColor = Color.White;
            // The colours depend on the night-theme flag of the currently selected registered
            // account. iOS above version 12 gets its own set with an explicit background.
            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                segmented.TintColor = Color.White;
                segmented.SelectedTextColor = Color.Black;
            }
            if (Device.RuntimePlatform.Equals("iOS") && VariablesGlobales.Version > 12)
            {
                segmented.SelectedTextColor = Color.Black;
                segmented.TintColor = Color.Gray;
                segmented.BackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());
                if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                {
                    segmented.SelectedTextColor = Color.Black;
                    segmented.TintColor = Color.White;
                    segmented.BackgroundColor = Color.FromHex("#474343");
                }
            }
            segmented_a = new Plugin.Segmented.Control.SegmentedControlOption();
            segmented_a.Text = "P";
            segmented_a.MinimumWidthRequest = mRow;
            segmented.Children.Add(segmented_a);
            segmented_r = new Plugin.Segmented.Control.SegmentedControlOption();
            segmented_r.Text = "R";
            segmented_r.MinimumWidthRequest = mRow;
            segmented.Children.Add(segmented_r);
            segmented_fj = new Plugin.Segmented.Control.SegmentedControlOption();
            segmented_fj.Text = "FJ";
            segmented_fj.MinimumWidthRequest = mRow;
            segmented.Children.Add(segmented_fj);
            segmented_fi = new Plugin.Segmented.Control.SegmentedControlOption();
            segmented_fi.Text = "FI";
            segmented_fi.MinimumWidthRequest = mRow;
            segmented.Children.Add(segmented_fi);
            // Removing the handler before adding it ensures the control has it attached once.
            segmented.OnSegmentSelected -= Asistencia_Seleccion;
            segmented.OnSegmentSelected += Asistencia_Seleccion;
            if (item.Asistencia != null)
            {
                // The stored value is used as the segment index: 0 = P, 1 = R, 2 = FJ, 3 = FI,
                // matching the order of the options added above. A null value shows P selected,
                // and the model is set to P to match.
                segmented.SelectedSegment = item.Asistencia.Value;
            }
            else
            {
                item.Asistencia = 0;
                segmented.SelectedSegment = 0;
            }
            GridAlumnos2.Children.Add(segmented, mCol, mRow);
        }
        /// <summary>
        /// Maps a selector change back to the student: the row number stored in
        /// MinimumWidthRequest, minus 1, is the list index. For example, the selector in row 3
        /// updates DataRAsistencia.Asistencia[2]. NewValue of -1 means no segment is selected and
        /// is ignored. Any real change sets PreguntarGuardado so that cancelling asks about saving.
        /// </summary>
        void Asistencia_Seleccion(System.Object sender, SegmentSelectEventArgs e)
        {
            int indiceAlumno = Convert.ToInt32((sender as Plugin.Segmented.Control.SegmentedControl).MinimumWidthRequest) - 1;
            int valor = e.NewValue;
            if (valor != -1)
            {
                VariablesGlobales.PreguntarGuardado = true;
                DataRAsistencia.Asistencia[indiceAlumno].Asistencia = valor;
            }
        }
        /// <summary>
        /// Butacas de alumnos
        /// </summary>
        /// <param name="item">Id Alumno</param>
        /// <param name="mRow">Cood X</param>
        /// <param name="mCol">Cood Y</param>
        void AgregarButacas(DetalleDeAsistencia item, int mRow, int mCol, int[] numeroButacas)
        {
            // As with the attendance selector, butaca is overwritten for every row, and
            // MinimumWidthRequest carries the row number that Butaca_CambioSeleccion turns back
            // into a list index.
            butaca = new Picker();
            butaca.TextColor = (Color)Utils.GetResourceValue("CeldaTitulo");
            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    butaca.TextColor = Color.Black;
                }
                butaca.TitleColor = (Color)Utils.GetResourceValue("CeldaSubtitulo");
            }
            butaca.Title = "Número de butaca";
            butaca.HorizontalTextAlignment = TextAlignment.Center;
            butaca.VerticalOptions = LayoutOptions.Start;
            butaca.HorizontalOptions = LayoutOptions.Start;
            butaca.MinimumWidthRequest = mRow;
            // The picker index equals the seat number stored in Butaca. Index 0 is labelled "En
            // línea" instead of "0", and every other index shows its own number.
            string[] etiquetasButacas = new string[numeroButacas.Length];
            for (int i = 0; i < numeroButacas.Length; i++)
            {
                if (i == 0)
                {
                    etiquetasButacas[i] = "En línea";
                }
                else
                {
                    etiquetasButacas[i] = numeroButacas[i].ToString();
                }
            }
            butaca.ItemsSource = etiquetasButacas;
            // The stored seat is selected before SelectedIndexChanged is hooked. Setting it
            // therefore does not run the duplicate check or mark the list as changed. A null
            // Butaca leaves the picker with nothing selected.
            if (item.Butaca.HasValue)
            {
                butaca.SelectedIndex = item.Butaca.Value;
            }
            butaca.SelectedIndexChanged -= Butaca_CambioSeleccion;
            butaca.SelectedIndexChanged += Butaca_CambioSeleccion;
            GridAlumnos2.Children.Add(butaca, mCol, mRow);
        }
        /// <summary>
        /// Finds the student from the picker's stored row number (minus 1) and the chosen seat from
        /// SelectedIndex.
        /// </summary>
        void Butaca_CambioSeleccion(System.Object sender, System.EventArgs e)
        {
            int indiceAlumno = Convert.ToInt32((sender as Picker).MinimumWidthRequest) - 1;
            int posbutaca = (sender as Picker).SelectedIndex;
            if (posbutaca != -1)
            {
                VariablesGlobales.PreguntarGuardado = true;
                // Searches every student, the current one included, for the first one already
                // holding this seat number. For example, if row 1 holds seat 5 and row 4 then
                // picks 5, a match is found and row 4 is rejected.
                DetalleDeAsistencia encontrado = DataRAsistencia.Asistencia.Find(x => x.Butaca == posbutaca);
                // Seat 0 ("En línea") can be shared by any number of students, so it skips the
                // duplicate rejection.
                bool enLinea = posbutaca == 0;
                if (encontrado != null && enLinea == false)
                {
                    (sender as Picker).SelectedIndex = -1;
                    DataRAsistencia.Asistencia[indiceAlumno].Butaca = null;
                    UserDialogs.Instance.Toast("No puede repetir número de butaca");
                }
                else
                    DataRAsistencia.Asistencia[indiceAlumno].Butaca = posbutaca;
            }
        }
        /// <summary>
        /// Evento para guardar la asistencia de alumnos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void GuardarListaAsistencia(object sender, EventArgs e)
        {
            // The loading dialog is shown first, and the short delay gives it a chance to appear
            // before the work starts.
            Boolean Continuar = true;
            UserDialogs.Instance.ShowLoading("");
            await Task.Delay(100);
            DataRAsistencia.Profesor = Convert.ToInt64(VariablesGlobales.State.DatosActuales.Persona.Id);
            // In class mode ("1") the record is sent with the class code from VAsisCaptura[6] and
            // an empty group.
            if (VAsisCaptura[4] == "1")//si es clase 
            {
                DataRAsistencia.Clase = VAsisCaptura[6];
                DataRAsistencia.Grupo = "";
            }
            if (RequiereButacas)
            {
                // A student passes only when seat and attendance are both set or both null; one
                // without the other sets Continuar to false. AgregarBAsistencia fills every null
                // attendance with 0 (P), so every listed student ends up needing a seat. The loop
                // does not stop at the first failure, but the outcome is the same.
                for (int i = 0; i < DataRAsistencia.Asistencia.Count; i++)
                {
                    if (DataRAsistencia.Asistencia[i].Butaca != null || DataRAsistencia.Asistencia[i].Asistencia == null)
                    {
                        if (DataRAsistencia.Asistencia[i].Butaca == null || DataRAsistencia.Asistencia[i].Asistencia != null)
                        {
                            continue;
                        }
                    }
                    Continuar = false;
                }
            }
            if (Continuar)
            {
                // The request parameters come from the school in the server token payload and the
                // whole DataRAsistencia record. The server call returns a container whose SinError
                // and Mensaje decide the branch below.
                Dictionary<string, object> dParams = await DatosCuentaHelper.ObtenParametrosGuardarRegistroDeAsistencia(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, DataRAsistencia);
                RecipienteGenerico<bool> vpdata = await ServidorRecursos.GuardarRegistroDeAsistencia(VariablesGlobales.State.DatosGen.TokenServer, dParams);
                // On success the pending-changes flag is cleared before closing, so the modal is
                // popped without a save prompt. On failure the server message is shown, and the
                // page stays open with its data so the user can retry.
                if (vpdata.SinError)
                {
                    VariablesGlobales.PreguntarGuardado = false;
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Guardado", "Lista de asistencia guardada con éxito", "Entendido");
                    await Navigation.PopModalAsync();
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Error", vpdata.Mensaje, "Entendido");
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Atención", "Hay alumnos faltantes de asignarle su asistencia o butaca", "Entendido");

            }
        }
        /// <summary>
        /// Cancelar la toma de asistencia de los alumnos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CancelarListaAsistencia(object sender, EventArgs e)
        {
            // The whole flow runs on the main thread because it shows alerts and navigates.
            // Nothing happens unless SegundaPantalla is true.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (SegundaPantalla)
                {
                    // The save prompt appears only when a selector or picker handler has marked
                    // the list as changed since it was loaded or last saved.
                    if (VariablesGlobales.PreguntarGuardado)
                    {
                        bool result = await DisplayAlert("Saliendo...", "¿Desea guardar los cambios antes de salir?", "Sí", "No");
                        if (result)
                        {
                            // GuardarListaAsistencia is async void and is not awaited. The page
                            // then closes only if the save succeeds, and stays open after a
                            // validation or server error.
                            GuardarListaAsistencia(null, null);
                        }
                        else
                        {
                            // Choosing not to save drops the changes: the flag is cleared and the
                            // modal is closed without sending anything.
                            VariablesGlobales.PreguntarGuardado = false;
                            await Navigation.PopModalAsync();
                        }
                    }
                    else
                    {
                        await Navigation.PopModalAsync();
                    }
                }
            });
        }
    }
}
