/*
 * Shows a tutor's students for pickup in two lists: those that can be picked up now (DatosModulo)
 * and those that cannot (DatosModuloND). The tutor switches students on one at a time or all at
 * once, and that starts GPS listening. Each position update moves the map, redraws pins and checks
 * whether the tutor is inside each door's delivery perimeter. The resulting ProcesoEntrega
 * statuses are then sent to the server. Loading runs constructor → Inicio (placeholder row) →
 * Entrada (load, split, build lAlumnos, mark delivered, restore switches), while a 60-second timer
 * started in OnAppearing moves students between lists by schedule. State is shared through App
 * static fields (activated students, the all switch, pins, last coordinates) and through flags
 * such as upDisponibles, bUbicandoAlu and bCancelandoRecoger, which make other methods return
 * early while one operation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BrataLio.ViewModel;
using ResourceAPI.Entidades;
using System.Globalization;
using Plugin.Geolocator.Abstractions;
using Plugin.Geolocator;
using Geolocalizacion;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using BrataLio.Core;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using BrataLio.Service;
using BrataLio.Lenguaje;
using BrataLio.Domain.Enums;

namespace BrataLio.UI
{
    public partial class Recoger : ContentPage
    {
        /// <summary>
        /// Return value of the RevisaHorarios timer callback: while true the timer repeats every
        /// minute, and once false the next tick stops it. OnDisappearing and the schedule-expired
        /// path clear it; OnAppearing and Inicio set it again.
        /// </summary>
        bool TimerIni = true;
        /// <summary>
        /// Backing fields for DatosModulo (students shown with a pickup switch) and DatosModuloND
        /// (students shown as not available); a student moves between them by being removed from
        /// one and added to the other.
        /// </summary>
        ObservableCollection<AlumnoARecoger> _DatosModulo;
        ObservableCollection<AlumnoARecoger> _DatosModuloND;

        List<CuentaItem> CuentaItems;
        /// <summary>
        /// Last server list of processes in the EnPerimetro state for a door, with this tutor's own
        /// entries removed, so that only other tutors are drawn as "Persona" pins.
        /// </summary>
        List<ProcesoEntrega> ListaTutorPerimetro;
        /// <summary>
        /// Distinct door IDs taken from DatosModulo when Entrada ran; ObtenTutoresPerimetro walks
        /// them in this order on every position update.
        /// </summary>
        List<string> ListaPuntosEntrega;
        CuentaItem CuentaItemActual;
        /// <summary>
        /// One ProcesoEntrega per available student whose status was 0 or 2 when the entry was
        /// built, so its indices do not line up with DatosModulo; lookups into it always go by
        /// student ID, and ActualizaEstadoAlumno takes an index found that way.
        /// </summary>
        List<ProcesoEntrega> lAlumnos;
        bool bLocalizacioActivada;
        bool bDibujaPin;
        bool pantallaLista;
        /// <summary>
        /// True only while the minute timer's callback runs; the status-sending, cancelling and
        /// verifying methods and Switch_Toggled return early while it is set, so they do not work
        /// on lists that AlumnosEnHorario is rearranging.
        /// </summary>
        bool upDisponibles;
        /// <summary>
        /// Keeps getGeolocalizacion from subscribing to PositionChanged, rebuilding geofences and
        /// starting the listener a second time; cleared when geolocation is torn down.
        /// </summary>
        bool ejecutandoGeo;
        /// <summary>
        /// Records that the enable-GPS prompt was already shown from a switch, so turning on
        /// further switches does not ask again until geolocation is torn down and this is cleared.
        /// </summary>
        bool activoGPS;
        /// <summary>
        /// Set while one position update is being turned into status changes; further position
        /// events are dropped meanwhile, and ActualizaEstadoAlumno does nothing unless it is set,
        /// so statuses change only inside VerificarAlumnosDeshechos.
        /// </summary>
        bool bUbicandoAlu;
        /// <summary>
        /// True while the all switch is on and driving the per-student switches; per-student
        /// toggles then skip getGeolocalizacion and the auto-check of the all switch, because
        /// Activar_todos starts geolocation itself.
        /// </summary>
        bool bRecogerGeneral;
        bool bRecogerDetalle;
        /// <summary>
        /// Set for about one second while a single student's pickup is being cancelled; position
        /// updates, ActualizaProcesoEntrega and the all-switch handlers return early meanwhile.
        /// </summary>
        bool bCancelandoRecoger;
        /// <summary>
        /// Set when the all switch is turned off; CancelarTodosProcesoEntrega clears it on every
        /// path except its two early returns, and Switch_Toggled and ActualizaProcesoEntrega return
        /// early while it is set.
        /// </summary>
        bool bCancelandoTodos;
        /// <summary>
        /// Marks that the all switch was just turned on by code from Switch_Toggled; Activar_todos
        /// records the value, clears this mark and returns without cancelling or starting anything.
        /// </summary>
        bool bCambieSwitchGeneral;
        bool bAvisoSinInternet;
        /// <summary>
        /// Copied once from configuration in the constructor; when true, a student stays available
        /// only if the server lists the student's ID as being in school today.
        /// </summary>
        bool bFiltrarAlumnosEnColegio;
        /// <summary>
        /// Work buffer and last results for TutorEnArea: the door perimeter points, the polygon
        /// built from them and the device point; the polygon and point keep their old values when a
        /// new perimeter is not a valid polygon.
        /// </summary>
        List<GeoPunto> lPoligono;
        GeoPoligono GPerimetro;
        GeoPunto GpDispositivo;
        GeoPunto GpPuerta;
        /// <summary>
        /// Door description to door location string, filled by GeneraPerimetroyGeocercas and
        /// redrawn as "Punto de entrega" pins by ActualizaUbicacion; keyed by description, so two
        /// doors with the same description share one pin.
        /// </summary>
        Dictionary<string, string> GpListaPuerta;
        Utilerias GeoUtilerias;
        /// <summary>
        /// The tutor's own pin, created on the first position event; until then ActualizaUbicacion
        /// returns without drawing anything.
        /// </summary>
        CustomPin pUbicacion;
        CustomPin pUbicacion2;
        StackLayout stPaginaDatos;
        StackLayout stPaginaMapa;
        /// <summary>
        /// Calendar day the page was built on; OnAppearing compares it with today to re-check
        /// deliveries after midnight.
        /// </summary>
        DateTime FechaDeOperacion;

        public List<Position> poligonoGeoCerca;
        /// <summary>
        /// Student IDs the server reports as in school today; stays empty when the filter is off or
        /// the request fails or returns an error.
        /// </summary>
        List<long> AlumnosEnColegio;
        bool habilitar;
        /// <summary>
        /// Message filled by App.VerificarHorario and shown when that call reports the pickup
        /// schedule no longer allows this page.
        /// </summary>
        string mensaje;

        /// <summary>
        /// Builds the page, shows a placeholder row at once and loads the real data afterwards;
        /// failures in the load only produce a warning toast.
        /// </summary>
        public Recoger()
        {
            InitializeComponent();

            // Read once here, so changing the setting later does not affect this page until it is
            // built again.
            bFiltrarAlumnosEnColegio = Configuracion.ConfiguracionBSE.FiltrarAlumnosConIngreso.Value;

            FechaDeOperacion = DateTime.Now.Date;

            Title = AppIdioma.RecogerAlumnos;
            // Inicio runs on the UI thread and Entrada then runs off it. Inicio must complete before
            // Entrada, because Entrada fills the views Inicio prepares, and its UI changes are queued
            // to the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Inicio();
                try
                {
                    // Entrada runs on a pool thread; an exception it throws comes back through
                    // this await and is shown as a toast instead of being lost.
                    await Task.Run(async () => await Entrada());
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// On every appearance: warns when offline, restarts the schedule timer, restores the last
        /// chosen tab and re-checks deliveries when the day has changed since the page was built.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!await Utils.HayInternet())
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert(AppIdioma.ErrorConexion, AppIdioma.RequiereInternet, AppIdioma.Entendido);
                    });
                }
                // TimerIni must be true before RevisaHorarios starts the timer, because
                // OnDisappearing set it false and the first tick returns its value.
                TimerIni = true;
                RevisaHorarios();

                // The tab names are stored at App level by onVerPagina, so a page shown again
                // opens on the tab the tutor last chose.
                if (App.stutPestanaActiva.Equals("stAlumnosR"))
                    onVerPagina(btAlumnosR, EventArgs.Empty);
                else if (App.stutPestanaActiva.Equals("btMapa"))
                    onVerPagina(btMapa, EventArgs.Empty);

                // Example: page built at 23:50, shown again at 00:10 the next day; the date moves
                // forward and VerificarEstadoProcesoEntrega asks the server again which students
                // are already delivered.
                if (DateTime.Now.Date > FechaDeOperacion.Date)
                {
                    FechaDeOperacion = DateTime.Now.Date;
                    VerificarEstadoProcesoEntrega(lAlumnos);
                }


            });


            // The XAML bindings read DatosModulo and DatosModuloND from the page itself.
            BindingContext = this;
        }

        /// <summary>
        /// Prepares the UI before data exists: sets localized texts, shows the empty labels,
        /// creates the geo helpers and collections that Entrada and the geolocation methods use,
        /// and fills both lists with one placeholder row.
        /// </summary>
        public async Task Inicio()
        {

            // The two tab pages are looked up by their XAML names; onVerPagina and Entrada switch
            // between them through these fields.
            stPaginaDatos = this.FindByName<StackLayout>("stAlumnosR");
            stPaginaMapa = this.FindByName<StackLayout>("stMapaR");

            lblDisponibles.Text = AppIdioma.Disponibles;
            lblNoDisponibles.Text = AppIdioma.NoDisponibles;
            laActivarTodos.Text = AppIdioma.RecogerTodos;

            btAlumnosR.Text = AppIdioma.Alumnos;
            btMapa.Text = AppIdioma.Mapa;
            
            // Empty labels stay visible and the lists hidden until Entrada knows whether each list
            // has rows.
            lblEmpty1.IsVisible = true;
            lblEmpty2.IsVisible = true;
            ListViewAlumnosR.IsVisible = false;
            ListViewAlumnosNoDisp.IsVisible = false;

            TimerIni = true;
            // These must exist before any position event, since ActualizaUbicacion, TutorEnArea
            // and GeneraPerimetroyGeocercas use them without null checks.
            GeoUtilerias = new Utilerias();
            lPoligono = new List<GeoPunto>();
            GeoMapaR.CustomPins = new List<CustomPin>();
            GpListaPuerta = new Dictionary<string, string>();

            // Both properties point at the same one-row collection until Entrada replaces them
            // with separate collections.
            DatosModulo = RecogerDummy();
            DatosModuloND = DatosModulo;
            ListViewAlumnosR.ItemsSource = DatosModulo;
            ListViewAlumnosNoDisp.ItemsSource = DatosModulo;
            string sNombreCuenta = VariablesGlobales.State.DatosActuales.Persona.Nombre + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno;
            string sNombreColegio = VariablesGlobales.State.DatosActuales.PortalNombre;
        }

        /// <summary>
        /// Loads the tutor's students, splits them into available and unavailable, builds one
        /// delivery process per available student, marks delivered ones from the server and
        /// restores the switch state kept at App level; pantallaLista is set at the very end.
        /// </summary>
        public async Task Entrada()
        {
            AlumnosEnColegio = new List<long>();

            // When the server returns data, the global state is replaced; when it returns null,
            // the list below is built from whatever the global state already held.
            var DatosCuenta = ViewModel.RecogerData.ObtenerAlumnosDeTutor(VariablesGlobales.State.DatosActuales.Persona.Id);

            if (DatosCuenta != null)
            {
                VariablesGlobales.State.DatosActuales.Alumnos = DatosCuenta.Alumnos;
                VariablesGlobales.State.DatosActuales.HorariosSalida = DatosCuenta.HorariosSalida;
                VariablesGlobales.State.DatosActuales.Geocercas = DatosCuenta.Geocercas;
                VariablesGlobales.State.DatosActuales.Puertas = DatosCuenta.Puertas;
            }

            // DatosModulo must be filled here before ObtenPuntosEntrega and the ID loop, which
            // both read it.
            DatosModulo = await DatosCuentaHelper.ListaAlumnosRecoger(VariablesGlobales.State.DatosActuales, VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, false);
            DatosModuloND = new ObservableCollection<AlumnoARecoger>();

            // Door IDs are taken before the split below, so doors of students that later move to
            // the unavailable list are still queried for other tutors.
            ListaPuntosEntrega = await ObtenPuntosEntrega();
            List<long> lAlumnosID = new List<long>();

            // IDs are stored as strings; Distinct drops repeated students, and a non-numeric ID
            // makes Convert.ToInt64 throw out of Entrada, which the constructor turns into a
            // toast.
            foreach (string sAlumnoID in DatosModulo.Select(nd => nd.ID).Distinct())
                lAlumnosID.Add(Convert.ToInt64(sAlumnoID));

            if (lAlumnosID.Count > 0)
            {
                Dictionary<string, object> ParametrosAlumnos = new Dictionary<string, object>();
                ParametrosAlumnos.Add("Portal", VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio);
                ParametrosAlumnos.Add("Fecha", DateTime.Now);
                ParametrosAlumnos.Add("Alumnos", lAlumnosID);

                // Any failure in this request is swallowed, leaving AlumnosEnColegio empty; with
                // the filter on, every student with a visible switch then moves to the unavailable
                // list.
                if (bFiltrarAlumnosEnColegio)
                {
                    try
                    {
                        RecipienteGenerico<List<long>> Resultado = await ServidorRecursos.ObtenAlumnosEnColegio(VariablesGlobales.State.DatosGen.TokenServer, ParametrosAlumnos);
                        if (Resultado.SinError)
                            AlumnosEnColegio = Resultado.Data;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            if (DatosModulo != null)
            {
                // Walks backwards so RemoveAt does not shift entries not yet visited. Example: IDs
                // [5,7,9] with 7 and 9 hidden leave DatosModulo as [5] and DatosModuloND as [9,7],
                // in reverse order.
                for (int pos = DatosModulo.Count - 1; pos >= 0; pos--)
                {
                    if (DatosModulo[pos].SwitchVisible.CompareTo("False") == 0)
                    {
                        DatosModulo[pos].EstadoDescripcion = " ";
                        DatosModuloND.Add(DatosModulo[pos]);
                        DatosModulo.RemoveAt(pos);
                    }
                    else if(bFiltrarAlumnosEnColegio)
                    {
                        // List<long>.Find returns 0 when no ID matches, so comparing with 0 means
                        // the server did not list this student as in school.
                        if (AlumnosEnColegio.Find(x => x == Convert.ToInt64(DatosModulo[pos].ID)).Equals(0))
                        {
                            DatosModulo[pos].EstadoDescripcion = " ";
                            DatosModuloND.Add(DatosModulo[pos]);
                            DatosModulo.RemoveAt(pos);
                        }
                    }
                }
            }

            // All view changes are queued to the main thread because Entrada runs on a pool
            // thread; the lists are shown only when non-empty and the all switch is enabled only
            // when available students exist.
            Device.BeginInvokeOnMainThread(() =>
            {
                lblEmpty1.Text = AppIdioma.NoHayAlumnosD;
                lblEmpty2.Text = AppIdioma.NoHayAlumnosND;
                bool bContieneDatos = Utils.ObservableCollectionNotNullorEmpty(DatosModulo).Result;
                bool bContieneDatosNoDis = Utils.ObservableCollectionNotNullorEmpty(DatosModuloND).Result;

                ActivarTodos.IsEnabled = bContieneDatos;
                lblEmpty1.IsVisible = !bContieneDatos;
                lblEmpty2.IsVisible = !bContieneDatosNoDis;
                ListViewAlumnosR.IsVisible = bContieneDatos;
                ListViewAlumnosNoDisp.IsVisible = bContieneDatosNoDis;
                stPaginaDatos.IsVisible = true;
                stPaginaMapa.IsVisible = false;
                ListViewAlumnosR.ItemsSource = DatosModulo;
                ListViewAlumnosNoDisp.ItemsSource = DatosModuloND;
            });

            // Built after the split, so unavailable students get no process; students whose status
            // is not 0 or 2 get none either, since AlumnoAProcesar returns null for them.
            lAlumnos = new List<ProcesoEntrega>();
            try
            {
                foreach (AlumnoARecoger Alumno in DatosModulo)
                {
                    // "0,0" stands for no known tutor location; ActualizaEstadoAlumno leaves the
                    // distance at 0 when either end is "0,0".
                    ProcesoEntrega Resultado = await AlumnoAProcesar(Alumno, "0,0");
                    if (Resultado != null)
                        lAlumnos.Add(Resultado);
                }
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Error interno On Appearing", ex.Message, "Aceptar");
                    });
                }
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }  

            // Delivered students must be marked before IniDatosGeo restores switches, so a
            // delivered student's switch is already hidden.
            await VerificarEstadoProcesoEntrega(lAlumnos);

            await IniDatosGeo();
            pantallaLista = true;
        }

        protected override void OnDisappearing()
        {
            TimerIni = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// Returns a collection with a single blank student (ID "0", a generic image) so the lists
        /// have a row to render while Entrada loads.
        /// </summary>
        public ObservableCollection<AlumnoARecoger> RecogerDummy()
        {
            ObservableCollection < AlumnoARecoger> lAlumnos = new ObservableCollection<AlumnoARecoger>();

            AlumnoARecoger NuevoAlumno = new AlumnoARecoger(new ResourceAPI.Entidades.AlumnoRecoger
            {
                ID = "0",
                IDGeocerca = "0",
                Matricula = "",
                NombreCompleto = "",
                Status = 0,
                IDHorario = "0",
                IDPuerta = "0",
                Foto = "cuentas.png"

            }, null, null, null, "");

            lAlumnos.Add(NuevoAlumno);

            return lAlumnos;
        }

        /// <summary>
        /// Restores the all switch and each student's switch from the App-level lists kept across
        /// page instances, reuses saved map pins and asks for the always-on location permission.
        /// </summary>
        public async Task IniDatosGeo()
        {
            try
            {
                // App.RecogerATodos is written by Activar_todos, so this brings back the all
                // switch as it was when the page was last used.
                ActivarTodos.IsToggled = App.RecogerATodos;
                // Each saved student is matched by ID in the new DatosModulo and gets back its
                // switch, status and description. A saved student no longer available, or matched
                // twice, makes Single throw, which produces only a toast for that entry.
                if (App.lAlumnosActivados.Count > 0)
                {
                    for (int Posicion = App.lAlumnosActivados.Count - 1; Posicion >= 0; Posicion--)
                    {
                        try
                        {
                            AlumnoARecoger unAlumno = DatosModulo.Single(x => x.ID == App.lAlumnosActivados[Posicion].ID);
                            if (unAlumno != null)
                            {
                                unAlumno.SwitchActivado = true;
                                unAlumno.Status = App.lAlumnosActivados[Posicion].Status;
                                unAlumno.EstadoDescripcion = EstadoDescripcion(unAlumno.Status);
                            }
                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                        }
                    }
                }
                else
                {
                    // With nothing saved, every available student starts with the switch off.
                    foreach (AlumnoARecoger Alumno in DatosModulo)
                        Alumno.SwitchActivado = false;

                }

                // Pins saved by ActualizaUbicacion are shown at once instead of waiting for the
                // first position event.
                if (App.PinesMemoria.Count > 0)
                {
                    GeoMapaR.CustomPins = App.PinesMemoria;
                }

                // Queued rather than awaited, so Entrada can set pantallaLista without waiting for
                // the permission dialog.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Y C A R G A M O S   L A   U B I C A C I O N
                    await Permisos.CheckPermissionLocationAlways();
                });

            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Error interno al recuperar activos", ex.Message, "Aceptar");
                    });
                }
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }
        }

        /// <summary>
        /// Makes lAlumnos follow DatosModulo after the timer moved students: first removes
        /// processes of students no longer available, then adds one for each new student. Example:
        /// lAlumnos [5,7] and DatosModulo [5,9] become [5,9] when 9 has status 0 or 2.
        /// </summary>
        public async void ActualizaListaAlumnos()
        {
            try
            {
                for (int pos = lAlumnos.Count - 1; pos >= 0; pos--)
                    if (!DatosModulo.Any(x => x.ID == lAlumnos[pos].Alumno.ToString()))
                        lAlumnos.RemoveAt(pos);

                foreach (AlumnoARecoger unAlumno in DatosModulo)
                {
                    if (!lAlumnos.Any(x => x.Alumno.ToString() == unAlumno.ID))
                    {
                        ProcesoEntrega Resultado = await AlumnoAProcesar(unAlumno, "0,0"); 
                        if (Resultado != null)
                            lAlumnos.Add(Resultado);
                    }
                }

            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }
        }
      
        // U T I L E R I A S

        private async Task<ProcesoEntrega> AlumnoAProcesar(AlumnoARecoger al, string Ubicacion)
        {
            try
            {
                // Only statuses 0 and 2 produce a process; any other status falls through to
                // return null, and callers skip null. The helper is blocked on with .Result and
                // its first element is taken, so an empty result throws and ends in the catch,
                // which also returns null.
                if ((al.Status == 0 || al.Status == 2))
                {
                    double ditanciaPuertaTutor = -1;

                    // Obtenemos el elemento a guardar
                    List<ProcesoEntrega> Resultado = DatosCuentaHelper.ObtenUnProcesoEntrega(
                       VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                       VariablesGlobales.State.DatosGen.TokenServer.Payload.sub,
                       al, Ubicacion, ditanciaPuertaTutor).Result;

                    // The tutor distance is passed as -1 because no distance to the door is known
                    // yet.
                    return Resultado[0];
                }
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Alumno Procesars", ex.Message, "Aceptar");

                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }
            return null;
        }
        
        /// <summary>
        /// Leaving with the back button stops geolocation: the shared PositionChanged handler
        /// stored on App is detached, listening stops and the map stops drawing, so position events
        /// stop reaching this page once it is gone.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (CrossGeolocator.Current.IsListening)
            {
                if (App.RecogerPositionEventHandler != null)
                {
                    CrossGeolocator.Current.PositionChanged -= App.RecogerPositionEventHandler;
                    App.RecogerPositionEventHandler = null;
                }
                CrossGeolocator.Current.PositionError -= CrossGeolocator_Current_PositionError;
                // Not awaited; the flags are reset right away and navigation continues through the
                // base call.
                CrossGeolocator.Current.StopListeningAsync();
                bLocalizacioActivada = false;
                bDibujaPin = false;
                stPaginaMapa.IsVisible = false;
                Device.BeginInvokeOnMainThread(() =>
                {

                    GeoMapaR.PintaMapa = false;
                });
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Setting the property raises PropertyChanged so bindings pick up a new collection; adding
        /// or removing rows is signalled by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<AlumnoARecoger> DatosModulo
        {
            get { return _DatosModulo; }
            set { _DatosModulo = value; OnPropertyChanged("DatosModulo"); }
        }
        
        public ObservableCollection<AlumnoARecoger> DatosModuloND
        {
            get { return _DatosModuloND; }
            set { _DatosModuloND = value; OnPropertyChanged("DatosModuloND"); }
        }

        /// <summary>
        /// Moves students between the lists by schedule in three main-thread actions queued in
        /// order: out-of-schedule students leave, in-schedule students return, then visibility and
        /// lAlumnos are refreshed. The method returns once they are queued, before the lists
        /// change.
        /// </summary>
        public async Task AlumnosEnHorario()
        {
            try
            {

                // A student whose switch is on stays in the available list even outside the
                // schedule, so a pickup in progress is not interrupted.
                Device.BeginInvokeOnMainThread(() =>
                {

                    if (DatosModulo != null)
                    {
                        for (int pos = DatosModulo.Count - 1; pos >= 0; pos--)
                        {
                            if (!DatosModulo[pos].DentroDeHorario() && !DatosModulo[pos].SwitchActivado)
                            {
                                DatosModulo[pos].EstadoDescripcion = " ";
                                DatosModulo[pos].SwitchActivado = false;
                                DatosModulo[pos].SwitchVisible = "False";

                                if (App.lAlumnosActivados.Count > 0)
                                {
                                    // The student also leaves the App-level activated list;
                                    // IndexOf matches by object equality, so only the same
                                    // instance stored there is removed.
                                    int nInd = App.lAlumnosActivados.IndexOf(DatosModulo[pos]);
                                    if (nInd > -1)
                                        App.lAlumnosActivados.RemoveAt(nInd);
                                }

                                DatosModuloND.Add(DatosModulo[pos]);
                                DatosModulo.RemoveAt(pos);
                                ListViewAlumnosR.ItemsSource = DatosModulo;
                            }
                        }
                    }

                });

                // Ahora "añadimos a la lista de arriba los alumnos dentro de horario
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (DatosModulo != null)
                    {
                        for (int pos = DatosModuloND.Count - 1; pos >= 0; pos--)
                        {
                            if (DatosModuloND[pos].DentroDeHorario())
                            {
                                // Find returns the ID itself when the server listed the student
                                // and 0 otherwise, so the student returns only if in school, or
                                // always when the filter is off; the student comes back waiting,
                                // switched off and with a visible switch.
                                if (AlumnosEnColegio.Find(x => x == Convert.ToInt64(DatosModuloND[pos].ID)).Equals(Convert.ToInt64(DatosModuloND[pos].ID)) || !bFiltrarAlumnosEnColegio)
                                {
                                    DatosModuloND[pos].Status = 0;
                                    DatosModuloND[pos].EstadoDescripcion = AppIdioma.EnEspera;
                                    DatosModuloND[pos].SwitchActivado = false;
                                    DatosModuloND[pos].SwitchVisible = "True";
                                    DatosModulo.Add(DatosModuloND[pos]);
                                    DatosModuloND.RemoveAt(pos);

                                    ListViewAlumnosNoDisp.ItemsSource = DatosModuloND;
                                }
                            }
                        }
                    }
                });


                // Queued last, so the counts reflect both moves; ActualizaListaAlumnos then adds
                // or drops processes for the students that moved.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ListViewAlumnosR.IsVisible = DatosModulo.Count > 0;
                    ListViewAlumnosNoDisp.IsVisible = DatosModuloND.Count > 0;
                    ActivarTodos.IsEnabled = DatosModulo.Count > 0;
                    lblEmpty1.IsVisible = DatosModulo.Count == 0;
                    lblEmpty2.IsVisible = DatosModuloND.Count == 0;

                    ActualizaListaAlumnos();
                });

            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno en Alumnos Horario", ex.Message, "Aceptar");
            }

            
        }

        /// <summary>
        /// Starts a timer that fires every 60 seconds on the main thread. Each tick first lets
        /// App.VerificarHorario end the page with a message, then rearranges the lists while
        /// upDisponibles blocks status updates. The callback's return value keeps the timer running
        /// until TimerIni becomes false.
        /// </summary>
        public async void RevisaHorarios()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(60000), () =>
            {
                this.upDisponibles = true;

                // When the schedule check reports a message, the tutor sees it and is sent to the
                // welcome page; clearing TimerIni makes a later tick return false and stop the
                // timer.
                if (App.VerificarHorario(out this.mensaje))
                {
                    Device.BeginInvokeOnMainThread(async () => {
                        TimerIni = false;
                        await DisplayAlert("Atención", mensaje, "Entendido");
                        await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
                        return;
                    });
                }

                // AlumnosEnHorario is waited on so upDisponibles covers the call; the list moves
                // themselves are queued actions that run after this callback.
                if (TimerIni) {
                    AlumnosEnHorario().Wait();

                    Task.Delay(5000);
                }
                upDisponibles = false;
                return TimerIni;

            });
        }

        /// <summary>
        /// Starts or stops geolocation after a switch changes. A visible student with the switch on
        /// starts listening; with none left it detaches handlers, disables the map tab and stops
        /// the listener. Before that, when device GPS is off, the tutor is offered the GPS
        /// settings, and refusing turns the switch back off.
        /// </summary>
        private async void getGeolocalizacion(object sender, EventArgs e)
        {
            try
            {
                // Geolocation already running and a switch turned on: nothing more is needed.
                if (bLocalizacioActivada && ((Switch)sender).IsToggled)
                    return;

                if (!Device.RuntimePlatform.Equals("UWP"))
                {
                    // IniGPS with the main menu reports whether GPS can be used; when it reports
                    // false, the prompt is shown once per activation, tracked by activoGPS.
                    // Refusing turns the all switch off if it is on, otherwise the switch that
                    // raised the event.
                    var IniGPS = DependencyService.Get<BrataLio.Core.Interfaces.IActivarGPS>().IniGPS(BrataLio.Core.Menus.Principal);
                    if (!IniGPS && !activoGPS && ((Switch)sender).IsToggled)
                    {
                        activoGPS = true;
                        if (await DisplayAlert(AppIdioma.Atencion, AppIdioma.ParaContinuarUbicacion, AppIdioma.Aceptar, AppIdioma.Cancelar))
                        {
                            DependencyService.Get<BrataLio.Core.Interfaces.IActivarGPS>().IniGPS(BrataLio.Core.Menus.GoogleMaps);

                        }
                        else if (ActivarTodos.IsToggled)
                        {
                            ActivarTodos.IsToggled = false;
                        }
                        else
                            ((Switch)sender).IsToggled = false;
                        
                    }
                }

                // DesactivarGeolocalizacion returns true when no visible student is switched on;
                // example: the only switched-on student was delivered, so its switch is hidden and
                // listening stops here.
                if (await DesactivarGeolocalizacion())
                {
                    if (App.RecogerPositionEventHandler != null)
                    {
                        CrossGeolocator.Current.PositionChanged -= App.RecogerPositionEventHandler;
                        App.RecogerPositionEventHandler = null;
                    }
                    CrossGeolocator.Current.PositionError -= CrossGeolocator_Current_PositionError;
                    btMapa.IsEnabled = false;
                    GeoMapaR.IsVisible = false;
                    GeoMapaR.PintaMapa = false;
                    ejecutandoGeo = false;
                    activoGPS = false;

                    if (CrossGeolocator.Current.IsListening)
                    {                      
                        await CrossGeolocator.Current.StopListeningAsync();
                        bLocalizacioActivada = false;
                    }
                }
                else
                {
                    btMapa.IsEnabled = true;
                    GeoMapaR.IsVisible = true;

                    // The handler is stored on App so OnBackButtonPressed, or a later instance of
                    // this page, can detach it. Geofences and door pins are built before listening
                    // starts, so GpListaPuerta is ready when the first position arrives.
                    if (!ejecutandoGeo)
                    {
                        ejecutandoGeo = true;
                        App.RecogerPositionEventHandler = CrossGeolocator_Current_PositionChanged;
                        CrossGeolocator.Current.PositionChanged += App.RecogerPositionEventHandler;
                        CrossGeolocator.Current.PositionError += CrossGeolocator_Current_PositionError;
                        await GeneraPerimetroyGeocercas();

                        if (!CrossGeolocator.Current.IsListening)
                        {
                            var tspan = System.TimeSpan.FromTicks(10000);
                            // Requests updates at least every 3 seconds or every 1 metre,
                            // including in the background; WhenAll over one task yields a
                            // one-element array holding the start result.
                            bool[] t = await Task.WhenAll(new Task<bool>[] { CrossGeolocator.Current.StartListeningAsync(System.TimeSpan.FromSeconds(3), 1.0, false, new ListenerSettings
                            {
                                ActivityType = ActivityType.AutomotiveNavigation,
                                AllowBackgroundUpdates = true,
                                DeferLocationUpdates = false,
                                ListenForSignificantChanges = false,
                                PauseLocationUpdatesAutomatically = false,
                                DeferralDistanceMeters = 1,
                                DeferralTime = System.TimeSpan.FromSeconds(1),

                            })});
                            if (t != null && t[0])
                            {
                                bLocalizacioActivada = true;
                                // Only a successful start marks geolocation as active and sets the
                                // desired accuracy to 500.
                                CrossGeolocator.Current.DesiredAccuracy = 500;
                            }
                        }




                    }


                }

            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Activar geolocalizacion", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }
        }

        private void CrossGeolocator_Current_PositionError(object sender, PositionErrorEventArgs e)
        {

        }

        /// <summary>
        /// Handles each GPS fix: skips it when offline, while the previous fix is still being
        /// processed or while a cancel runs; otherwise stores the coordinates on App, centres the
        /// map, redraws pins and lets VerificarAlumnosDeshechos turn the position into statuses.
        /// </summary>
        public async void CrossGeolocator_Current_PositionChanged(object sender, PositionEventArgs e)
        {
            try
            {
                if (!await Utils.HayInternet())
                {
                    await MErrorConexion();
                    return;
                }
                // Position events are dropped rather than queued while bUbicandoAlu is set, so
                // only one status pass runs at a time.
                if (bUbicandoAlu)
                    return;

                if (bCancelandoRecoger)
                    return;

                Plugin.Geolocator.Abstractions.Position position = e.Position;

                // Stored on App because the cancel methods, the map-tab timer and
                // VerificarAlumnosDeshechos read the last position from there.
                App.dLatitud = position.Latitude;
                App.dLongitud = position.Longitude;

                // A latitude or longitude of exactly 0 is treated as no fix yet and ignored.
                if (App.dLatitud == 0 || App.dLongitud == 0)
                    return;

                Device.BeginInvokeOnMainThread(() =>
                {
                    GeoMapaR.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(App.dLatitud, App.dLongitud), Distance.FromMeters(200)));
                });

                // The tutor's pin is created once; later fixes only move it in ActualizaUbicacion.
                // OnBackButtonPressed clears bDibujaPin so the next fix creates it again.
                if (!bDibujaPin)
                {
                    bDibujaPin = true;

                    pUbicacion = null;
                    pUbicacion = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Position(App.dLatitud, App.dLongitud),
                        Label = "Mi ubicación",
                        Id = "MiAuto",
                        Url = "",
                        Address = "Posicion actual"
                    };


                }

                // Pins are redrawn before the flag below is set, so ActualizaEstadoAlumno still
                // ignores calls until VerificarAlumnosDeshechos begins.
                await ActualizaUbicacion(App.dLatitud, App.dLongitud);

                // Must be set before VerificarAlumnosDeshechos, because ActualizaEstadoAlumno
                // returns at once unless it is set; VerificarAlumnosDeshechos clears it at its
                // end, and the catch below clears it on failure.
                bUbicandoAlu = true;
                // aqui revisamos si alguno esta por terminar la geocerca, on si alguno esta activo 
                await VerificarAlumnosDeshechos();

            }
            catch (Exception ex)
            {
                bUbicandoAlu = false;
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno en Position", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds all pins for the new position: the tutor's pin, one pin per door from
        /// GpListaPuerta, then one pin per other tutor in a perimeter. CustomPins and
        /// App.PinesMemoria are kept identical, so a later page instance can show the same pins.
        /// </summary>
        public async Task ActualizaUbicacion(double latitud, double longitud)
        {
            if (pUbicacion == null)
                return;

            try
            {
                pUbicacion.Position = new Position(latitud, longitud);
                // The standard Pins collection is used on every platform but UWP; CustomPins is
                // filled on all platforms.
                if (Device.RuntimePlatform != "UWP")
                {
                    GeoMapaR.Pins.Clear();
                    GeoMapaR.Pins.Add(pUbicacion);
                }

                // Everything is cleared and re-added on each fix, so pins of doors or tutors no
                // longer reported disappear.
                GeoMapaR.CustomPins.Clear();
                App.PinesMemoria.Clear();
                GeoMapaR.CustomPins.Add(pUbicacion);
                App.PinesMemoria.Add(pUbicacion);
                // DIBUJAMOS LAS PUERTAS
                foreach (KeyValuePair<string, string> Puerta in GpListaPuerta)
                {
                    // The door location string is parsed into a point; its dictionary key, the
                    // door description, becomes the pin's Id and Address.
                    GpPuerta = null;
                    GpPuerta = GeoUtilerias.CadenaGeoPunto(Puerta.Value.ToString());
                    GeoPunto MiPunto = GeoUtilerias.CadenaGeoPunto(Puerta.Value.ToString());


                    pUbicacion2 = null;
                    pUbicacion2 = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Position(MiPunto.Latitud, MiPunto.Longitud),
                        Label = "Punto de entrega",
                        Id = Puerta.Key.ToString(),
                        Url = "",
                        Address = Puerta.Key.ToString()
                    };

                    if (Device.RuntimePlatform != "UWP")
                    {
                        GeoMapaR.Pins.Add(pUbicacion2);
                    }

                    GeoMapaR.CustomPins.Add(pUbicacion2);
                    App.PinesMemoria.Add(pUbicacion2);
                }

                // Generamos la lista de tutores en la puerta
                await ObtenTutoresPerimetro(ListaPuntosEntrega);


            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Actualiza Ubicacion", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }

        }

        /// <summary>
        /// Returns the distinct door IDs of the available students in first-seen order; nothing in
        /// it is awaited, so it finishes synchronously.
        /// </summary>
        public async Task<List<string>> ObtenPuntosEntrega()
        {
            List<string> lPuertasEntrega = new List<string>();

            var lsID = from nd in DatosModulo select nd.IDPuerta;
            if (lsID != null)
            {
                foreach (var id in lsID.Distinct())
                {
                    lPuertasEntrega.Add(id);
                }
            }
            return lPuertasEntrega;
        }

        /// <summary>
        /// For each door ID, asks the server which processes are in the EnPerimetro state today and
        /// draws other tutors' positions as "Persona" pins. Only the first door whose request
        /// succeeds is drawn, because the method returns after it. Example: doors [A,B] with A
        /// failing draws B's tutors; with A succeeding, B is never asked.
        /// </summary>
        public async Task ObtenTutoresPerimetro(List<string> Puertas)
        {
            try
            {
                string sColegio = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;

                for (int pos = 0; pos < Puertas.Count; pos++)
                {
                    string sPuertaID = Puertas[pos];

                    // The door's time zone comes from the first available student using that door;
                    // it stays empty when none does.
                    string sZonaHoraria = "";
                    AlumnoARecoger unDato = DatosModulo.FirstOrDefault(dx => dx.IDPuerta == sPuertaID);
                    if (unDato != null)
                        sZonaHoraria = unDato.MiGeocerca.ZonaHoraria;

                    // Only processes in the EnPerimetro state are requested, for today's date.
                    Dictionary<string, object> oParams = await BrataLio.Core.DatosCuentaHelper.ObtenParametrosAlumnosAEntregar(
                        sColegio,
                        sPuertaID,
                        DateTime.Now.Date,
                        new int[] { (int)ProcesoEntregaStatus.EnPerimetro },
                        sZonaHoraria
                        );

                    RecipienteGenerico<List<ProcesoEntrega>> Resultado = await ServidorRecursos.ObtenAlumnosAEntregar(VariablesGlobales.State.DatosGen.TokenServer, oParams);
                    if (Resultado.SinError)
                    {
                        ListaTutorPerimetro = Resultado.Data;
                        long IdTut = Int64.Parse(VariablesGlobales.State.DatosActuales.Persona.Id);
                        // Entries of the tutor using the app are removed so the tutor's own
                        // position is not drawn twice.
                        List<ProcesoEntrega> versienteResult = ListaTutorPerimetro.FindAll(d => d.Tutor == IdTut);
                        if (versienteResult != null)
                        {
                            foreach (ProcesoEntrega item in versienteResult)
                            {
                                int i = ListaTutorPerimetro.IndexOf(item);
                                ListaTutorPerimetro.RemoveAt(i);
                            }

                        }
                        int iPos = 0;
                        // One pin per distinct position string, so several students picked up by
                        // the same tutor at the same place give a single pin.
                        foreach (string Posicion in ListaTutorPerimetro.Select(nd => nd.TutorPosicion).Distinct())
                        {
                            iPos += 1;
                            var id = Posicion;
                            GeoPunto MiPunto = GeoUtilerias.CadenaGeoPunto(id);

                            CustomPin PuertasDeSalidaPin = new CustomPin
                            {
                                Type = PinType.Place,
                                Position = new Position(MiPunto.Latitud, MiPunto.Longitud),
                                Label = "Persona",
                                Id = "Persona",
                                Url = "",
                                Address = Posicion
                            };
                            if (Device.RuntimePlatform != "UWP")
                            {
                                GeoMapaR.Pins.Add(PuertasDeSalidaPin);
                            }

                            GeoMapaR.CustomPins.Add(PuertasDeSalidaPin);
                            App.PinesMemoria.Add(PuertasDeSalidaPin);
                        }
                        return;
                    }
                    else
                    {
                        if (VariablesGlobales.mostrarBanderas)
                            await DisplayAlert("Error Web service Tutores perimetro", Resultado.Mensaje, "Aceptar");
                    }
                }
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Tutores perimetro", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }

        }

        /// <summary>
        /// Maps a student status to its display text: 0 waiting, 1 started, 2 on screen, 3
        /// delivered; any other value, for example 4 or -1, shows as cancelled.
        /// </summary>
        public string EstadoDescripcion(int status)
        {
            switch (status)
            {
                case 0:
                    return AppIdioma.EnEspera;
                case 1:
                    return "Iniciado";
                case 2:
                    return AppIdioma.EnPantalla;
                case 3:
                    return AppIdioma.Entregado;
                default:
                    return AppIdioma.Cancelado;
            }

        }

        /// <summary>
        /// Changes only the local process at Posicion in lAlumnos; the server sees it when
        /// ActualizaProcesoEntrega sends lAlumnos. It acts only during a position pass, outside a
        /// timer tick and with an index inside the list, so an index of -1 from a failed FindIndex
        /// is ignored.
        /// </summary>
        public async Task ActualizaEstadoAlumno(int Posicion, ProcesoEntregaStatus Estado, string Ubicacion, string puntoEntrega)
        {
            if (!bUbicandoAlu)
                return;

            if (upDisponibles)
                return;

            if (Posicion == -1)
                return;

            if (lAlumnos.Count == 0 || lAlumnos.Count - 1 < Posicion)
                return;
            
            try
            {
                // A delivered process is final here: its status, position and distance are not
                // touched again.
                if (lAlumnos[Posicion].Status != (short)ProcesoEntregaStatus.Entregado)
                {
                    lAlumnos[Posicion].Status = (short)Estado;
                    lAlumnos[Posicion].TutorPosicion = Ubicacion;
                    double distancia = 0;
                    // Distance is computed only when both the tutor and the door have a real
                    // location; either one being "0,0" leaves it at 0.
                    if (!(Ubicacion.Equals("0,0") || puntoEntrega.Equals("0,0")))
                    {
                        distancia =  await ObtenDistancia(Ubicacion, puntoEntrega);
                    }
                    
                    // Truncated to an integer; example: 37.8 is stored as 37.
                    lAlumnos[Posicion].TutorDistancia = (int)distancia;
                    
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Splits both location strings into latitude and longitude, parses them with the invariant
        /// culture so a dot is the decimal separator, and passes them to CalculaDistancia. A string
        /// that splits into fewer than two parts leaves that end at 0,0.
        /// </summary>
        private async Task<double> ObtenDistancia(string ubicacion, string ubicacionpuerta)
        {
            string[] Puerta = GeoUtilerias.Cadena2LatitudLongitud(ubicacionpuerta);
            string[] Origen = GeoUtilerias.Cadena2LatitudLongitud(ubicacion);
            double nLatOrigen = 0;
            double nLongOrigen = 0;
            double nLatDestino = 0;
            double nLongDestino = 0;

            if (Origen.Length > 1)
            {
                nLatOrigen = Convert.ToDouble(Origen[0], CultureInfo.InvariantCulture);
                nLongOrigen = Convert.ToDouble(Origen[1], CultureInfo.InvariantCulture);
            }

            if (Puerta.Length > 1)
            {
                nLatDestino = Convert.ToDouble(Puerta[0], CultureInfo.InvariantCulture);
                nLongDestino = Convert.ToDouble(Puerta[1], CultureInfo.InvariantCulture);
            }

            return GeoUtilerias.CalculaDistancia(nLatOrigen, nLongOrigen, nLatDestino, nLongDestino);
        }


        /// <summary>
        /// Sends the processes of switched-on available students to the server and applies the
        /// returned statuses to lAlumnos, DatosModulo and the App-level activated list. It skips
        /// the whole pass during a cancel or a timer tick. A 401 message ends after the toast; any
        /// other error while offline returns to the root page.
        /// </summary>
        public async Task ActualizaProcesoEntrega(List<ProcesoEntrega> lParametros)
        {

            try
            {
                if (bCancelandoTodos)
                    return;

                if (upDisponibles)
                    return;

                if (bCancelandoRecoger)
                    return;

                // lParams keeps only processes whose student name matches an available student
                // with the switch on, each name at most once; students are matched by
                // NombreCompleto here, not by ID.
                List<ProcesoEntrega> lParams = new List<ProcesoEntrega>();
                // Obtenemos los alumnos a actualizar
                if (await Utils.ListNotNullorEmpty(lParametros))
                {
                    foreach (ProcesoEntrega item in lParametros)
                    {
                        if (DatosModulo.ToList().FindIndex(x => x.NombreCompleto == item.AlumnoNombre) != -1) // existe en la lista
                        {
                            for (int i = 0; i < DatosModulo.Count; i++)
                            {
                                if (lParams.Find(x => x.AlumnoNombre == DatosModulo[i].NombreCompleto) == null)
                                {
                                    var z = DatosModulo.ToList().Find(x => x.NombreCompleto == item.AlumnoNombre);
                                    if (z != null && z.SwitchActivado == true)
                                        if (lParams.FindIndex(x => x.AlumnoNombre == item.AlumnoNombre) == -1)
                                            lParams.Add(item);
                                }
                            }
                        }
                    }


                    if (await Utils.ListNotNullorEmpty(lParams))
                    {
                        foreach (ProcesoEntrega unAlumno in lParams)
                        {
                            for (int pos = 0; pos < DatosModulo.Count; pos++)
                            {
                                if (Convert.ToInt64(DatosModulo[pos].ID) == unAlumno.Alumno)
                                {
                                    // A process the server reports delivered, with no Entrgo
                                    // value, whose student still shows "Entregado" is set back to
                                    // EnPerimetro locally and in the outgoing process before
                                    // sending.
                                    if (unAlumno.Entrgo == null)
                                    {
                                        if ((unAlumno.Status == (short)ProcesoEntregaStatus.Entregado) && DatosModulo[pos].EstadoDescripcion == "Entregado")
                                        {
                                            DatosModulo[pos].Status = (int)StatusEntegaAStatusAlumno((short)ProcesoEntregaStatus.EnPerimetro);
                                            DatosModulo[pos].EstadoDescripcion = EstadoDescripcion(DatosModulo[pos].Status);
                                            DatosModulo[pos].SwitchVisible = "True";
                                            unAlumno.Status = (short)ProcesoEntregaStatus.EnPerimetro;
                                        }
                                    }
                                }
                            }
                        }


                        // The server replies with the stored processes; their statuses become the
                        // new truth for lAlumnos and the student rows.
                        RecipienteGenerico<List<ProcesoEntrega>> Resultado = await ServidorRecursos.ActualizaProcesoEntregaAsync(lParams, VariablesGlobales.State.DatosGen.TokenServer);
                        if (Resultado.SinError)
                        {

                            foreach (ProcesoEntrega unAlumnoRetornado in Resultado.Data)
                            {
                                ProcesoEntrega unElemento = lAlumnos.Find(x => x.Alumno == unAlumnoRetornado.Alumno);
                                if (unElemento != null)
                                    unElemento.Status = (short)unAlumnoRetornado.Status;

                                try
                                {
                                    // Single throws when the returned student is not in
                                    // DatosModulo; the catch turns that into a toast and the loop
                                    // continues with the next student.
                                    AlumnoARecoger unDato = DatosModulo.Single(x => x.ID == unAlumnoRetornado.Alumno.ToString());
                                    if (unDato != null)
                                    {
                                        unDato.ProcesoIniciado = true;
                                        unDato.Status = (int)StatusEntegaAStatusAlumno((short)unAlumnoRetornado.Status);
                                        unDato.EstadoDescripcion = EstadoDescripcion(unDato.Status);

                                        if (unDato.EstadoDescripcion == AppIdioma.Entregado)
                                        {
                                            unDato.SwitchVisible = "False";
                                        }

                                        // Mirrors the new status into App.lAlumnosActivados so a
                                        // later page instance restores it; a student missing there
                                        // makes Single throw into the same per-student catch.
                                        await ActulizaEstadoActivo(unDato);

                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (VariablesGlobales.mostrarBanderas)
                                        await DisplayAlert("Error interno en Actualiza Entrega", ex.Message, "Aceptar");
                                    UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                                }
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.Toast(Resultado.Mensaje);

                            if (Resultado.Mensaje.Contains("401"))
                            {
                                return;
                            }

                            // Any other error while offline sends the tutor back to the root page
                            // and clears the saved previous-page choice.
                            if (!await Utils.HayInternet())
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Configuracion.PaginaAnteriorEscogida = "";
                                    Navigation.PopToRootAsync();
                                });
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Proceso Entrega", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }

        }

        /// <summary>
        /// Cancels one student's pickup by sending a process with the Cancelado status and the
        /// current location, then resets the row: switch off, no process started, local status
        /// Cancelado. It returns false when the server reports an error or anything throws, and
        /// Switch_Toggled then turns the switch back on.
        /// </summary>
        private async Task<bool> CancelarProcesoEntrega(AlumnoARecoger Cancelacion)
        {
            try
            { 
                // During a timer tick nothing is sent and true is returned, so the caller treats
                // the cancel as done.
                if (upDisponibles)
                    return true;

                // Built with the current culture's number format and a comma plus space between
                // latitude and longitude.
                string UbicacionCurrent = App.dLatitud.ToString() + ", " + App.dLongitud.ToString(); ;
                var PCancelacion = DatosCuentaHelper.ObtenUnProcesoEntrega(
                    VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                    VariablesGlobales.State.DatosGen.TokenServer.Payload.sub,
                    Cancelacion, UbicacionCurrent, -1).Result;

                if (await Utils.ListNotNullorEmpty(PCancelacion))
                {
                    // Only the first process is sent; its status is forced to Cancelado whatever
                    // the helper produced.
                    PCancelacion[0].Status = (short)ProcesoEntregaStatus.Cancelado;

                    RecipienteGenerico<List<ProcesoEntrega>> Resultado = await ServidorRecursos.ActualizaProcesoEntregaAsync(PCancelacion, VariablesGlobales.State.DatosGen.TokenServer);
                    if (Resultado.SinError)
                    {

                        foreach (ProcesoEntrega unAlumnoRetornado in Resultado.Data)
                        {
                            ProcesoEntrega unElemento = lAlumnos.Find(x => x.Alumno == unAlumnoRetornado.Alumno);
                            if (unElemento != null)
                                unElemento.Status = (short)unAlumnoRetornado.Status;

                            try
                            {
                                AlumnoARecoger unDato = DatosModulo.Single(x => x.ID == unAlumnoRetornado.Alumno.ToString());
                                if (unDato != null)
                                {
                                    // The description is taken from the server's status before
                                    // Status is overwritten with Cancelado, so the text and the
                                    // stored status can differ.
                                    unDato.Status = (int)StatusEntegaAStatusAlumno((short)unAlumnoRetornado.Status);
                                    unDato.EstadoDescripcion = EstadoDescripcion(unDato.Status);
                                    unDato.ProcesoIniciado = false;
                                    unDato.SwitchActivado = false;
                                    unDato.Status = (int)EstadoAlumnoARecoger.Cancelado;

                                    if (unDato.EstadoDescripcion == AppIdioma.Entregado)
                                    {
                                        unDato.SwitchVisible = "False";
                                    }

                                }
                            }
                            catch (Exception ex)
                            {

                                if (VariablesGlobales.mostrarBanderas)
                                    await DisplayAlert("Proceso resultado Cancelar Entrega", ex.Message, "Aceptar");
                                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                                return false;
                            }

                        }
                    }
                    else
                    {
                        if (VariablesGlobales.mostrarBanderas)
                            await DisplayAlert("Error web service Cancelar Entrega", Resultado.Mensaje, "Aceptar");
                        await MErrorCancelar();
                        return false;
                    }

                    return true;
                }


                // An empty process list counts as success, leaving the row unchanged.
                return true;
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Cancelar Entrega", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends one process per available student with the current location, as
        /// ObtenListaProcesoEntrega builds them, and resets every returned row to switch off and
        /// Cancelado. bCancelandoTodos, set by Activar_todos, is cleared on every path after the
        /// two early returns.
        /// </summary>
        private async Task<bool> CancelarTodosProcesoEntrega()
        {
            try
            {
                if (upDisponibles)
                    return true;

                if (bCancelandoRecoger)
                    return true;

                string UbicacionCurrent = App.dLatitud.ToString() + ", " + App.dLongitud.ToString(); ;
                // The helper's task is blocked on with .Result rather than awaited.
                List<ProcesoEntrega> PCancelacion = DatosCuentaHelper.ObtenListaProcesoEntrega(
                    VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                    VariablesGlobales.State.DatosGen.TokenServer.Payload.sub,
                    DatosModulo, UbicacionCurrent, -1).Result;

                foreach (AlumnoARecoger unDato in DatosModulo)
                {

                }

                if (await Utils.ListNotNullorEmpty(PCancelacion))
                {

                    // Unlike the single cancel, the statuses are sent as the helper set them; the
                    // rows are still marked Cancelado locally after the reply.
                    RecipienteGenerico<List<ProcesoEntrega>> Resultado = await ServidorRecursos.ActualizaProcesoEntregaAsync(PCancelacion, VariablesGlobales.State.DatosGen.TokenServer);
                    if (Resultado.SinError)
                    {

                        foreach (ProcesoEntrega unAlumnoRetornado in Resultado.Data)
                        {
                            ProcesoEntrega unElemento = lAlumnos.Find(x => x.Alumno == unAlumnoRetornado.Alumno);
                            if (unElemento != null)
                                unElemento.Status = (short)unAlumnoRetornado.Status;

                            try
                            {
                                AlumnoARecoger unDato = DatosModulo.Single(x => x.ID == unAlumnoRetornado.Alumno.ToString());
                                if (unDato != null)
                                {

                                    unDato.Status = (int)StatusEntegaAStatusAlumno((short)unAlumnoRetornado.Status);
                                    unDato.EstadoDescripcion = EstadoDescripcion(unDato.Status);
                                    unDato.ProcesoIniciado = false;
                                    unDato.SwitchActivado = false;
                                    unDato.Status = (int)EstadoAlumnoARecoger.Cancelado;
                                    if (unDato.EstadoDescripcion == AppIdioma.Entregado)
                                    {
                                        unDato.SwitchVisible = "False";
                                    }


                                }
                            }
                            catch (Exception ex)
                            {

                                if (VariablesGlobales.mostrarBanderas)
                                    await DisplayAlert("Proceso resultado Cancelar Entrega", ex.Message, "Aceptar");
                                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                                bCancelandoTodos = false;
                                return false;
                            }

                        }
                    }
                    else
                    {
                        if (VariablesGlobales.mostrarBanderas)
                            await DisplayAlert("Error web service Cancelar Entrega", Resultado.Mensaje, "Aceptar");
                        await MErrorCancelar();
                        bCancelandoTodos = false;
                        return false;
                    }

                    bCancelandoTodos = false;
                    return true;
                }
                bCancelandoTodos = false;
                return true;
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Cancelar Entrega", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                bCancelandoTodos = false;
                return false;
            }
        }

        /// <summary>
        /// Asks the server which of the students with a process are delivered today and marks each
        /// one delivered with its switch hidden. It returns without a request when there are no
        /// processes or during a timer tick.
        /// </summary>
        private async Task VerificarEstadoProcesoEntrega(List<ProcesoEntrega> lParametros)
        {
            if (lParametros.Count == 0)
                return;
            
            List<long> lAlumnosID = new List<long>();
            // The IDs come from the lAlumnos field, not from the parameter; every caller passes
            // lAlumnos, so both are the same list.
            foreach (long AlumnoID in lAlumnos.Select(nd => nd.Alumno).Distinct())
            {
                lAlumnosID.Add(AlumnoID);
            }

            if (lAlumnosID.Count == 0)
                return;

            Dictionary<string, object> oParams = new Dictionary<string, object>();
            oParams.Add("Portal", VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio);
            oParams.Add("Fecha", DateTime.Now);
            oParams.Add("Alumnos", lAlumnosID);

            try
            {
                if (upDisponibles) { return; }

                // Errors from the server are shown only when debug flags are on; in that case no
                // student changes.
                if (await Utils.ListNotNullorEmpty(lParametros))
                {
                    // Obtenemos los alumnos entregados
                    RecipienteGenerico<List<long>> Resultado = await ServidorRecursos.ObtenAlumnosAEntregados(VariablesGlobales.State.DatosGen.TokenServer, oParams);
                    if (Resultado.SinError)
                    {
                        foreach (long unAlumnoRetornado in Resultado.Data)
                        {
                            try
                            {
                                // An ID not among the available students, for example one that
                                // moved to the unavailable list, makes Single throw; that only
                                // produces a warning for that ID.
                                AlumnoARecoger unDato = DatosModulo.Single(x => x.ID == unAlumnoRetornado.ToString());
                                if (unDato != null)
                                {
                                    unDato.Status = (int)StatusEntegaAStatusAlumno((short)ProcesoEntregaStatus.Entregado);
                                    unDato.EstadoDescripcion = EstadoDescripcion(unDato.Status);
                                    // SwitchVisible is changed on the main thread because this
                                    // method may run from Entrada on a pool thread.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (unDato.EstadoDescripcion == AppIdioma.Entregado)
                                        {
                                            unDato.SwitchVisible = "False";
                                        }
                                        else
                                        {
                                            unDato.SwitchVisible = "True";
                                        }
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                if (VariablesGlobales.mostrarBanderas)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        DisplayAlert("Error resultado Verificar Estado", ex.Message, "Aceptar");
                                    });
                                }
                                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                            }
                        }
                    }
                    else
                    {
                        if (VariablesGlobales.mostrarBanderas)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("Error web service Verificar Estado", Resultado.Mensaje, "Aceptar");
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Error interno Verificar Estado", ex.Message, "Aceptar");
                    });
                }
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }

        }
        
        private async Task CambiarEstadoDeshecho()
        {
            string sColegio = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;
            string sPuertaID = Configuracion.PuertaEscogidaID;
            string GeocercaID = VariablesGlobales.State.DatosActuales.Puertas[Configuracion.PosPuertaEscogida].IDGeocerca;

            Geocerca unaGeocerca = VariablesGlobales.State.DatosActuales.Geocercas.Single(t => t.ID == GeocercaID);
            string sZonaHoraria = "";
            if (unaGeocerca != null)
                sZonaHoraria = unaGeocerca.ZonaHoraria;

            int[] nStatusExcluidos = new int[] { (int)ProcesoEntregaStatus.EnPerimetro };

            Dictionary<string, object> oParams = await BrataLio.Core.DatosCuentaHelper.ObtenParametrosAlumnosAEntregar(
                sColegio,
                sPuertaID,
                DateTime.Now,
                nStatusExcluidos,
                sZonaHoraria
                );

            RecipienteGenerico<List<ProcesoEntrega>> Resultado = await ServidorRecursos.ObtenAlumnosAEntregarAsync(VariablesGlobales.State.DatosGen.TokenServer, oParams);
            if (Resultado.SinError)
            {
                foreach (ProcesoEntrega unAlumnoRetornado in Resultado.Data)
                {

                    for (int pos = 0; pos < DatosModulo.Count; pos++)
                    {
                        if (Convert.ToInt64(DatosModulo[pos].ID) == unAlumnoRetornado.Alumno)
                        {
                            if ((unAlumnoRetornado.Status == (short)ProcesoEntregaStatus.EnPerimetro) && DatosModulo[pos].EstadoDescripcion == "Entregado")
                            {
                                DatosModulo[pos].Status = (int)StatusEntegaAStatusAlumno((short)ProcesoEntregaStatus.EnPerimetro);
                                DatosModulo[pos].EstadoDescripcion = EstadoDescripcion(DatosModulo[pos].Status);
                                DatosModulo[pos].SwitchVisible = "True";
                                int indice = lAlumnos.FindIndex(x => x.Alumno == unAlumnoRetornado.Alumno);
                                if (indice != -1)
                                    lAlumnos[indice] = unAlumnoRetornado;
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// One status pass per GPS fix. First it reverts students the server puts back in a
        /// perimeter while they still show "Entregado". Then, for each switched-on student, it
        /// marks the process started and moves it to EnPerimetro when the tutor is inside the door
        /// perimeter. Finally it sends lAlumnos and clears bUbicandoAlu. An exception here reaches
        /// PositionChanged's catch, which clears the flag.
        /// </summary>
        private async Task VerificarAlumnosDeshechos()
        {
            string sColegio = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;
            string sPuertaID = Configuracion.PuertaEscogidaID;
            // The door and its geofence come from the configured chosen door, not from each
            // student; Single throws when no geofence has that ID.
            string GeocercaID = VariablesGlobales.State.DatosActuales.Puertas[Configuracion.PosPuertaEscogida].IDGeocerca;

            Geocerca unaGeocerca = VariablesGlobales.State.DatosActuales.Geocercas.Single(t => t.ID == GeocercaID);
            string sZonaHoraria = "";
            if (unaGeocerca != null)
                sZonaHoraria = unaGeocerca.ZonaHoraria;

            int[] nStatusExcluidos = new int[] { (int)ProcesoEntregaStatus.EnPerimetro };

            int tEspera = 0;
            
            // The status array holds only EnPerimetro, and the request covers the chosen door for
            // the current time in the geofence's time zone.
            Dictionary<string, object> oParams = await BrataLio.Core.DatosCuentaHelper.ObtenParametrosAlumnosAEntregar(
                sColegio,
                sPuertaID,
                DateTime.Now,
                nStatusExcluidos,
                sZonaHoraria
                );

            RecipienteGenerico<List<ProcesoEntrega>> Resultado = await ServidorRecursos.ObtenAlumnosAEntregarAsync(VariablesGlobales.State.DatosGen.TokenServer, oParams);
            if (Resultado.SinError)
            {
                foreach (ProcesoEntrega unAlumnoRetornado in Resultado.Data)
                {

                    for (int pos = 0; pos < DatosModulo.Count; pos++)
                    {
                        if (Convert.ToInt64(DatosModulo[pos].ID) == unAlumnoRetornado.Alumno)
                        {
                            // A student shown as "Entregado" that the server reports in a
                            // perimeter again gets its switch back and its local process replaced
                            // by the returned one; the 2-second pause below is used only when at
                            // least one student was reverted like this.
                            if ((unAlumnoRetornado.Status == (short)ProcesoEntregaStatus.EnPerimetro) && DatosModulo[pos].EstadoDescripcion == "Entregado")
                            {
                                tEspera = 2000;
                                DatosModulo[pos].Status = (int)StatusEntegaAStatusAlumno((short)ProcesoEntregaStatus.EnPerimetro);
                                DatosModulo[pos].EstadoDescripcion = EstadoDescripcion(DatosModulo[pos].Status);
                                DatosModulo[pos].SwitchVisible = "True";
                                int indice = lAlumnos.FindIndex(x => x.Alumno == unAlumnoRetornado.Alumno);
                                if (indice != -1)
                                    lAlumnos[indice] = unAlumnoRetornado;
                            }
                        }
                    }

                }
            }
            // tEspera stays 0 unless a student was reverted, so the pause costs nothing on most
            // fixes.
            await Task.Delay(tEspera);

            // Aqui la actualizacion de los que estan dentro de geocerca
            foreach (AlumnoARecoger unAlumno in DatosModulo)
            {
                // Only switched-on students are updated. Each first gets Iniciado with the current
                // point and the distance to its exit door; ActualizaEstadoAlumno leaves delivered
                // processes alone.
                if (unAlumno.SwitchActivado == true)
                {
                    // Latitude and longitude are written with the invariant culture and separated
                    // by a space.
                    string sMiPunto = App.dLatitud.ToString(CultureInfo.InvariantCulture) + " " + App.dLongitud.ToString(CultureInfo.InvariantCulture);
                    // The index is the position of the child's own entry in lAlumnos, found by
                    // ID; it is -1 when the child has no entry.
                    var i = lAlumnos.FindIndex(x => x.Alumno.ToString() == unAlumno.ID);
                    // IniciarRecoger
                    await ActualizaEstadoAlumno(i, ProcesoEntregaStatus.Iniciado, sMiPunto, unAlumno.PuertaDeSalida.LatitudLongitud);

                    // Inside the door perimeter, the Iniciado just set is replaced by EnPerimetro
                    // unless the student is locally cancelled. TutorEnArea waits one second per
                    // student, so three switched-on students hold this pass for at least three
                    // seconds.
                    if (await TutorEnArea(unAlumno, App.dLatitud, App.dLongitud) == GeoPuntoEstado.DENTRO)
                    {
                        if (unAlumno.Status != (int)EstadoAlumnoARecoger.Cancelado)
                            await ActualizaEstadoAlumno(i, ProcesoEntregaStatus.EnPerimetro, sMiPunto, unAlumno.PuertaDeSalida.LatitudLongitud);
                    }
                    else
                    {
                        if (unAlumno.Status == (int)EstadoAlumnoARecoger.Entregado
                            && unAlumno.Status != (int)EstadoAlumnoARecoger.Cancelado)
                            await ActualizaEstadoAlumno(i, ProcesoEntregaStatus.Iniciado, sMiPunto, unAlumno.PuertaDeSalida.LatitudLongitud);
                    }

                    // On the main thread a delivered student's switch is hidden and, while the map
                    // tab is visible, PintaMapa is cleared so the map redraws; on UWP it is set
                    // again when MiMapa is true.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (unAlumno.EstadoDescripcion == AppIdioma.Entregado)
                        {
                            unAlumno.SwitchVisible = "False";
                        }

                        if (stPaginaMapa.IsVisible)
                        {
                            GeoMapaR.PintaMapa = false;
                            if (GeoMapaR.MiMapa && Device.RuntimePlatform.Equals("UWP"))
                                GeoMapaR.PintaMapa = true;
                        }
                    });
                }
            }

            // All of lAlumnos is passed; ActualizaProcesoEntrega keeps only switched-on students
            // before sending.
            await ActualizaProcesoEntrega(lAlumnos);
            bUbicandoAlu = false;

        }

        /// <summary>
        /// Converts a server process status to the student status; anything unknown, including a
        /// missing value, becomes Noiniciado.
        /// </summary>
        private EstadoAlumnoARecoger StatusEntegaAStatusAlumno(short status)
        {
            switch (status)
            {
                case (short)ProcesoEntregaStatus.Iniciado:
                    return EstadoAlumnoARecoger.Iniciado;
                case (short)ProcesoEntregaStatus.EnPerimetro:
                    return EstadoAlumnoARecoger.EnPerimetro;
                case (short)ProcesoEntregaStatus.Entregado:
                    return EstadoAlumnoARecoger.Entregado;
                case (short)ProcesoEntregaStatus.Cancelado:
                    return EstadoAlumnoARecoger.Cancelado;
                default:
                    return EstadoAlumnoARecoger.Noiniciado;
            }
        }

        /// <summary>
        /// Converts a student status back to a process status; Noiniciado and any unknown value
        /// become Iniciado, so Noiniciado → Iniciado → Iniciado does not return to Noiniciado.
        /// </summary>
        private ProcesoEntregaStatus StatusAlumnoAStatusEntega(int status)
        {
            switch (status)
            {
                case (int)EstadoAlumnoARecoger.Noiniciado:
                    return ProcesoEntregaStatus.Iniciado;
                case (int)EstadoAlumnoARecoger.Iniciado:
                    return ProcesoEntregaStatus.Iniciado;
                case (int)EstadoAlumnoARecoger.Entregado:
                    return ProcesoEntregaStatus.Entregado;
                case (int)EstadoAlumnoARecoger.Cancelado:
                    return ProcesoEntregaStatus.Cancelado;
                case (int)EstadoAlumnoARecoger.EnPerimetro:
                    return ProcesoEntregaStatus.EnPerimetro;
                default:
                    return ProcesoEntregaStatus.Iniciado;
            }
        }

        /// <summary>
        /// Returns false as soon as one student is switched on with a visible switch, so
        /// geolocation stays on; true when none is, for an empty list, and after an exception,
        /// which is only reported.
        /// </summary>
        private async Task<bool> DesactivarGeolocalizacion()
        {
            try
            {
                foreach (AlumnoARecoger unAlumno in DatosModulo)
                {
                    if (unAlumno.SwitchActivado && unAlumno.SwitchVisible.Equals("True"))
                        return false;
                }
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Desactiva rGeolocalizacion", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Returns true when every student with a visible switch is switched on; hidden switches
        /// are ignored, and an empty list or an exception also gives true.
        /// </summary>
        private async Task<bool> swTodosActivados()
        {
            try
            {
                foreach (AlumnoARecoger unAlumno in DatosModulo)
                {
                    if (unAlumno.SwitchActivado == false && unAlumno.SwitchVisible.Equals("True"))
                        return false;
                }
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno Desactiva rGeolocalizacion", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Tests whether the tutor's position lies inside the polygon made from the student's
        /// exit-door perimeter points. Fields are used as buffers, so an invalid new polygon leaves
        /// the last valid polygon and position in place. Without any earlier valid polygon the call
        /// throws and ERROR is returned.
        /// </summary>
        private async Task<GeoPuntoEstado> TutorEnArea(AlumnoARecoger alumno, double dLatitud, double dLongitud)
        {
            try
            {
                Geocerca unaGeocerca = alumno.MiGeocerca;

                List<string> Perimetro = alumno.PuertaDeSalida.PuntosPerimetroEntrega;

                // The shared point list is emptied first because TutorEnArea is called once per
                // switched-on student with a different door.
                lPoligono.Clear();
                for (int i = 0; i < Perimetro.Count; i++)
                {
                    string MiPunto = Perimetro[i].ToString();
                    GeoPunto GeoPunto = GeoUtilerias.CadenaGeoPunto(MiPunto);
                    lPoligono.Add(GeoPunto);
                }

                // Only a valid polygon replaces the stored polygon and device point.
                if (GeoUtilerias.GeoPoligonoEsValido(lPoligono))
                {
                    GPerimetro = new GeoPoligono(lPoligono);
                    GpDispositivo = new GeoPunto(dLatitud, dLongitud);
                }

                // Waits one second before answering, on every call.
                await Task.Delay(1000);
                return GPerimetro.puntoEnPolygono(GpDispositivo);
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno tutor en area", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                return GeoPuntoEstado.ERROR;
            }
        }

        /// <summary>
        /// Builds one geofence polygon and one door-perimeter polygon per available student for the
        /// map, skipping points that fail to parse, and collects each door's location under its
        /// description for ActualizaUbicacion. The map's lists are replaced only when something was
        /// built, so previous shapes stay when nothing parses.
        /// </summary>
        private async Task GeneraPerimetroyGeocercas()
        {
            int dd = 0;
            GpListaPuerta.Clear();
            poligonoGeoCerca = new List<Position>();
            List<MapaGeocercas> Geocercas = new List<MapaGeocercas>();
            List<MapaGeocercas> Perimetros = new List<MapaGeocercas>();

            try
            {
                foreach (AlumnoARecoger unAlumno in DatosModulo)
                {
                    List<Position> Geocerca = new List<Position>();

                    Color UnColor = Color.LightGreen;
                    if (dd % 2 != 0)
                        UnColor = Color.FromHex("0x660068ff");

                    // CadenaGeoPunto returns null for a point it cannot parse; that point is
                    // dropped instead of stopping the polygon.
                    for (int i = 0; i < unAlumno.MiGeocerca.PuntosGeocerca.Count; i++)
                    {
                        string MiPunto = unAlumno.MiGeocerca.PuntosGeocerca[i];
                        GeoPunto GeoPunto = GeoUtilerias.CadenaGeoPunto(MiPunto);

                        if (GeoPunto != null)
                        {
                            Geocerca.Add(new Position(GeoPunto.Latitud, GeoPunto.Longitud));
                        }
                    }

                    if (Geocerca.Count > 0)
                    {
                        Geocercas.Add(new MapaGeocercas(Geocerca));
                    }


                    List<Position> Perimetro = new List<Position>();

                    string sPuertaDesc = unAlumno.PuertaDeSalida.Descripcion;
                    string sPuertaLatLon = unAlumno.PuertaDeSalida.LatitudLongitud;
                    // The first student seen with a given door description decides its location;
                    // later students with the same description do not replace it.
                    if (!sPuertaLatLon.Equals("") && unAlumno.PuertaDeSalida != null)
                        if (!GpListaPuerta.ContainsKey(unAlumno.PuertaDeSalida.Descripcion))
                            GpListaPuerta.Add(unAlumno.PuertaDeSalida.Descripcion, sPuertaLatLon);

                    for (int i = 0; i < unAlumno.PuertaDeSalida.PuntosPerimetroEntrega.Count; i++)
                    {
                        string MiPunto = unAlumno.PuertaDeSalida.PuntosPerimetroEntrega[i];
                        GeoPunto GeoPunto = GeoUtilerias.CadenaGeoPunto(MiPunto);

                        if (GeoPunto != null)
                        {
                            Perimetro.Add(new Position(GeoPunto.Latitud, GeoPunto.Longitud));
                        }
                    }

                    if (Perimetro.Count > 0)
                    {
                        
                        MapaGeocercas Puerta = new MapaGeocercas (Perimetro);

                        Perimetros.Add(Puerta);
                    }
                }

                // Geofences and perimeters are assigned as whole lists so the map draws them in
                // one go.
                if (Geocercas.Count > 0)
                {
                    GeoMapaR.Geocercas = Geocercas;
                }
                if (Perimetros.Count > 0)
                {
                    GeoMapaR.Perimetros = Perimetros;
                }
            }
            catch (Exception ex)
            {
                if (VariablesGlobales.mostrarBanderas)
                    await DisplayAlert("Error interno en perimetroGeocercas", ex.Message, "Aceptar");
                UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles a student's switch. It first leaves the page when the schedule is over and
        /// ignores the change when offline, during cancel-all or during a timer tick. Turning a
        /// switch off cancels that pickup and, when the cancel fails, restores the old status and
        /// the switch. Turning one on may turn the all switch on. Both then rebuild the App-level
        /// activated list and adjust geolocation.
        /// </summary>
        async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (App.VerificarHorario(out mensaje))
            {
                await DisplayAlert("Atención", mensaje, "Entendido");
                await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
            }
            else
            {
                Switch switchItem = ((Switch)sender);

                // ActivarSwitch returns true when offline; the switch keeps the value the tutor
                // gave it but nothing else happens.
                if (await ActivarSwitch(switchItem, e.Value))
                    return;

                if (bCancelandoTodos)
                    return;

                if (upDisponibles)
                    return;

                var SelectedParent = switchItem.BindingContext;
                bRecogerDetalle = true;
                if (!e.Value)
                {

                    // Turning one student off also turns the all switch off, with both flags
                    // cleared first so Activar_todos treats it as an ordinary change.
                    if (ActivarTodos.IsToggled)
                    {

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            bRecogerGeneral = false;
                            bCambieSwitchGeneral = false;
                            ActivarTodos.IsToggled = false;
                        });


                    }

                    if (SelectedParent != null)
                    {
                        try
                        {
                            // Blocks position processing, ActualizaProcesoEntrega and the all
                            // switch while this student is cancelled; a student already Cancelado
                            // is skipped, but the flag still lasts the one-second pause below.
                            bCancelandoRecoger = true;
                            if (((AlumnoARecoger)SelectedParent).Status != (int)EstadoAlumnoARecoger.Cancelado)
                            {
                                var indice = lAlumnos.FindIndex(x => x.Alumno.ToString() == ((AlumnoARecoger)SelectedParent).ID);

                                //Cancelamos el alumno
                                var nStatus = StatusEntegaAStatusAlumno(lAlumnos[indice].Status.Value);

                                // The current process status is converted to a student status and
                                // back, so it can be restored if the cancel fails; FindIndex
                                // giving -1 makes the indexer throw into the catch.
                                var status = StatusAlumnoAStatusEntega((int)nStatus);
                                // A failed cancel writes the old status back through
                                // ActualizaEstadoAlumno, resets the row's status and description,
                                // and turns the switch on again.
                                if (!await CancelarProcesoEntrega(SelectedParent as AlumnoARecoger))
                                {

                                    await ActualizaEstadoAlumno(indice, status, "0,0", "0,0");
                                    ((AlumnoARecoger)SelectedParent).Status = (int)nStatus;
                                    ((AlumnoARecoger)SelectedParent).ProcesoIniciado = false;
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ((AlumnoARecoger)SelectedParent).EstadoDescripcion = EstadoDescripcion((short)nStatus);

                                    });
                                    switchItem.IsToggled = true;
                                }
                                

                            }

                            // The flag is held one more second so position events arriving just
                            // after the cancel are still dropped.
                            await Task.Delay(1000);
                            bCancelandoRecoger = false;

                        }
                        catch (Exception ex)
                        {
                            bCancelandoRecoger = false;
                            UserDialogs.Instance.Toast("Advertencia: " + ex.Message);
                            if (VariablesGlobales.mostrarBanderas)
                                await DisplayAlert("Error interno switch", ex.Message, "Aceptar");
                        }
                    }
                }
                else if (!bRecogerGeneral)
                {
                    
                    // Only when the tutor toggled the student directly: once every visible switch
                    // is on, the all switch is turned on too, with bCambieSwitchGeneral making
                    // Activar_todos only record it.
                    if (await swTodosActivados())
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            bCambieSwitchGeneral = true;
                            ActivarTodos.IsToggled = true;
                        });
                    }
                }

                // Rebuilt from scratch, walking backwards, so the saved list holds the switched-on
                // students in reverse display order; IniDatosGeo reads it when the page is built
                // again.
                App.lAlumnosActivados.Clear();
                for (int Posicion = DatosModulo.Count - 1; Posicion >= 0; Posicion--)
                {
                    if (DatosModulo[Posicion].SwitchActivado == true)
                    {
                        App.lAlumnosActivados.Add(DatosModulo[Posicion]);
                    }
                }

                // While the all switch drives the per-student switches, Activar_todos starts
                // geolocation once instead of once per student.
                if (!bRecogerGeneral)
                    getGeolocalizacion(sender, e);


            }

        }

        private async Task ActulizaEstadoActivo(AlumnoARecoger alumno)
        {
            AlumnoARecoger unAlumnoActivo = App.lAlumnosActivados.Single(x => x.ID == alumno.ID);
            if (unAlumnoActivo != null)
            {
                unAlumnoActivo.Status = alumno.Status;
            }
        }

        /// <summary>
        /// Handles the all switch. After the schedule and connectivity checks it records the value
        /// on App, returns early during a single cancel or for a change made by code, and otherwise
        /// switches every student on, or cancels all, and then starts or stops geolocation.
        /// </summary>
        private async void Activar_todos(object sender, ToggledEventArgs e)
        {
            if (App.VerificarHorario(out mensaje))
            {
                await DisplayAlert("Atención", mensaje, "Entendido");
                await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
            }
            else
            {
                Switch switchItem = ((Switch)sender);

                if (await ActivarSwitch(switchItem, e.Value))
                    return;

                // Stored before the early returns, so IniDatosGeo restores the switch even when
                // the change was made by code.
                App.RecogerATodos = e.Value;

                if (bCancelandoRecoger)
                    return;


                // Consumes the mark set by Switch_Toggled when the all switch was turned on
                // because every student already was.
                if (bCambieSwitchGeneral)
                {
                    bCambieSwitchGeneral = false;
                    return;
                }

                // On: per-student toggles caused by RecgerTodos skip their own geolocation call.
                // Off: bCancelandoTodos blocks per-student handling and updates until
                // CancelarTodosProcesoEntrega finishes.
                if (e.Value == true)
                {
                    bRecogerGeneral = true;
                }
                else
                {
                    bCancelandoTodos = true;
                    bRecogerGeneral = false;
                }

                // Queued to the main thread; RecgerTodos reads App.RecogerATodos, which is already
                // set above.
                Device.BeginInvokeOnMainThread(() =>
                {
                    RecgerTodos();

                    getGeolocalizacion(sender, e);
                });
            }
        }

        /// <summary>
        /// Checks connectivity and returns true when offline, after showing the connection alert;
        /// the result is also kept in bAvisoSinInternet.
        /// </summary>
        private async Task<bool> ActivarSwitch(Switch switchItem, bool bValor)
        {
            
            if (!await Utils.HayInternet())
            {
                bAvisoSinInternet = true;
                await DisplayAlert(AppIdioma.ErrorConexion, AppIdioma.RequiereInternet, AppIdioma.Entendido);
            }
            else
            {
                bAvisoSinInternet = false;
            }


            return bAvisoSinInternet;
        }

        /// <summary>
        /// Applies the all switch to the list: on switches every student on, off starts
        /// CancelarTodosProcesoEntrega without awaiting it. Nothing happens before Entrada has
        /// finished and set pantallaLista.
        /// </summary>
        public void RecgerTodos()
        {
            if (!pantallaLista)
                return;

            // Students already on are left alone; only switches that are off are turned on.
            if (App.RecogerATodos)
            {
                for (int pos = 0; pos < DatosModulo.Count; pos++)
                {
                    if (DatosModulo[pos].SwitchActivado == false)
                    {
                        DatosModulo[pos].SwitchActivado = true;
                        var x = DatosModulo[pos].Status;
                    }
                }
            }

            else
            {
                for (int pos = 0; pos < DatosModulo.Count; pos++)
                {
                    var activo = DatosModulo[pos].SwitchActivado;
                }
                // The switches are not turned off here; CancelarTodosProcesoEntrega turns them off
                // for the students the server returns.
                CancelarTodosProcesoEntrega();
            }

            
        }

        /// <summary>
        /// Switches between the students tab and the map tab by the button's ClassId and stores the
        /// choice on App and on the map. The map tab first requires GPS, and refusing the prompt
        /// keeps the current tab. Colors follow the app resource or the night theme of the current
        /// account.
        /// </summary>
        async void onVerPagina(object sender, EventArgs e)
        {
            Button Pestana = (Button)sender;
            GeoMapaR.MiMapa = false;
            
            // OnAppearing reads this App-level value to reopen the same tab.
            App.stutPestanaActiva = Pestana.ClassId.ToString();
            GeoMapaR.PestanaActivada = Pestana.ClassId.ToString();

            try
            {
                if (Pestana.ClassId.Equals("btAlumnosR"))
                {
                    if (stPaginaDatos != null)
                       stPaginaDatos.IsVisible = true;

                    if (stPaginaMapa != null)
                        stPaginaMapa.IsVisible = false;
                                       

                    btAlumnosR.BackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());

                    // The night theme of the current account replaces the resource color with a
                    // fixed one.
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                    {
                        btAlumnosR.BackgroundColor = Color.FromHex("#3e9ce0");
                        btAlumnosR.BorderColor = Color.FromHex("#3e9ce0");
                    }

                    btAlumnosR.CornerRadius = 0;
                    btAlumnosR.TextColor = Color.White;

                    btMapa.BackgroundColor = Color.FromHex("#c4c4c4"); 
                    btMapa.CornerRadius = 0;
                    btMapa.BorderColor = Color.FromHex("#c4c4c4");
                    btMapa.TextColor = Color.Black;
                }
                else
                {
                    // Refusing the GPS prompt returns before any view changes, so the students tab
                    // stays visible.
                    if (!Device.RuntimePlatform.Equals("UWP"))
                    {
                        var IniGPS = DependencyService.Get<BrataLio.Core.Interfaces.IActivarGPS>().IniGPS(BrataLio.Core.Menus.Principal);
                        if (!IniGPS)
                        {
                            activoGPS = true;
                            if (await DisplayAlert(AppIdioma.Atencion, AppIdioma.ParaContinuarUbicacion, AppIdioma.Aceptar, AppIdioma.Cancelar))
                            {
                                DependencyService.Get<BrataLio.Core.Interfaces.IActivarGPS>().IniGPS(BrataLio.Core.Menus.GoogleMaps);

                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    if (stPaginaDatos != null)
                        stPaginaDatos.IsVisible = false;

                    if (stPaginaMapa != null)
                    {
                        stPaginaMapa.IsVisible = true;
                        GeoMapaR.MiMapa = true;
                    }

                    btAlumnosR.BackgroundColor = Color.FromHex("#c4c4c4");
                    btAlumnosR.BorderColor = Color.FromHex("#c4c4c4");
                    btAlumnosR.CornerRadius = 0;
                    btAlumnosR.TextColor = Color.Black;

                    btMapa.BackgroundColor = Color.FromHex(Application.Current.Resources["NavPrincipal"].ToString());

                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                    {
                        btMapa.BackgroundColor = Color.FromHex("#3e9ce0");
                        btMapa.BorderColor = Color.FromHex("#3e9ce0");
                    }

                    btMapa.CornerRadius = 0;
                    btMapa.TextColor = Color.White;

                    // One-shot timer, since the callback returns false: after 500 ms it centres
                    // the map on the last fix with a 100 m radius, but only once per App run,
                    // guarded by App.bMapaActivado, and only when a fix exists.
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        if (App.dLatitud != 0 && App.dLongitud != 0 && !App.bMapaActivado)
                        {
                            GeoMapaR.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(App.dLatitud, App.dLongitud), Distance.FromMeters(100)));
                            App.bMapaActivado = true;
                        }
                        return false; // True = Repeat again, False = Stop the timer
                    });

                    GeoMapaR.Focus();
                }
                
            stbotonesR.BackgroundColor = Color.FromHex("#c4c4c4");
            }

           
                catch(Exception ex)
                {
                    UserDialogs.Instance.Toast("Favor de reintentar más tarde");
                }

        }


        /// <summary>
        /// Stops the map from drawing by clearing both of its flags on the main thread.
        /// </summary>
        public void DesactivaMapa()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                GeoMapaR.MiMapa = false;
                GeoMapaR.PintaMapa = false; ;
            });
        }

        /// <summary>
        /// Clears the selection so a row does not stay highlighted and tapping the same row again
        /// raises the event once more.
        /// </summary>
        private void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView list = sender as ListView;

            if (list.SelectedItem == null) return; // don't do anything if we just de-selected the row.
            list.SelectedItem = null;
        }

        /// <summary>
        /// Shows the offline toast and waits one second, always returning true.
        /// </summary>
        public async Task<bool> MErrorConexion()
        {
            UserDialogs.Instance.Toast(AppIdioma.SinConexion);
            await Task.Delay(1000);
            return true;
        }
        /// <summary>
        /// Shows the offline alert without waiting for it and returns true at once.
        /// </summary>
        public async Task<bool> MErrorCancelar()
        {
            DisplayAlert(AppIdioma.Aviso, AppIdioma.SinConexion, AppIdioma.Entendido);
            return true;
        }

    }
}
