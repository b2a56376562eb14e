/*
 * Renders the enrolled-student list of the external registration page as a two-column grid, and
 * handles its row actions and form field edits. LlenarListaAlumnos rebuilds all rows from the
 * global lists, giving each row a name label plus edit and delete icons whose MinimumHeightRequest
 * holds the row index. The tap handlers read that index back from the tapped image: delete removes
 * the entry from both global lists at that index and rebuilds the grid, and edit opens
 * AgregarAlumnos modally for that entry. The TextChanged handlers hide each field's error label as
 * the user types, and the phone field shows its error again past ten characters.
 */
using System;
using BrataLio.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace BrataLio.UI
{
    public partial class RegistrarExternos : ContentPage
    {
        // Lista para mostar alumnos
        private void LlenarListaAlumnos()
        {
            // Clearing first makes each call a full rebuild, so the delete handler can call this
            // again after removing an entry; when the list is empty only the children are removed
            // and the existing row and column definitions stay.
            GridAlumnos.Children.Clear();

            if (VariablesGlobales.EnrolamientoAlumnos.Count > 0)
            {
                // One auto-height row is made per entry in EnrolamientoAlumnos, while the cells
                // below are filled from TempEnrolamientoAlumnos; the handlers use one index into
                // both lists.
                var rows = new RowDefinitionCollection();
                var cols = new ColumnDefinitionCollection();

                for (int i = 0; i < VariablesGlobales.EnrolamientoAlumnos.Count; i++)
                {
                    var row = new RowDefinition
                    {
                        Height = GridLength.Auto
                    };
                    rows.Add(row);
                }

                // The name column takes the remaining width and the icon column is fixed at 130
                // units.
                cols.Add(new ColumnDefinition { Width = GridLength.Star });
                cols.Add(new ColumnDefinition { Width = 130 });

                GridAlumnos.ColumnDefinitions = cols;
                GridAlumnos.RowDefinitions = rows;

                // fila counts rows from zero and serves both as the grid row and as the index the
                // tap handlers use.
                int fila = 0;
                foreach (var alumno in VariablesGlobales.TempEnrolamientoAlumnos)
                {
                    StackLayout vl = new StackLayout
                    {
                        Margin = new Thickness(5, 0, 5, 0),
                        VerticalOptions = LayoutOptions.Center,
                    };

                    Label lblAlumno = new Label
                    {
                        Text = alumno.Nombre,
                        VerticalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.Center,
                        TextColor = (Color)Utils.GetResourceValue("CeldaTitulo"),
                    };

                    vl.Children.Add(lblAlumno);

                    //Imagen Editar
                    imgEditar = new Image
                    {
                        WidthRequest = 30,
                        HeightRequest = 30,
                        MinimumHeightRequest = fila
                    };

                    // MinimumHeightRequest above carries the row index rather than a size, so the
                    // tapped image alone tells the handler which entry it belongs to; for the
                    // third student fila is 2.
                    var tapGestureRecognizereditar = new TapGestureRecognizer();
                    tapGestureRecognizereditar.Tapped += EditarAlumno_Tapped;

                    imgEditar.GestureRecognizers.Add(tapGestureRecognizereditar);

                    // The default icon is set first, then replaced by the Recursos/ path on UWP;
                    // the dark variant replaces it when the current account's TemaNocturno is
                    // true, with the UWP path checked again inside.
                    imgEditar.Source = "editar.png";
                    if (Device.RuntimePlatform.Equals("UWP"))
                    {
                        imgEditar.Source = "Recursos/editar.png";
                    }
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno == true)
                    {
                        imgEditar.Source = "dark_editar.png";
                        if (Device.RuntimePlatform.Equals("UWP"))
                        {
                            imgEditar.Source = "Recursos/dark_editar.png";
                        }
                    }

                    //Imagen eliminar
                    imgEliminar = new Image
                    {
                        WidthRequest = 30,
                        HeightRequest = 30,
                        MinimumHeightRequest = fila
                    };

                    var tapGestureRecognizereliminar = new TapGestureRecognizer();
                    tapGestureRecognizereliminar.Tapped += Eliminar_Tapped;

                    imgEliminar.GestureRecognizers.Add(tapGestureRecognizereliminar);

                    // The delete icon uses the same platform and theme choice as the edit icon.
                    imgEliminar.Source = "eliminar.png";
                    if (Device.RuntimePlatform.Equals("UWP"))
                    {
                        imgEliminar.Source = "Recursos/eliminar.png";
                    }
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno == true)
                    {
                        imgEliminar.Source = "dark_eliminar.png";
                        if (Device.RuntimePlatform.Equals("UWP"))
                        {
                            imgEliminar.Source = "Recursos/dark_eliminar.png";
                        }
                    }

                    // A nested two-column grid puts the edit icon on the left and the delete icon
                    // on the right within the fixed 130-unit cell.
                    Grid grid = new Grid();
                    var colsimg = new ColumnDefinitionCollection();
                    var rowsimg = new RowDefinitionCollection();

                    for (int col = 0; col < 2; col++)
                    {
                        var c = new ColumnDefinition
                        {
                            Width = GridLength.Star
                        };
                        colsimg.Add(c);
                    }

                    var r = new RowDefinition
                    {
                        Height = GridLength.Auto
                    };
                    rowsimg.Add(r);

                    grid.ColumnDefinitions = colsimg;
                    grid.RowDefinitions = rowsimg;

                    grid.Children.Add(imgEditar, 0, 0);
                    grid.Children.Add(imgEliminar, 1, 0);

                    GridAlumnos.Children.Add(vl, 0, fila);
                    GridAlumnos.Children.Add(grid, 1, fila);
                    fila++;
                }
            }
        }

        /// <summary>
        /// Reads the row index from the tapped image and, after the user confirms, removes that
        /// index from both global lists and rebuilds the grid. Example: tapping the icon in row 2
        /// gives MinimumHeightRequest 2.0, Convert.ToInt32 yields 2, entry 2 is removed from each
        /// list, and the rebuild numbers the remaining rows from zero so later taps stay aligned.
        /// </summary>
        private async void Eliminar_Tapped(object sender, EventArgs e)
        {
            Image image = sender as Image;
            int Elemento = Convert.ToInt32(image.MinimumHeightRequest);
            bool result = await DisplayAlert("Aviso", "¿Desea eliminar a esta persona de la lista?", "Sí", "No");

            // Answering No leaves both lists and the grid unchanged.
            if (result)
            {
                VariablesGlobales.TempEnrolamientoAlumnos.RemoveAt(Elemento);
                VariablesGlobales.EnrolamientoAlumnos.RemoveAt(Elemento);
                LlenarListaAlumnos();
            }
        }

        /// <summary>
        /// Opens AgregarAlumnos as a modal page for the entry at the tapped row, passing the
        /// EnrolamientoAlumnos item and the name from TempEnrolamientoAlumnos at the same index.
        /// </summary>
        private async void EditarAlumno_Tapped(object sender, EventArgs e)
        {
            Image image = sender as Image;
            int Elemento = Convert.ToInt32(image.MinimumHeightRequest);

            NavigationPage page = new NavigationPage(new AgregarAlumnos(VariablesGlobales.EnrolamientoAlumnos[Elemento], VariablesGlobales.TempEnrolamientoAlumnos[Elemento].Nombre));

            // The bar color comes from the NavPrincipal resource and is replaced by a dark gray
            // when the current account uses the night theme; the bar text is white either way.
            page.BarBackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());

            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno == true)
            {
                page.BarBackgroundColor = Color.FromHex("#262626");
            }

            page.BarTextColor = Color.FromHex("#FFF");
            await Navigation.PushModalAsync(page);
        }

        /// <summary>
        /// Each field handler hides its error label as soon as the text changes, so a validation
        /// message disappears once the user starts correcting that field.
        /// </summary>
        private void eAMaterno_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblApeMatError.IsVisible = false;
        }

        private void eAPaterno_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblApePatError.IsVisible = false;
        }

        private void eNombre_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblNombreError.IsVisible = false;
        }

        /// <summary>
        /// The phone error is hidden on every change and shown again only while the text is longer
        /// than 10 characters; an empty or null value leaves it hidden.
        /// </summary>
        private void eTelefono_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblTelError.IsVisible = false;

            if (!string.IsNullOrEmpty(eTelefono.Text))
            {
                if (eTelefono.Text.Length > 10)
                {
                    lblTelError.IsVisible = true;
                }
            }
        }

        private void eCorreoElectronico_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblCorreoError.IsVisible = false;
        }
    }
}
