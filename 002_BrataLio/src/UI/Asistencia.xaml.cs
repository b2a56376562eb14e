/*
 * Code-behind for an attendance page with two modes chosen by the constructor flag: a capture form
 * and a second screen that receives the server's attendance record. In capture mode it loads
 * campus, cycle and section lists from the server, filters the groups by those three choices, and
 * can instead load the teacher's classes. Each picker handler stores its selected index in a
 * property, and later lookups index into the lists in `items` and `Temp_Grupos` in the same order.
 * Checked attendance subgroups collect in `Temp_GrupoAsistencia`, which every filter change
 * resets. `Capturar_Clicked` sends all choices, builds a summary list and opens a new instance of
 * this page in second-screen mode as a modal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InputKit.Shared.Controls;
using Plugin.Segmented.Control;
using ResourceAPI.Entidades;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Newtonsoft.Json;
using BrataLio.Core;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Asistencia : ContentPage
    {
        SegmentedControl segmented;
        /// <summary>
        /// The segmented-control fields, the seat picker, `RequiereButacas` and `GridLengthNombre`
        /// are declared here but no code in this class reads or assigns them.
        /// </summary>
        SegmentedControlOption segmented_a, segmented_r, segmented_fj, segmented_fi;
        /// <summary>
        /// The attendance record this page was built with; `SeleccionTipo` and `SeleccionClase`
        /// write the class id into it only when it is not null.
        /// </summary>
        public RegistroDeAsistencia DataRAsistencia { get; }
        Picker butaca;
        Boolean RequiereButacas;
        /// <summary>
        /// True builds the page in second-screen mode; false builds the capture form.
        /// </summary>
        Boolean SegundaPantalla;
        /// <summary>
        /// Filter data returned by the server; `SeleccionTipo` later replaces its `Clases` list
        /// with the teacher's classes.
        /// </summary>
        DatosBaseFiltros items;
        /// <summary>
        /// The attendance subgroups the user has checked; it is reset to an empty list whenever the
        /// campus, cycle, section or group changes.
        /// </summary>
        List<GrupoDeAsistencia> Temp_GrupoAsistencia;
        /// <summary>
        /// Subgroups returned for the selected group, in the same order as the checkboxes built
        /// from them.
        /// </summary>
        public List<GrupoDeAsistencia> GruposAsistencia { get; set; }
        /// <summary>
        /// Selected picker indexes, -1 when nothing is chosen; each is used as an index into the
        /// matching list in `items` or `Temp_Grupos`.
        /// </summary>
        public int Seccion { get; set; }
        public int Ciclo { get; set; }
        public int Plantel { get; set; }
        public int Grupo { get; set; }
        public int clase { get; set; }
        /// <summary>
        /// Scratch field that `Check_CheckChanged` overwrites on every toggle.
        /// </summary>
        GrupoDeAsistencia GA;
        /// <summary>
        /// Groups that match the selected campus, section and cycle, in the same order as the
        /// entries in `PGrupo`.
        /// </summary>
        List<Grupo> Temp_Grupos;
        /// <summary>
        /// Summary strings for the capture; `Capturar_Clicked` rebuilds the list before passing it
        /// to the second screen.
        /// </summary>
        public List<string> VAsisCaptura { get; set; }
        GridLength GridLengthNombre;

        public Asistencia(Boolean SegundaPantalla, RegistroDeAsistencia DataRAsistencia, List<string> VAsisCaptura)
        {
            InitializeComponent();

            this.SegundaPantalla = SegundaPantalla;
            this.DataRAsistencia = DataRAsistencia;
            this.VAsisCaptura = VAsisCaptura;
            // This is an async void call, so the constructor returns at its first await and
            // loading continues after the page exists.
            ObtenerInformacion();
        }

        async void ObtenerInformacion()
        {
            // Starts with no subgroups checked in either mode.
            Temp_GrupoAsistencia = new List<GrupoDeAsistencia>();
            if (SegundaPantalla == false)
            {
                OpcionesCapturar();
            }
            else
            {
                AsistenciaAlumnos();
            }
        }

        /// <summary>
        /// Returns a hex colour string for the checkboxes. When the current account uses the night
        /// theme, that colour wins over `Tema`. Otherwise `Tema` values 0 to 5 each map to their
        /// own colour. Any other value keeps the initial default, which is the same colour as case
        /// 0.
        /// </summary>
        public string ColorCheckBox()
        {
            string result = "#d7e7f4";
            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
            {
                result = "#3787c4";
            }
            else
            {
                switch (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Tema)
                {
                    case 0:
                        result = "#d7e7f4";
                        break;
                    case 1:
                        result = "#e8ccd6";
                        break;
                    case 2:
                        result = "#e0eac9";
                        break;
                    case 3:
                        result = "#ede1bd";
                        break;
                    case 4:
                        result = "#e5e1b5";
                        break;
                    case 5:
                        result = "#b5d8e5";
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Shows the capture grid, fetches the filter data for the token's school and fills the
        /// pickers. The campus picker becomes visible only when there is more than one campus. The
        /// first campus is always selected. The first cycle and first section are selected only
        /// when those lists are not empty.
        /// </summary>
        async void OpcionesCapturar()
        {
            GridCapturar.IsVisible = true;
            GridAsistencia.IsVisible = false;
            // The parameter dictionary is built asynchronously first, and then the request is sent
            // with the stored server token.
            var R = await ServidorRecursos.ObtenDatosFiltroBase(await DatosCuentaHelper.ObtenParametrosDatosFiltroBase(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio), VariablesGlobales.State.DatosGen.TokenServer);
            // The loading dialog is hidden on both branches. On failure the server message is
            // shown and the pickers stay empty.
            if (R.SinError)
            {
                UserDialogs.Instance.HideLoading();
                items = R.Data;
                //Cargo los Planteles              
                if (items.Planteles.Count > 1)
                {
                    lblPlantel.IsVisible = true;
                    PPlantel.IsVisible = true;
                }
                List<string> Planteles = new List<string>();
                for (int i = 0; i < items.Planteles.Count; i++)
                {
                    Planteles.Add(items.Planteles[i].Nombre);
                }
                PPlantel.ItemsSource = Planteles;
                PPlantel.SelectedIndex = 0;
                //Cargo los Ciclos                
                List<string> Ciclos = new List<string>();
                foreach (Ciclo C in items.Ciclos)
                {
                    Ciclos.Add(C.Descripcion);
                }
                PCiclo.ItemsSource = Ciclos;
                if (Ciclos.Count > 0)
                {
                    PCiclo.SelectedIndex = 0;
                }
                //Cargo las Secciones
                List<string> Secciones = new List<string>();
                foreach (Seccion S in items.Secciones)
                {
                    Secciones.Add(S.Descripcion);
                }
                PSeccion.ItemsSource = Secciones;
                if (Secciones.Count > 0)
                {
                    PSeccion.SelectedIndex = 0;
                }
                // Date and time start at the current moment.
                PFecha.Date = DateTime.Now;
                PHora.Time = DateTime.Now.TimeOfDay;
                // The session picker is cleared before it is refilled, so it always offers exactly
                // the values 1 to 10, with 1 selected.
                PSesion.Items.Clear();
                for (int i = 1; i <= 10; i++)
                {
                    PSesion.Items.Add(i.ToString());
                }
                PSesion.SelectedIndex = 0;
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Error", R.Mensaje, "Entendido");
            }
        }

        /// <summary>
        /// Storing the index and then re-running the section handler rebuilds the group list for
        /// the new campus, but only after a cycle and a section are chosen.
        /// </summary>
        async void SeleccionPlantel(Object sender, EventArgs e)
        {
            Plantel = PPlantel.SelectedIndex;
            Temp_GrupoAsistencia = new List<GrupoDeAsistencia>();
            if (PCiclo.SelectedIndex != -1 && PSeccion.SelectedIndex != -1)
            {
                SeleccionSeccion(null, null);
            }
        }

        /// <summary>
        /// Same pattern as the campus handler: it needs a section before the groups are rebuilt.
        /// </summary>
        async void SeleccionCiclo(Object sender, EventArgs e)
        {
            Ciclo = PCiclo.SelectedIndex;
            Temp_GrupoAsistencia = new List<GrupoDeAsistencia>();
            if (PSeccion.SelectedIndex != -1)
            {
                SeleccionSeccion(null, null);
            }
        }

        /// <summary>
        /// Rebuilds `Temp_Grupos` from the current campus, section and cycle keys. `PGrupo` lists
        /// the descriptions in the same order, so a group index points straight into `Temp_Grupos`.
        /// </summary>
        async void SeleccionSeccion(Object sender, EventArgs e)
        {
            Seccion = PSeccion.SelectedIndex;
            Temp_GrupoAsistencia = new List<GrupoDeAsistencia>();
            if (Seccion != -1)
            {
                //Cargo los Grupos
                Temp_Grupos = ObtenFiltradoGrupos(items.Grupos, items.Planteles[Plantel].Clave, items.Secciones[Seccion].Clave, items.Ciclos[Ciclo].Clave);
                List<string> Grupos = new List<string>();
                foreach (Grupo G in Temp_Grupos)
                {
                    Grupos.Add(G.Descripcion);
                }
                PGrupo.ItemsSource = Grupos;
            }
        }

        /// <summary>
        /// Index 0 switches to group mode and clears any class id on the record. Any other index
        /// switches to class mode: it fetches the teacher's classes for the selected campus, stores
        /// them in `items.Clases` and lists them as the class description, a dash, and the group of
        /// the first class detail. In both modes the capture button is enabled only if the visible
        /// picker already has a selection. The date, time, session and capture controls are then
        /// shown.
        /// </summary>
        async void SeleccionTipo(Object sender, EventArgs e)
        {
            if (pTipo.SelectedIndex.Equals(0)) //Grupo
            {
                if (DataRAsistencia != null)
                {
                    this.DataRAsistencia.Clase = null;
                }
                lTituloTipo.Text = "Grupo";
                btnCapturar.IsEnabled = PGrupo.SelectedIndex != -1;
                PGrupo.IsVisible = true;
                PClase.IsVisible = false;
            }
            else //Clase
            {
                lTituloTipo.Text = "Clase";
                btnCapturar.IsEnabled = false;
                PGrupo.IsVisible = false;
                PClase.IsVisible = true;
                RecipienteGenerico<List<Clase>> rClases = await ServidorRecursos.ObtenClasesProfesor(await DatosCuentaHelper.ObtenParametrosClasesProfesor(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].Institucion, VariablesGlobales.State.DatosActuales.Persona.Id, items.Planteles[Plantel].Clave), VariablesGlobales.State.DatosGen.TokenServer);
                // If the request fails, `items.Clases` and the class picker keep their previous
                // contents.
                if (rClases.SinError)
                {
                    items.Clases = rClases.Data;
                    List<string> Clases = new List<string>();
                    foreach (Clase C in rClases.Data)
                    {
                        Clases.Add(C.ClaseDesc + "-" + C.ClaseDetalles[0].Grupo);
                    }
                    PClase.ItemsSource = Clases;
                }
                btnCapturar.IsEnabled = PClase.SelectedIndex != -1;
            }
            //Activo los metodos de captura
            lTituloTipo.IsVisible = true;
            lFecha.IsVisible = true;
            lSesion.IsVisible = true;
            lHora.IsVisible = true;
            PFecha.IsVisible = true;
            PHora.IsVisible = true;
            PSesion.IsVisible = true;
            btnCapturar.IsVisible = true;
        }

        /// <summary>
        /// Clears the previous checkboxes and selection. The capture button is enabled only when
        /// all four indexes are set. It then fetches the attendance subgroups for the chosen group.
        /// </summary>
        async void SeleccionGrupo(Object sender, EventArgs e)
        {
            Grupo = PGrupo.SelectedIndex;
            Temp_GrupoAsistencia = new List<GrupoDeAsistencia>();
            slSubGrupos.Children.Clear();
            btnCapturar.IsEnabled = false;
            if (Plantel != -1 && Ciclo != -1 && Seccion != -1 && Grupo != -1)
            {
                btnCapturar.IsEnabled = true;
                Dictionary<string, object> Parametros = await DatosCuentaHelper.ObtenParametrosGruposDeAsistencia(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, items.Planteles[Plantel].Clave, items.Ciclos[Ciclo].Clave, items.Secciones[Seccion].Clave, Temp_Grupos[Grupo].Clave);
                RecipienteGenerico<List<GrupoDeAsistencia>> rGruposAsis = await ServidorRecursos.ObtenGrupoDeAsistencia(VariablesGlobales.State.DatosGen.TokenServer, Parametros);
                if (rGruposAsis.SinError)
                {
                    GruposAsistencia = rGruposAsis.Data;

                    if (rGruposAsis.Data.Count > 0)
                    {
                        lGruposdeAsistencia.IsVisible = true;
                        slSubGrupos.IsVisible = true;
                        //Carga los grupos
                        int linea = 0;
                        foreach (GrupoDeAsistencia GA in rGruposAsis.Data)
                        {
                            StackLayout Laux = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
                            CheckBox C = new CheckBox();
                            C.MinimumHeightRequest = linea;
                            C.Spacing = 0;
                            C.Type = CheckBox.CheckType.Material;
                            C.Color = Color.FromHex(ColorCheckBox());
                            C.IconColor = Color.White;
                            C.CheckChanged -= Check_CheckChanged;
                            C.CheckChanged += Check_CheckChanged;
                            C.Margin = new Thickness(0, 0, 10, 0);
                            C.HeightRequest = 30;
                            C.WidthRequest = 30;
                            Laux.Children.Add(C);
                            Label Titulo = new Label
                            {
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                TextColor = (Color)Utils.GetResourceValue("CeldaTitulo"),
                                FontSize = 14,
                                Text = GA.Descripcion
                            };
                            Laux.Children.Add(Titulo);
                            slSubGrupos.Children.Add(Laux);
                            linea++;
                        }
                    }
                    else
                    {
                        lGruposdeAsistencia.IsVisible = false;
                        slSubGrupos.IsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the class index and copies that class's id into the record. The button is enabled
        /// once campus, cycle, section and class are all chosen.
        /// </summary>
        async void SeleccionClase(Object sender, EventArgs e)
        {
            clase = PClase.SelectedIndex;
            if (DataRAsistencia != null && clase != -1)
            {
                DataRAsistencia.Clase = items.Clases[clase].IdClase;
            }
            if (Plantel != -1 && Ciclo != -1 && Seccion != -1 && clase != -1)
            {
                btnCapturar.IsEnabled = true;
            }
        }

        /// <summary>
        /// Keeps, in the original order, only the groups whose campus, section and cycle keys all
        /// equal the given keys with `==`. Returns an empty list if none match.
        /// </summary>
        List<Grupo> ObtenFiltradoGrupos(List<Grupo> MiGrupos, string ClavePlantel, string ClaveSeccion, string ClaveCiclo)
        {
            List<Grupo> GruposFiltrados = new List<Grupo>();
            foreach (Grupo G in MiGrupos)
            {
                if (G.Plantel == ClavePlantel && G.Seccion == ClaveSeccion && G.Ciclo == ClaveCiclo)
                {
                    GruposFiltrados.Add(G);
                }
            }
            return GruposFiltrados;
        }

        /// <summary>
        /// Toggles a subgroup in the selection. The index is read back from `MinimumHeightRequest`,
        /// so checking a box adds its subgroup and unchecking it removes it. Because `Find`
        /// compares with `==`, an entry already in the list is removed rather than added a second
        /// time.
        /// </summary>
        void Check_CheckChanged(object sender, EventArgs e)
        {
            int indice = Convert.ToInt32((sender as CheckBox).MinimumHeightRequest);
            GA = GruposAsistencia[indice];
            if (Temp_GrupoAsistencia.Find(x => x == GA) != null)
            {
                Temp_GrupoAsistencia.Remove(GA);
            }
            else
            {
                Temp_GrupoAsistencia.Add(GA);
            }
        }

        /// <summary>
        /// Shows the loading dialog and waits 100 ms before it builds the request.
        /// </summary>
        async void Capturar_Clicked(Object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading("");
            await Task.Delay(100);
            // In group mode only the group key is filled and `Claseid` stays empty. In class mode
            // the group key keeps this literal and `Claseid` carries the class id.
            string ClaveGrupo = "DUMMY";
            string Claseid = "";
            if (pTipo.SelectedIndex.Equals(0)) //Grupo
            {
                ClaveGrupo = Temp_Grupos[Grupo].Clave;
            }
            else //Clase
            {
                Claseid = items.Clases[clase].IdClase;
            }
            // Takes the date part from `PFecha` and the hours, minutes and seconds from `PHora`.
            // For example, 5 March with 14:30:15 gives 5 March 14:30:15, and any fraction of a
            // second is dropped.
            DateTime FechaHora = new DateTime(PFecha.Date.Year, PFecha.Date.Month, PFecha.Date.Day, PHora.Time.Hours, PHora.Time.Minutes, PHora.Time.Seconds);
            Dictionary<string, object> Parametros = await DatosCuentaHelper.ObtenParametrosRegistroDeAsistencia(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, items.Planteles[Plantel].Clave, items.Ciclos[Ciclo].Clave, items.Secciones[Seccion].Clave, ClaveGrupo, FechaHora, Temp_GrupoAsistencia, Claseid,PSesion.SelectedItem.ToString());
            var Asistencias = await ServidorRecursos.ObtenRegistroDeAsistencia(VariablesGlobales.State.DatosGen.TokenServer, Parametros);
            // The loading dialog is hidden on every path before an alert or navigation, including
            // when `Data` is null.
            if (Asistencias.SinError)
            {
                if (Asistencias.Data != null)
                {
                    // Summary order: campus name, cycle short description, section, group or class
                    // text, the mode flag ("0" for group, "1" for class), then the date and
                    // session text. Class mode adds the class id as a seventh entry.
                    VAsisCaptura = new List<string>();
                    VAsisCaptura.Add(items.Planteles[Plantel].Nombre);
                    if (pTipo.SelectedIndex.Equals(0)) //Grupo
                    {
                        VAsisCaptura.Add(items.Ciclos[Ciclo].DescripcionBreve);
                        VAsisCaptura.Add(items.Secciones[Seccion].Descripcion);
                        VAsisCaptura.Add(Temp_Grupos[Grupo].Descripcion);
                        VAsisCaptura.Add("0");
                    }
                    else //Clase
                    {
                        VAsisCaptura.Add(items.Ciclos[Ciclo].DescripcionBreve);
                        VAsisCaptura.Add(items.Secciones[Seccion].Descripcion);
                        VAsisCaptura.Add(PClase.SelectedItem.ToString());
                        VAsisCaptura.Add("1");
                    }
                    // Phones omit the year. Both formats end in a space before the literal "
                    // Sesión ", giving for example "05 March  Sesión 3" on a phone, with the month
                    // name taken from the current culture.
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        VAsisCaptura.Add(FechaHora.ToString("dd MMMM ") + " Sesión " + PSesion.SelectedItem.ToString());
                    } 
                    else
                    {
                        VAsisCaptura.Add(FechaHora.ToString("dd MMMM yyyy ") + " Sesión " + PSesion.SelectedItem.ToString());
                    }
                    if (pTipo.SelectedIndex.Equals(1))
                    {
                        VAsisCaptura.Add(items.Clases[clase].IdClase);
                    }
                    UserDialogs.Instance.HideLoading();
                    // If the record has a null attendance list, nothing further is shown.
                    if (Asistencias.Data.Asistencia != null)
                    {
                        if (Asistencias.Data.Asistencia.Count > 0)
                        {
                            // Opens this same page in second-screen mode with the returned record
                            // and the summary. The bar colour comes from the `NavPrincipal`
                            // resource unless the account uses the night theme, and the bar text
                            // colour is fixed.
                            NavigationPage NP = new NavigationPage(new Asistencia(true, Asistencias.Data, VAsisCaptura));
                            NP.BarBackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());
                            if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                            {
                                NP.BarBackgroundColor = Color.FromHex("#262626");
                            }
                            NP.BarTextColor = Color.FromHex("#ffffff");
                            await Navigation.PushModalAsync(NP);
                        }
                        else
                        {
                            await DisplayAlert(null, "No se encontraron alumnos con los parámetros elegidos", "Entendido");
                        }
                    }

                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Error", Asistencias.Mensaje, "Entendido");
            }
        }
    }
}
