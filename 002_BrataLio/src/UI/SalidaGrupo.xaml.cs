/*
 * Lets a user pick a campus, cycle, section and group, then shows and periodically refreshes the
 * list of that group's students waiting to be handed over. The constructor starts a load that
 * fills the pickers from the base filter data. The picker handlers copy the selected indexes into
 * fields and rebuild the group list. AplicarSeleccion and the previous/next toolbar buttons read
 * those fields, show the list page, start the shared 20-second timer and call
 * ActualizarInformacion, which queries the server for students in the perimeter and binds them to
 * lvAlumnos. Every user action first checks App.VerificarHorario and, when it returns true, stops
 * the timer and returns to the welcome screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ResourceAPI.Entidades;
using static BrataLio.Core.VariablesGlobales;
using Plugin.DeviceInfo;
using ZXing.Mobile;
using BrataLio.Core;
using BrataLio.Service;
using System.Collections.ObjectModel;
using System.Timers;
using Acr.UserDialogs;
using ZXing.Net.Mobile.Forms;
using ZXing;
using BrataLio.Domain.Enums;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalidaGrupo : ContentPage
    {
        /// <summary>
        /// Base filter data from the server; its Planteles, Ciclos, Secciones and Grupos lists are
        /// indexed by the picker positions stored in Plantel, Ciclo, Seccion and Grupo.
        /// </summary>
        private DatosBaseFiltros items;
        private int Plantel;
        private int Grupo;
        private int Seccion;
        /// <summary>
        /// Groups matching the current campus, section and cycle; Grupo indexes into this list, not
        /// into items.Grupos.
        /// </summary>
        private List<Grupo> gruposfiltrados;
        private int Ciclo;
        /// <summary>
        /// Rows shown in lvAlumnos, built from DatosAlumnos on each successful refresh.
        /// </summary>
        private ObservableCollection<GeneralItem> Obs_Alumnos;
        /// <summary>
        /// Static, so one timer is shared by every instance of this page; each construction
        /// replaces it with a new one.
        /// </summary>
        static System.Timers.Timer aTimer;
        private List<Puerta> listaPuertas;
        /// <summary>
        /// Raw server rows from the last refresh; MoverAlumno_Clicked indexes into this list by row
        /// position, so it must match the order of Obs_Alumnos.
        /// </summary>
        private List<ProcesoEntrega> DatosAlumnos;
        private string mensaje;
        public SalidaGrupo()
        {
            InitializeComponent();
            Title = "Salida de grupo";

            // Removing before adding keeps the handler attached exactly once.
            SizeChanged -= SalidaGrupo_SizeChanged;
            SizeChanged += SalidaGrupo_SizeChanged;

            // The network load is queued on the main thread and runs after the constructor
            // returns.
            ObtenerInformacion();

        }

        /// <summary>
        /// Sizes the empty-state view from the application's main page, not from this page, so it
        /// fills the whole window.
        /// </summary>
        private void SalidaGrupo_SizeChanged(object sender, EventArgs e)
        {
            var ancho = Application.Current.MainPage.Width;
            var alto = Application.Current.MainPage.Height;

            NoHayAlumnos.WidthRequest = ancho;
            NoHayAlumnos.HeightRequest = alto;
        }

        /// <summary>
        /// Creates the timer, copies the known doors, fetches the filter data and fills the
        /// pickers; then shows the group selection popup.
        /// </summary>
        private void ObtenerInformacion()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Interval is in milliseconds, so 20000 means a refresh every 20 seconds;
                // AutoReset keeps it firing until Stop is called. It is not started here.
                aTimer = new System.Timers.Timer();
                aTimer.Interval = 20000;
                aTimer.AutoReset = true;

                listaPuertas = new List<Puerta>();
                // The door list is kept so ConvertListAlumnosPEToObservableCollection can resolve
                // door data for each student row; it stays empty if the state has no doors.
                if (await Utils.ListNotNullorEmpty(State.DatosActuales.Puertas))
                {
                    foreach (var item in State.DatosActuales.Puertas)
                    {
                        listaPuertas.Add(item);
                    }
                }

                // The short delay gives the loading dialog time to appear before the request
                // starts.
                UserDialogs.Instance.ShowLoading("");
                await Task.Delay(300);
                var parameters = await DatosCuentaHelper.ObtenParametrosDatosFiltroBase(State.DatosGen.TokenServer.Payload.colegio);
                var _datosGen = VariablesGlobales.State.DatosGen;
                var respuesta = await ServidorRecursos.ObtenDatosFiltroBase(parameters, _datosGen.TokenServer);

                if (respuesta.SinError)
                {
                    UserDialogs.Instance.HideLoading();
                    items = respuesta.Data;
                    // The campus picker is shown only when there is more than one campus; with a
                    // single campus it stays hidden but still gets index 0.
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
                    // Campus index 0 is set without a count check, unlike cycle and section below,
                    // so an empty campus list would leave this at an invalid index.
                    PPlantel.SelectedIndex = 0;

                    List<string> Ciclo = new List<string>();
                    foreach (var item in items.Ciclos)
                    {
                        Ciclo.Add(item.Descripcion);
                    }
                    PCiclo.ItemsSource = Ciclo;
                    if (Ciclo.Count > 0)
                    {
                        PCiclo.SelectedIndex = 0;
                    }

                    List<string> Secciones = new List<string>();
                    foreach (var item in items.Secciones)
                    {
                        Secciones.Add(item.Descripcion);
                    }

                    PSeccion.ItemsSource = Secciones;
                    if (Secciones.Count > 0)
                    {
                        PSeccion.SelectedIndex = 0;
                    }

                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Error", respuesta.Mensaje, "Entendido");
                }
            });

            // Runs with a null sender, so it only shows the selection popup and does not touch
            // aTimer, which the queued work may not have created yet.
            SeleccionaGrupos(null, null);

        }

        /// <summary>
        /// A null sender means an initial call that just opens the popup; a toolbar tap toggles
        /// between the popup and the list and pauses or resumes the timer to match.
        /// </summary>
        private async void SeleccionaGrupos(object sender, EventArgs e)
        {
            this.ToolbarItems.Clear();
            this.Title = "Salida de grupo";
            // Clearing the toolbar first removes the previous/next buttons while the popup is
            // open.
            if (sender == null)
            {
                popupGrupo.IsVisible = true;
                PaginaSalida.IsVisible = false;
            }
            else
            {
                // When VerificarHorario returns true, the page stops refreshing, shows the
                // returned message and navigates to the welcome screen instead of toggling.
                if (App.VerificarHorario(out mensaje))
                {
                    aTimer.Stop();
                    await DisplayAlert("Atención", mensaje, "Entendido");
                    await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
                }
                else
                {
                    // The two views are always kept opposite: when the popup is shown the list is
                    // hidden, and the reverse.
                    popupGrupo.IsVisible = !popupGrupo.IsVisible;
                    PaginaSalida.IsVisible = !popupGrupo.IsVisible;

                    // Toggling the timer here assumes it runs while the list is visible: showing
                    // the popup stops it, closing the popup starts it again.
                    if (aTimer.Enabled)
                    {
                        aTimer.Stop();
                    }
                    else
                    {
                        aTimer.Start();
                    }
                }

            }

        }

        /// <summary>
        /// Confirms the selection: rebuilds the toolbar with previous, next and reselect buttons,
        /// then shows the list for the chosen group and starts periodic refreshes.
        /// </summary>
        private async void AplicarSeleccion(object sender, EventArgs e)
        {
            this.ToolbarItems.Clear();
            ToolbarItem tbItem = new ToolbarItem();
            {
                tbItem.IconImageSource = (Device.RuntimePlatform == "iOS") ? "dark_atras@x1.png" : "dark_atras.png";
                tbItem.Order = ToolbarItemOrder.Primary;
                tbItem.Priority = 0;
            }
            tbItem.Clicked += OnItem1Clicked;
            this.ToolbarItems.Add(tbItem);
            ToolbarItem tbItem2 = new ToolbarItem();
            {
                tbItem2.IconImageSource = (Device.RuntimePlatform == "iOS") ? "dark_siguiente@x1.png" : "dark_siguiente.png";
                tbItem2.Order = ToolbarItemOrder.Primary;
                tbItem2.Priority = 1;
            }
            tbItem2.Clicked += OnItem2Clicked;
            this.ToolbarItems.Add(tbItem2);
            ToolbarItem tbItem3 = new ToolbarItem();
            {
                tbItem3.IconImageSource = "selecciongrupo.png";
                tbItem3.Order = ToolbarItemOrder.Primary;
                tbItem3.Priority = 2;
            }
            tbItem3.Clicked -= SeleccionaGrupos;
            tbItem3.Clicked += SeleccionaGrupos;
            this.ToolbarItems.Add(tbItem3);

            // The toolbar is built before the schedule check, so the buttons exist even when the
            // page navigates away.
            if (App.VerificarHorario(out mensaje))
            {
                aTimer.Stop();
                await DisplayAlert("Atención", mensaje, "Entendido");
                await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
            }
            else
            {
                // Every picker must have a selection; otherwise the user is asked to complete it
                // and the toolbar just built is removed.
                if (PPlantel.SelectedIndex != -1 && PCiclo.SelectedIndex != -1 && PSeccion.SelectedIndex != -1 && PGrupo.SelectedIndex != -1)
                {
                    popupGrupo.IsVisible = false;
                    PaginaSalida.IsVisible = true;

                    this.Title = "Salida de grupo";
                    // Phones show the academic department in the title; tablets and desktops
                    // replace it with the longer section description.
                    TitleGrupo.Text = items.Ciclos[Ciclo].Etiqueta + " - " + items.Secciones[Seccion].DepAcademico + " " + gruposfiltrados[Grupo].Clave;
                    if (!Device.Idiom.Equals(TargetIdiom.Phone))
                    {
                        this.Title = "Salida de grupo";
                        TitleGrupo.Text = items.Ciclos[Ciclo].Etiqueta + " - " + items.Secciones[Seccion].Descripcion + " " + gruposfiltrados[Grupo].Clave;
                    }
                    // Detaching before attaching stops repeated confirmations from adding the
                    // refresh handler more than once.
                    aTimer.Elapsed -= ActualizarDatos;
                    aTimer.Elapsed += ActualizarDatos;
                    aTimer.Start();
                    ActualizarInformacion();
                }
                else
                {
                    await DisplayAlert("Atención", "Favor de seleccionar datos faltantes", "Entendido");
                    ToolbarItems.Clear();
                }
            }
        }

        /// <summary>
        /// Moves to the next group in PGrupo and reloads the list for it, then repeats the same
        /// schedule check and title update as AplicarSeleccion.
        /// </summary>
        async void OnItem2Clicked(object sender, EventArgs e)
        {
            // With 3 groups the last index is 2; at index 2 the test 2 < 2 fails and only the
            // limit toast is shown.
            if (PGrupo.SelectedIndex < PGrupo.ItemsSource.Count - 1)
            {
                PGrupo.SelectedIndex++;
                if (App.VerificarHorario(out mensaje))
                {
                    aTimer.Stop();
                    await DisplayAlert("Atención", mensaje, "Entendido");
                    await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
                }
                else
                {
                    if (PPlantel.SelectedIndex != -1 && PCiclo.SelectedIndex != -1 && PSeccion.SelectedIndex != -1 && PGrupo.SelectedIndex != -1)
                    {
                        popupGrupo.IsVisible = false;
                        PaginaSalida.IsVisible = true;

                        this.Title = "Salida de grupo";
                        TitleGrupo.Text = items.Ciclos[Ciclo].Etiqueta + " - " + items.Secciones[Seccion].DepAcademico + " " + gruposfiltrados[Grupo].Clave;
                        if (!Device.Idiom.Equals(TargetIdiom.Phone))
                        {
                            this.Title = "Salida de grupo";
                            TitleGrupo.Text = items.Ciclos[Ciclo].Etiqueta + " - " + items.Secciones[Seccion].Descripcion + " " + gruposfiltrados[Grupo].Clave;
                        }
                        aTimer.Elapsed -= ActualizarDatos;
                        aTimer.Elapsed += ActualizarDatos;
                        aTimer.Start();
                        ActualizarInformacion();
                    }
                    else
                    {
                        await DisplayAlert("Atención", "Favor de seleccionar datos faltantes", "Entendido");
                    }
                }
            }
            else
            {
                UserDialogs.Instance.Toast("Limite alcanzado");
            }
        }

        /// <summary>
        /// Moves to the previous group and reloads; at index 0 it shows the limit toast instead.
        /// </summary>
        async void OnItem1Clicked(object sender, EventArgs e)
        {
            if (PGrupo.SelectedIndex > 0)
            {
                PGrupo.SelectedIndex--;
                if (App.VerificarHorario(out mensaje))
                {
                    aTimer.Stop();
                    await DisplayAlert("Atención", mensaje, "Entendido");
                    await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
                }
                else
                {
                    if (PPlantel.SelectedIndex != -1 && PCiclo.SelectedIndex != -1 && PSeccion.SelectedIndex != -1 && PGrupo.SelectedIndex != -1)
                    {
                        popupGrupo.IsVisible = false;
                        PaginaSalida.IsVisible = true;

                        this.Title = "Salida de grupo";
                        TitleGrupo.Text = items.Ciclos[Ciclo].Etiqueta + " - " + items.Secciones[Seccion].DepAcademico + " " + gruposfiltrados[Grupo].Clave;
                        if (!Device.Idiom.Equals(TargetIdiom.Phone))
                        {
                            this.Title = "Salida de grupo";
                            TitleGrupo.Text = items.Ciclos[Ciclo].Etiqueta + " - " + items.Secciones[Seccion].Descripcion + " " + gruposfiltrados[Grupo].Clave;
                        }
                        aTimer.Elapsed -= ActualizarDatos;
                        aTimer.Elapsed += ActualizarDatos;
                        aTimer.Start();
                        ActualizarInformacion();
                    }
                    else
                    {
                        await DisplayAlert("Atención", "Favor de seleccionar datos faltantes", "Entendido");
                    }
                }
            }
            else
            {
                UserDialogs.Instance.Toast("Limite alcanzado");
            }

        }


        /// <summary>
        /// Timer callback; it can arrive off the UI thread, which is why ActualizarInformacion
        /// marshals its work to the main thread.
        /// </summary>
        private void ActualizarDatos(Object source, ElapsedEventArgs e)
        {
            ActualizarInformacion();
        }

        /// <summary>
        /// Fetches the students of the selected group who are in the perimeter and swaps the list
        /// or the empty-state view depending on the result.
        /// </summary>
        private void ActualizarInformacion()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Checked on every refresh, including timer ticks, so a running timer also returns
                // the user to the welcome screen when the schedule check fails.
                if (App.VerificarHorario(out mensaje))
                {
                    aTimer.Stop();
                    await DisplayAlert("Atención", mensaje, "Entendido");
                    await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
                }
                else
                {
                    // Stays empty when no geofence can be found, and is then passed to the request
                    // as an empty zone.
                    string ZonaHoraria = "";
                    string colegio = State.DatosGen.TokenServer.Payload.colegio;
                    // With a chosen door, the zone comes from that door's geofence;
                    // PosPuertaEscogida is used as an index into the state door list.
                    if (!string.IsNullOrEmpty(Configuracion.PuertaEscogidaID))
                    {
                        string _servidorClave = Configuracion.PuertaEscogidaID;
                        if (await Utils.ListNotNullorEmpty(State.DatosActuales.Puertas))
                        {
                            var idgeo = State.DatosActuales.Puertas[Configuracion.PosPuertaEscogida].IDGeocerca;
                            var geo = State.DatosActuales.Geocercas.SingleOrDefault(t => t.ID == idgeo);
                            if (geo != null)
                            {
                                ZonaHoraria = geo.ZonaHoraria;
                            }
                        }
                    }
                    else
                    {
                        // Without a chosen door, the first geofence in the state supplies the
                        // zone.
                        if (await Utils.ListNotNullorEmpty(State.DatosActuales.Geocercas))
                        {
                            var g = State.DatosActuales.Geocercas[0];
                            if (g != null)
                            {
                                ZonaHoraria = g.ZonaHoraria;
                            }
                        }
                    }

                    // Only students with status EnPerimetro are requested, for the current time
                    // and the zone found above.
                    var parameters = await DatosCuentaHelper.ObtenParametrosAlumnosAEntregar(colegio, "", DateTime.Now, new[] { (int)ProcesoEntregaStatus.EnPerimetro }, ZonaHoraria);
                    // Narrows the request to the current group by its key, so Grupo must be a
                    // valid index into gruposfiltrados.
                    parameters.Add("Grupo", gruposfiltrados[Grupo].Clave);
                    UserDialogs.Instance.ShowLoading("");
                    await Task.Delay(300);
                    var _datosGen = VariablesGlobales.State.DatosGen;
                    var respuesta = await ServidorRecursos.ObtenAlumnosAEntregarAsync(_datosGen.TokenServer, parameters);



                    if (respuesta.SinError)
                    {
                        UserDialogs.Instance.HideLoading();
                        // A null or empty data list both show the empty-state view; DatosAlumnos
                        // is replaced only when data is not null.
                        if (respuesta.Data != null)
                        {
                            DatosAlumnos = respuesta.Data;
                            if (respuesta.Data.Count == 0)
                            {
                                lvAlumnos.IsVisible = false;
                                NoHayAlumnos.IsVisible = true;
                            }
                            else
                            {
                                Obs_Alumnos = Utils.ConvertListAlumnosPEToObservableCollection(respuesta.Data, listaPuertas);
                                lvAlumnos.ItemsSource = Obs_Alumnos;
                                lvAlumnos.IsVisible = true;
                                NoHayAlumnos.IsVisible = false;
                                // Binding the page to itself lets the item templates reach page
                                // members.
                                BindingContext = this;
                            }
                        }
                        else
                        {
                            lvAlumnos.IsVisible = false;
                            NoHayAlumnos.IsVisible = true;
                        }

                    }
                    else
                    {
                        lvAlumnos.IsVisible = false;
                        NoHayAlumnos.IsVisible = true;
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", respuesta.Mensaje, "Entendido");
                    }
                }
            });

        }

        /// <summary>
        /// Assigns the tapped student to the current user as group guard, saves the student list to
        /// the server and reloads on success.
        /// </summary>
        private async void MoverAlumno_Clicked(object sender, EventArgs e)
        {
            if (App.VerificarHorario(out mensaje))
            {
                aTimer.Stop();
                await DisplayAlert("Atención", mensaje, "Entendido");
                await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
            }
            else
            {
                var DatosMover = sender as Image;
                // The row index is stored in the tapped image's MinimumHeightRequest;
                // Convert.ToInt32 rounds that double to the index into DatosAlumnos.
                var idselecccionado = Convert.ToInt32(DatosMover.MinimumHeightRequest);
                List<ProcesoEntrega> DatosActualizar = new List<ProcesoEntrega>();

                // Only this row is changed locally, but the whole DatosAlumnos list is sent below.
                DatosAlumnos[idselecccionado].GuardiaGrupo = Convert.ToInt64(State.DatosActuales.Persona.Id);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A failed save only shows the server message; the list is not reloaded, so
                    // the local change stays in DatosAlumnos until the next refresh.
                    var respuesta = await ServidorRecursos.ActualizaProcesoEntregaAsync(DatosAlumnos, VariablesGlobales.State.DatosGen.TokenServer);

                    if (respuesta.SinError)
                    {
                        ActualizarInformacion();
                    }
                    else
                    {
                        await DisplayAlert("Error", respuesta.Mensaje, "Entendido");
                    }
                });
            }


        }

        /// <summary>
        /// Stores the campus index and rebuilds the groups only once cycle and section both have a
        /// selection, so the Ciclos and Secciones lookups are valid.
        /// </summary>
        private void SeleccionPlantel(object sender, EventArgs e)
        {
            Plantel = PPlantel.SelectedIndex;
            // During the initial load the campus picker is set before cycle and section, so the
            // group list is built later by the section handler.
            if (PCiclo.SelectedIndex != -1 && PSeccion.SelectedIndex != -1)
            {
                SeleccionSeccion(null, null);
            }
        }

        /// <summary>
        /// Stores the cycle index and rebuilds the groups when a section is already chosen.
        /// </summary>
        private void SeleccionCiclo(object sender, EventArgs e)
        {
            Ciclo = PCiclo.SelectedIndex;
            if (PSeccion.SelectedIndex != -1)
            {
                SeleccionSeccion(null, null);
            }
        }

        /// <summary>
        /// Stores the section index and rebuilds gruposfiltrados and the group picker from the
        /// current campus, section and cycle.
        /// </summary>
        private void SeleccionSeccion(object sender, EventArgs e)
        {
            Seccion = PSeccion.SelectedIndex;
            if (Seccion != -1)
            {
                //Obtener Grupos Filtrados
                gruposfiltrados = ObtenFiltradoGrupos(items.Grupos, items.Planteles[Plantel].Clave, items.Secciones[Seccion].Clave, items.Ciclos[Ciclo].Clave);

                List<string> Grupos = new List<string>();
                foreach (var item in gruposfiltrados)
                {
                    Grupos.Add(item.Descripcion);
                }

                PGrupo.ItemsSource = Grupos;
                // Resetting to -1 first clears the previous choice, so an empty result leaves no
                // group selected and AplicarSeleccion asks for missing data.
                PGrupo.SelectedIndex = -1;
                if (Grupos.Count > 0)
                {
                    PGrupo.SelectedIndex = 0;
                }
            }
        }

        private void SeleccionGrupo(object sender, EventArgs e)
        {
            Grupo = PGrupo.SelectedIndex;
        }

        private void Accion_Alumnos(object sender, SelectedItemChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns, in their original order, the groups whose campus, section and cycle keys all
        /// equal the given keys; the comparison is case-sensitive, and no match gives an empty
        /// list.
        /// </summary>
        private List<Grupo> ObtenFiltradoGrupos(List<Grupo> MiGrupos, string ClavePlantel, string ClaveSeccion, string ClaveCiclo)
        {
            List<Grupo> Lista = new List<Grupo>();
            foreach (var item in MiGrupos)
            {
                if (item.Plantel == ClavePlantel && item.Seccion == ClaveSeccion && item.Ciclo == ClaveCiclo)
                {
                    Lista.Add(item);
                }
            }
            return Lista;
        }

        /// <summary>
        /// Starts the shared timer again when the page comes back with the list shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (aTimer != null && PaginaSalida.IsVisible)
            {
                aTimer.Start();
            }
        }

        /// <summary>
        /// Stops refreshes while the page is hidden; OnAppearing starts them again only if the list
        /// view is showing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (aTimer != null)
            {
                aTimer.Stop();
            }
        }
    }
}
