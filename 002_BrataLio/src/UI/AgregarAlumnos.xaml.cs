/*
 * Presents a modal page where a student is found by a server search and attached to the shared
 * enrolment list with a relationship, a tutor flag and a pickup authorization, or where an
 * existing entry is edited. The constructor stores the entry to edit (null when adding) and a
 * display name, then builds the toolbar and sets the initial control state. In add mode, a search
 * fills the result list, tapping a row records the chosen Persona, and Guardar appends it to
 * VariablesGlobales.EnrolamientoAlumnos and TempEnrolamientoAlumnos. In edit mode the search is
 * hidden and Guardar replaces the matching entry in place; both Guardar and Cancelar close the
 * page with PopModalAsync.
 */
using Acr.UserDialogs;
using ResourceAPI.Entidades;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrataLio.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgregarAlumnos : ContentPage
    {
        /// <summary>
        /// Raw search results, sorted in place; Alumno_Selected reads the position of the tapped
        /// row in obc_bp and takes the Persona at that same position here.
        /// </summary>
        List<Persona> bqda_items;
        /// <summary>
        /// Rows bound to lvBPersonas, built from bqda_items after sorting.
        /// </summary>
        ObservableCollection<GeneralItem> obc_bp;
        /// <summary>
        /// Stays null until a search row is tapped; in add mode, AgregarAlumno refuses to save
        /// without it.
        /// </summary>
        Persona ElAlumno;

        /// <summary>
        /// Null puts the page in add mode; otherwise the page edits this entry and the search
        /// controls are hidden.
        /// </summary>
        private Asociado editar_asociado;
        /// <summary>
        /// Shown in lblNombre only in edit mode.
        /// </summary>
        private string Nombre;

        /// <summary>
        /// Picker order defines the stored Parentesco code as index + 1, so "Padre" is 1, "Madre"
        /// is 2 and "La Cónyuge" is 15; reordering or inserting entries changes which relationship
        /// saved codes mean.
        /// </summary>
        private readonly string[] parentescos =
        {
            "Padre",
            "Madre",
            "Hermano",
            "Hermana",
            "Abuelo",
            "Abuela",
            "Tío",
            "Tía",
            "Primo",
            "Prima",
            "Esposo",
            "Esposa",
            "Sin parentesco",
            "El Cónyuge",
            "La Cónyuge"
        };

        /// <summary>
        /// Pass null as a to add a student; pass an existing entry and its name to edit it.
        /// </summary>
        public AgregarAlumnos(Asociado a, string Nombre)
        {
            InitializeComponent();
            editar_asociado = a;
            this.Nombre = Nombre;
            ObtenerInformacion();
        }

        private void ObtenerInformacion()
        {
            ToolbarItem Guardar = new ToolbarItem { Text = "Guardar" };
            Guardar.Priority = 1;
            Guardar.Clicked -= (AgregarAlumno);
            Guardar.Clicked += (AgregarAlumno);
            Guardar.IconImageSource = "hecho.png";
            // On UWP the icons are loaded from the Recursos folder; the other platforms use the
            // bare file name.
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                Guardar.IconImageSource = "Recursos/hecho.png";
            }

            ToolbarItem Cancelar = new ToolbarItem { Text = "Cancelar" };
            Cancelar.Priority = 0;
            Cancelar.Clicked -= (Cancelar_Clicked);
            Cancelar.Clicked += (Cancelar_Clicked);
            Cancelar.IconImageSource = "x.png";
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                Cancelar.IconImageSource = "Recursos/x.png";
            }
            this.ToolbarItems.Add(Cancelar);
            this.ToolbarItems.Add(Guardar);

            TextoError.Text = "Ingrese un nombre para iniciar búsqueda";
            lvBPersonas.IsVisible = false;
            ckEsTutor.IconColor = Color.White;
            ckAutorizado.IconColor = Color.White;
            // Both check boxes take the accent color of the current account's theme.
            ckEsTutor.Color = Color.FromHex(ColorCheckBox());
            ckAutorizado.Color = Color.FromHex(ColorCheckBox());

            PParentesco.ItemsSource = parentescos;
            // Defaults for a new entry: the first relationship and both boxes checked.
            PParentesco.SelectedIndex = 0;
            ckEsTutor.IsChecked = true;
            ckAutorizado.IsChecked = true;

            if(editar_asociado!=null)
            {
                BuscaPersona.IsEnabled = false;
                // Converts the stored 1-based code back to a picker index, e.g. Parentesco 2
                // selects index 1, "Madre".
                PParentesco.SelectedIndex = editar_asociado.Parentesco - 1;
                ckEsTutor.IsChecked = editar_asociado.EsTutor;
                ckAutorizado.IsChecked = editar_asociado.AutorizadoRecogerlo;

                BuscaPersona.IsVisible = false;
                TextoError.IsVisible = false;
                lvBPersonas.IsVisible = false;

                lblNombre.Text =Nombre;
                lblNombre.FontSize = 16;

                Title = "Editar alumno";
            }
        }

        private async void BuscarAlumno_Clicked(object sender, EventArgs e)
        {
            // Results list is 150 units tall on phones and 300 on tablets and other idioms.
            int lv_height = 150;
            if (Device.Idiom != TargetIdiom.Phone)
            {
                lv_height = 300;
            }
            // Blank or whitespace-only text leaves the page unchanged.
            if (!string.IsNullOrWhiteSpace(BuscaPersona.Text))
            {
                // The same "no match" message is shown for an empty result, a server error and a
                // missing connection.
                string sBusqueda = "";
                sBusqueda = $"El texto '{ BuscaPersona.Text}' no coincide con algún nombre.";
                TextoError.IsVisible = false;
                lvBPersonas.IsVisible = true;

                if (await Utils.HayInternet())
                {
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Buscando...");
                    await System.Threading.Tasks.Task.Delay(100);
                    // The request is scoped to the school in the current token payload and to
                    // users of type Alumno.
                    Dictionary<string, object> Filtros = new Dictionary<string, object>();
                    Filtros.Add("Colegio", VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio);
                    Filtros.Add("Filtro", BuscaPersona.Text);
                    Filtros.Add("TipoUsuario", TipoUsuario.Alumno);
                    Filtros.Add("Modo", "Biosafe");

                    var personas = await ServidorRecursos.ObtenBusquedaPersona(VariablesGlobales.State.DatosGen.TokenServer, Filtros);
                    if (personas.SinError)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        if (personas.Data != null)
                        {
                            bqda_items = personas.Data;   
                            if (bqda_items.Count > 0)
                            {
                                // Orders by "ApellidoPaterno ApellidoMaterno" only, e.g. "López
                                // Ruiz" before "Pérez Gómez"; first names play no part in the
                                // order.
                                bqda_items.Sort((x, y) => string.Compare(x.ApellidoPaterno + " " + x.ApellidoMaterno, y.ApellidoPaterno + " " + y.ApellidoMaterno));
                                obc_bp = Utils.ConvertListPersonasToObservableCollection(bqda_items);
                                // The height is applied only when there are results to show.
                                lvBPersonas.HeightRequest = lv_height;
                                this.lvBPersonas.ItemsSource = obc_bp;
                            }
                            else if (bqda_items.Count == 0)
                            {
                                TextoError.Text = sBusqueda;
                                TextoError.IsVisible = true;
                                lvBPersonas.IsVisible = false;
                            }
                        }
                    }
                    else
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        TextoError.Text = sBusqueda;
                        TextoError.IsVisible = true;
                        lvBPersonas.IsVisible = false;
                        await DisplayAlert("Error", personas.Mensaje, "Entendido");
                    }
                }
                else
                {
                    TextoError.Text = sBusqueda;
                    TextoError.IsVisible = true;
                    lvBPersonas.IsVisible = false;
                    await DisplayAlert("Error", "Necesitas internet para esta operación", "Entendido");
                }
            }
            
        }

        private async void AgregarAlumno(object sender, EventArgs e)
        {
            if (editar_asociado != null)
            {
                // Finds the edited entry by its Persona id so that its index can be reused and the
                // list order kept.
                var item = VariablesGlobales.EnrolamientoAlumnos.Where(i => i.Persona == editar_asociado.Persona).First();
                int index = VariablesGlobales.EnrolamientoAlumnos.IndexOf(item);
                if(index != -1)
                {
                    // Only the three values from the page controls come from user input; every
                    // other field is reset to false or null rather than copied from the old entry.
                    Asociado a = new Asociado
                    {
                        AutorizadoRecogerlo = ckAutorizado.IsChecked,
                        DependienteEconomico = false,
                        EsTutor = ckEsTutor.IsChecked,
                        Finado = false,
                        Parentesco = PParentesco.SelectedIndex + 1,
                        Pariente = null,
                        Persona = editar_asociado.Persona,
                        Publicar = false,
                        TipoRelacion = null
                    };
                    // The edit replaces the entry at its index; TempEnrolamientoAlumnos is not
                    // touched.
                    VariablesGlobales.EnrolamientoAlumnos[index] = a;
                    await Navigation.PopModalAsync(); 
                }

            }
            else if (ElAlumno != null)
            {
                // Duplicate check compares Persona ids, converting the selected Id to long, so the
                // same student cannot be added twice.
                if (!VariablesGlobales.EnrolamientoAlumnos.Exists((x) =>
                x.Persona == Convert.ToInt64(ElAlumno.Id)))
                {
                    Asociado a = new Asociado
                    {
                        AutorizadoRecogerlo = ckAutorizado.IsChecked,
                        DependienteEconomico = false,
                        EsTutor = ckEsTutor.IsChecked,
                        Finado = false,
                        Parentesco = PParentesco.SelectedIndex + 1,
                        Pariente = null,
                        Persona = Convert.ToInt64(ElAlumno.Id),
                        Publicar = false,
                        TipoRelacion = null

                    };

                    // Display name is built as surnames then first name, each lowercased and then
                    // passed to Utils.Core_UppercaseWords.
                    MiAlumno m = new MiAlumno()
                    {
                        Id = ElAlumno.Id,
                        Nombre = Utils.Core_UppercaseWords(ElAlumno.ApellidoPaterno.ToLower() + " " +
                            ElAlumno.ApellidoMaterno.ToLower() + " " + ElAlumno.Nombre.ToLower())
                    };
                    // Add mode appends to both shared lists in the same step.
                    VariablesGlobales.TempEnrolamientoAlumnos.Add(m);
                    VariablesGlobales.EnrolamientoAlumnos.Add(a);
                    await Navigation.PopModalAsync();
                }
                else
                {
                    // Page stays open so another search result can be picked.
                    await DisplayAlert("Aviso", "Este alumno ya existe en la lista", "Entendido");
                }
            }
            else
            {
                await DisplayAlert("Aviso", "Seleccione una persona de la búsqueda", "Entendido");
            }
        }

        /// <summary>
        /// Closes the modal without changing either shared list.
        /// </summary>
        private async void Cancelar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void Alumno_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            // Null arrives when the selection is cleared; there is nothing to record then.
            if ((sender as ListView).SelectedItem == null)
            {
                return;
            }
            // Maps the tapped row back to its Persona by position.
            int indice = obc_bp.IndexOf((e.SelectedItem as GeneralItem));
            ElAlumno = bqda_items[indice];
        }

        /// <summary>
        /// Returns the check-box color as a hex string for the current account: night theme uses
        /// "#3787c4", otherwise Tema 0 to 5 picks a color, e.g. Tema 2 gives "#92B547"; any other
        /// Tema value keeps the default "#3787c3".
        /// </summary>
        public string ColorCheckBox()
        {
            string sColor = "#3787c3";
            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                sColor = "#3787c4";
            }
            else
            {
                switch (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Tema)
                {
                    case 0:
                        sColor = "#3787c3";
                        break;
                    case 1:
                        sColor = "#db1779";
                        break;
                    case 2:
                        sColor = "#92B547";
                        break;
                    case 3:
                        sColor = "#F29400";
                        break;
                    case 4:
                        sColor = "#E0D52E";
                        break;
                    case 5:
                        sColor = "#54C2E6";
                        break;
                }
            }
            return sColor;
        }
    }
}
