/*
 * Shows the students whose tutors wait at a chosen pickup point, voices their names, reports
 * deliveries to the server, and offers map and history tabs. OnAppearing reads the account's
 * voicing settings, then either asks for a door or loads that door's students through
 * ObtenAlumnosEntregar. RevisarAlumnosEntregar then starts a ten-second timer that reloads through
 * actualizaListaEntregar. The Play item runs LeerLista under a CancellationTokenSource until it is
 * stopped, the page disappears or every row is muted. Busy flags such as bProcAlEnt, bentregando,
 * bPintandoMapa, bCambioPuerta, bEnHistoria and the static inicioPlay make the timer skip a
 * refresh. Delivery taps use one row index for both DatosModulo and ListaProcesoEntrega, so both
 * lists are expected in the same order.
 */
using Acr.UserDialogs;
using Geolocalizacion;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using ResourceAPI.Entidades;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrataLio.Core;
using BrataLio.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using static BrataLio.Lenguaje.AppIdioma;
using static BrataLio.Core.Utils;
using static BrataLio.Core.VariablesGlobales;
using static BrataLio.Service.Configuracion;
using BrataLio.Domain.Enums;

namespace BrataLio.UI
{
    public partial class Entregar : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for DatosModulo: the rows shown in ListViewAlumnos and walked by
        /// LeerLista.
        /// </summary>
        private ObservableCollection<AlumnoAEntregar> _DatosModulo;
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged through this class's own event.
        /// activaVoceo and AlumnosBloqueados change single rows and then raise the same
        /// notification themselves.
        /// </summary>
        public ObservableCollection<AlumnoAEntregar> DatosModulo
        {
            get { return _DatosModulo; }
            set
            {
                _DatosModulo = value;
                NotifyPropertyChanged("DatosModulo");
            }
        }

        /// <summary>
        /// Backing field for DatosHistoria, the history rows bound to ListViewHistoria.
        /// </summary>
        private ObservableCollection<AlumnoHistoria> _DatosHistoria;
        public ObservableCollection<AlumnoHistoria> DatosHistoria
        {
            get { return _DatosHistoria; }
            set
            {
                _DatosHistoria = value;
                NotifyPropertyChanged("DatosHistoria");
            }
        }
        /// <summary>
        /// Rows built from the last server load, in the order the server returned them.
        /// ObtenAlumnos and LimpiaListaTutoresMapa search it by tutor ID, and it is handed to the
        /// QR delivery page and the tutor search page.
        /// </summary>
        List<AlumnoAEntregar> LaListadAlumnos;
        /// <summary>
        /// Rows muted by the user. activaVoceo adds and removes entries by Matricula, while
        /// AlumnosBloqueados matches by ID when it applies the muted icon again after a reload.
        /// </summary>
        List<AlumnoAEntregar> LaListadBloqueados;
        /// <summary>
        /// Raw delivery records for the current door. onImageClick sets a record's Status to
        /// Entregado, and EntregarAlumno sends every record in that state; each successful reload
        /// replaces the whole list.
        /// </summary>
        List<ProcesoEntrega> ListaProcesoEntrega;
        /// <summary>
        /// Records last fetched for the history tab under the picker's status filter.
        /// </summary>
        List<ProcesoEntrega> ListaProcesoHistoria;
        /// <summary>
        /// Distinct tutor IDs collected by GeneraListaIDS and sent by ObtenDatostutores in a single
        /// people lookup.
        /// </summary>
        List<string> IDsTutores;
        /// <summary>
        /// Tutors drawn as pins on the map, each with a position string and the names of the
        /// students they came for; TutoresMapa clears it and fills it again.
        /// </summary>
        List<ElTutor> ListaTutoresMapa;
        List<PersonaVPT> ListaDePersonas;
        Utilerias GeoUtilerias;
        /// <summary>
        /// Pin for the selected door. It is created in generaGeocercaPerimetro and added back after
        /// every pin clear, so the door stays on the map.
        /// </summary>
        CustomPin pPuerta;
        List<CuentaItem> CuentaItems;
        List<AlumnoVPT> Alumnos;

        //Secundarios
        string iconoPlay;
        string iconoStop;
        string iconoPuerta;

        /// <summary>
        /// Static, so its value is shared by every instance of this page. It is true while
        /// LeerLista is voicing, and the polling timer skips refreshes while it is set.
        /// </summary>
        static bool inicioPlay;
        /// <summary>
        /// Seconds to wait after speaking a name: 5 unless the account sets SegundosVoceoAlumnos.
        /// </summary>
        int iTiempoDelay;
        /// <summary>
        /// Not assigned in this class. OnAppearing passes it and e, both null, to ToolbarPuerta,
        /// which does not read its arguments.
        /// </summary>
        object sender;
        /// <summary>
        /// Index in DatosModulo of the row tapped in onImageClick, or -1 when there is none.
        /// </summary>
        int iItemIndexSel;
        CuentaItem t;
        Label txtInfo;
        EventArgs e;
        /// <summary>
        /// Token source for the current Play session. A new one is made on each start because a
        /// cancelled source cannot be reset.
        /// </summary>
        CancellationTokenSource cts;
        /// <summary>
        /// The status filter picker (picEstdos). It stays null until OnAppearing, and
        /// ObtenHistorial does nothing while it is null.
        /// </summary>
        Picker PickHistorial;
        ToolbarItem PlayItem;
        /// <summary>
        /// True from a delivery tap until EntregarAlumno finishes. While set, it blocks further
        /// taps, the polling refresh and LeerLista's own delivery step.
        /// </summary>
        bool bentregando;
        /// <summary>
        /// True while actualizaListaEntregar runs; onImageClick ignores delivery taps until it
        /// clears.
        /// </summary>
        bool bActListaAlumnos;
        /// <summary>
        /// True while ToolbarPuerta switches doors, which pauses the polling refresh.
        /// </summary>
        bool bCambioPuerta;
        /// <summary>
        /// True while generaGeocercaPerimetro builds the map shapes, which pauses the polling
        /// refresh.
        /// </summary>
        bool bPintandoMapa;
        /// <summary>
        /// Set once the location prompt has been shown in onVerPagina, so the second location check
        /// there does not prompt again.
        /// </summary>
        bool activoGPS;
        /// <summary>
        /// True until the map is first centered on the device. The one-shot timer in onVerPagina
        /// clears it, so later visits to the map tab keep the current view.
        /// </summary>
        bool MapaPosicionado;
        /// <summary>
        /// True while ObtenAlumnosEntregar runs; actualizaListaEntregar and the polling timer skip
        /// their work in the meantime.
        /// </summary>
        public bool bProcAlEnt;
        /// <summary>
        /// True while the history tab is shown. It pauses the polling refresh and makes a door
        /// change reload history instead of students.
        /// </summary>
        public bool bEnHistoria;
        /// <summary>
        /// Re-entry guard for ObtenHistorial: a second call while it is set returns at once.
        /// </summary>
        public bool bProcHistoria;
        /// <summary>
        /// Device latitude and longitude, where 0,0 means no fix yet. OnAppearing resets both, so
        /// the map tab fetches a new position on each visit to the page.
        /// </summary>
        double latitud;
        double longitud;
        /// <summary>
        /// Index in DatosModulo of the next name LeerLista will read. It is reset to 0 after each
        /// pass and after a delivery.
        /// </summary>
        int PosicionActual;
        /// <summary>
        /// Index into DatosActuales.Puertas of the chosen door, used to find its geofence and time
        /// zone.
        /// </summary>
        int PosPuertaActual;
        /// <summary>
        /// Rows read per LeerLista pass: 10 unless the account sets NumAlumnosVoceo.
        /// </summary>
        int iNmAlumnosAVocear;
        bool IsBusyVisible;
        bool habilitar;
        string mensaje;
        ZXingScannerPage pagecodigoqr;
        /// <summary>
        /// True until the first OnAppearing finishes, so picker changes made while the page is
        /// being built do not trigger a history load.
        /// </summary>
        bool inicio = true;
        /// <summary>
        /// Keeps the polling timer alive. Each tick returns this value, so setting it to false ends
        /// the timer on its next tick.
        /// </summary>
        bool TimerIni = true;

        /// <summary>
        /// Builds only the toolbar, the picker and the icon names; data loading waits for
        /// OnAppearing.
        /// </summary>
        public Entregar()
        {
            InitializeComponent();
            PlayItem = new ToolbarItem();
            txtInfo = this.FindByName<Label>("txtInfoEntregar");
            inicio = true;
            DatosModulo = new System.Collections.ObjectModel.ObservableCollection<AlumnoAEntregar>();
            DatosHistoria = new System.Collections.ObjectModel.ObservableCollection<AlumnoHistoria>();

            // The position of each option is the index ObtenHistorial switches on: 0 asks for
            // delivered and cancelled records, 1 for delivered only, 2 for cancelled only.
            List<string> Opciones = new List<string>
            {
                "Todos",
                "Entregados",
                "Cancelados"
            };

            picEstdos.ItemsSource = Opciones;
            // If this raises SelectedIndexChanged, onPickerSelectedIndexChanged returns early
            // because inicio is still true.
            picEstdos.SelectedIndex = 0;

            // Marks the map as not yet centered, so the first map visit centers it on the device.
            MapaPosicionado = true;

            Title = "Entregar alumnos";

            LaListadBloqueados = new List<AlumnoAEntregar>();

            // UWP loads images from the Recursos folder, while Android and iOS use the bare file
            // name. On any other platform the icon names stay null.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    iconoPlay = "play.png";
                    iconoStop = "stop.png";
                    iconoPuerta = "punto.png";
                    break;
                case "UWP":
                    iconoPlay = "Recursos/play.png";
                    iconoStop = "Recursos/stop.png";
                    iconoPuerta = "Recursos/punto.png";
                    break;
                case "iOS":
                    iconoPlay = "play.png";
                    iconoStop = "stop.png";
                    iconoPuerta = "punto.png";
                    break;
                default:
                    break;
            }

            PlayItem.IconImageSource = iconoPlay;
            PlayItem.Text = "Iniciar";

            //Botones en barrita de arriba
            //Boton de play y stop
            PlayItem.Clicked += async (sender, e) =>
            {
                if (ListaProcesoEntrega != null && ListaProcesoEntrega.Count > 0)
                {
                    if (!inicioPlay)
                    {
                        inicioPlay = true;
                        ((ToolbarItem)sender).IconImageSource = iconoStop;
                        ((ToolbarItem)sender).Text = "Detener";


                        cts = new CancellationTokenSource();
                        var ct = cts.Token;


                        try
                        {
                            // Awaits the whole voicing loop, and any exception it throws is
                            // swallowed here. A normal stop ends the loop without an exception,
                            // because the loop tests IsCancellationRequested rather than throwing.
                            await LeerLista(ct);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        ((ToolbarItem)sender).IconImageSource = iconoPlay;
                        ((ToolbarItem)sender).Text = "Iniciar";
                        // Cancelling only ends LeerLista's while loop at its next check, so a name
                        // being spoken or a delay already in progress completes first.
                        inicioPlay = false;
                        if (cts != null)
                        {
                            cts.Cancel();
                        }
                    }
                }
            };
            ToolbarItems.Add(PlayItem);

            ToolbarItem PuertaItem = new ToolbarItem
            {
                IconImageSource = iconoPuerta,
                Priority = 0,
                Text = "Punto",
                Order = ToolbarItemOrder.Primary
            };
            PuertaItem.Clicked -= ToolbarPuerta;
            PuertaItem.Clicked += ToolbarPuerta;

            ToolbarItems.Add(PuertaItem);
        }

        /// <summary>
        /// Top page of the main navigation stack. It falls back to MainPage when the stack is null
        /// or empty, and ToolbarPuerta shows its action sheet on it.
        /// </summary>
        public static Page Instance
        {
            get
            {
                Page v = null;
                if (Application.Current.MainPage.Navigation.NavigationStack != null)
                {
                    v = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault<Page>();
                }
                if (v == null)
                {
                    v = Application.Current.MainPage;
                }
                return v;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises this class's PropertyChanged event, which the DatosModulo and DatosHistoria
        /// setters use.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        /// <summary>
        /// Runs every time the page is shown, including on return from pages pushed from here. Each
        /// visit therefore resets the flags, reloads the students and, once a door is known, starts
        /// a new polling timer.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            UserDialogs.Instance.ShowLoading("Obteniendo alumnos...");
            
            // Binding to the page itself lets the XAML read DatosModulo and DatosHistoria.
            BindingContext = this;

            GeoUtilerias = new Utilerias();


            // A fresh list drops the custom pins left from an earlier visit.
            GeoMapa.CustomPins = new List<CustomPin>();

            PickHistorial = this.FindByName<Picker>("picEstdos");

            txtInfo.Text = "No hay tutores en el punto de control";
            ListViewAlumnos.IsVisible = false;
            txtInfo.IsVisible = true;

            bentregando = false;
            bActListaAlumnos = false;
            // Re-arms the polling timer that OnDisappearing stopped.
            TimerIni = true;
            bCambioPuerta = false;
            bPintandoMapa = false;

            activoGPS = false;

            latitud = 0;
            longitud = 0;
            GeoMapa.IsShowingUser = false;
            PosicionActual = 0;

            iTiempoDelay = 5;
            // The setting is a string that Convert.ToInt32 turns into a number; for example, "8"
            // gives an 8-second pause after each name.
            if (!string.IsNullOrEmpty(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].SegundosVoceoAlumnos))
            {
                iTiempoDelay = Convert.ToInt32(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].SegundosVoceoAlumnos);
            }

            iNmAlumnosAVocear = 10;
            // An empty setting keeps the default of 10 rows per voicing pass.
            if (!string.IsNullOrEmpty(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].NumAlumnosVoceo))
            {
                iNmAlumnosAVocear = Convert.ToInt32(VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].NumAlumnosVoceo);
            }

            if (VariablesGlobales.State.DatosActuales != null)
            {
                string String_nombre = VariablesGlobales.State.DatosActuales.Persona.Nombre + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno;

                string String_Colegio = VariablesGlobales.State.DatosActuales.PortalNombre;
                string String_UsuarioId = VariablesGlobales.State.DatosActuales.Persona.Id;
            }

            ListaTutoresMapa = new List<ElTutor>();

            // With no door chosen yet, the door prompt opens. ToolbarPuerta is async void, so this
            // method does not wait for the choice and goes on to restore the tab and hide the
            // loading dialog while the sheet is open.
            if (String.IsNullOrEmpty(NombrePuertaEscogida))
            {
                ToolbarPuerta(sender, e);
            }
            else
            {

                // A door is remembered from an earlier visit: its name becomes the title, its
                // students load, and the polling timer starts.
                this.Title = NombrePuertaEscogida;

                await ObtenAlumnosEntregar();

                RevisarAlumnosEntregar();
            }
            
            // From here on, picker changes reload the history.
            inicio = false;

            // Restores the tab saved by onVerPagina, using the ClassId strings it stores; any
            // other value opens the students tab.
            if (App.sGuarPestanaActiva.Equals("btMapa"))
            {
                onVerPagina(btMapaEntregar, EventArgs.Empty);
            }
            else
            {
                if(App.sGuarPestanaActiva.Equals("btHistoria"))
                {
                    onVerPagina(btHistoria, EventArgs.Empty);
                }
                else
                {
                    onVerPagina(btAlumnosEntregar, EventArgs.Empty);
                }
            }

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Stops voicing and the polling timer when the page is covered or closed. The timer ends
        /// on its next tick because it returns TimerIni.
        /// </summary>
        protected override void OnDisappearing()
        {
            if(cts != null)
            {
                cts.Cancel();
            }
            inicioPlay = false;
            PlayItem.IconImageSource = iconoPlay;
            PlayItem.Text = "Iniciar";
            TimerIni = false;
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();            
        }
        

        /// <summary>
        /// Replaces the list with one placeholder row built from a fixed ProcesoEntrega. .Result
        /// waits for the helper task synchronously.
        /// </summary>
        public void AlumnoDummy()
        {

            LaListadAlumnos = new List<AlumnoAEntregar>();

            AlumnoAEntregar AA4 = new AlumnoAEntregar(new ProcesoEntrega()
            {
                Portal = "",
                Alumno = 1,
                Tutor = 6,
                Horario = null,
                Fecha = DateTime.Today,
                Hora = DateTime.Today.TimeOfDay,
                PuntoEntrega = null,
                Grupo = "",
                AlumnoNombre = "",
                TutorPosicion = "",
                TutorDistancia = 0,
                Entrgo = 0,
                Status = 1
            }, true, "");

            LaListadAlumnos.Add(AA4);


            DatosModulo = DatosCuentaHelper.ListaAlumnosEntregar(LaListadAlumnos).Result;
            ListViewAlumnos.ItemsSource = DatosModulo;
        }

        /// <summary>
        /// Does the same for the history list: a single placeholder row with -1 IDs.
        /// </summary>
        public void HistoriaDummy()
        {

            List<AlumnoHistoria> LAlumnoHistoria = new List<AlumnoHistoria>();

            AlumnoHistoria AlumHist51 = new AlumnoHistoria("", "", -1, "", "", "", -1, " ");

            LAlumnoHistoria.Add(AlumHist51);

            DatosHistoria = DatosCuentaHelper.ListaHistoriaEntregar(LAlumnoHistoria).Result;
            ListViewHistoria.ItemsSource = DatosHistoria;
        }

        /// <summary>
        /// Lets the user pick the pickup point from the door descriptions. pos follows the list
        /// index, so PosPuertaActual, PosPuertaEscogida and PuertaEscogidaID always refer to the
        /// same door. The refresh timer is stopped while the choice is made.
        /// </summary>
        private async void ToolbarPuerta(object sender, EventArgs e)
        {
            // pos counts every door visited, matched or not, so at a match it equals that door's
            // index.
            int pos = 0;
            TimerIni = false;

            List<string> listaPuertas = new List<string>();

            // With no doors, the sheet offers only Cancelar.
            if (await ListNotNullorEmpty<Puerta>(VariablesGlobales.State.DatosActuales.Puertas))
            {
                foreach (Puerta p in VariablesGlobales.State.DatosActuales.Puertas)
                {
                    listaPuertas.Add(p.Descripcion);
                }
            }

            string[] lalista = listaPuertas.ToArray();

            var action = await Instance.DisplayActionSheet("Punto de control", "Cancelar", null, lalista);
            // DisplayActionSheet returns the text of the pressed button, so tapping Cancelar lands
            // in this branch and matches no door unless a door has that description. Only a
            // dismissal that returns null reaches the else branch.
            if(action != null)
            {

                //Revisar el ID de la puerta
                foreach (Puerta p in VariablesGlobales.State.DatosActuales.Puertas)
                {
                    // Doors are matched by description. If two doors share one, each match
                    // reloads, and the later door ends up selected.
                    if (p.Descripcion == action)
                    {
                        
                        UserDialogs.Instance.ShowLoading(Lenguaje.AppIdioma.Cargando);

                        // Pauses the polling refresh until the switch ends.
                        bCambioPuerta = true;
                        PosPuertaActual = pos;
                        Title = action;
                        PuertaEscogidaID = VariablesGlobales.State.DatosActuales.Puertas[pos].ID;
                        PosPuertaEscogida = pos;
                        NombrePuertaEscogida = action;

                        // Awaited first so that pPuerta already holds the new door's pin when the
                        // load below redraws the map.
                        await generaGeocercaPerimetro();

                        if (bEnHistoria)
                        {
                            // Clears the re-entry guard so ObtenHistorial is not skipped because
                            // of a load still marked as running.
                            bProcHistoria = false;
                            await ObtenHistorial();
                        }
                        else
                        {
                            await ObtenAlumnosEntregar();
                        }

                        // Starts a new ten-second timer for the new door.
                        TimerIni = true;
                        RevisarAlumnosEntregar();
                        UserDialogs.Instance.HideLoading();
                    }
                    pos++;
                }
            }
            else //Si no escogió una puerta, le dejamos el último título
            {
                if (NombrePuertaEscogida != null)
                {
                    Title = NombrePuertaEscogida;
                }
                else
                {
                    Title = "Entrega";
                }
                

            }

            // Covers a sheet closed without a match when a door was chosen before. TimerIni is
            // still false from the start of this method, so the timer is restarted. For example,
            // with door A chosen earlier, tapping Cancelar resumes polling for A.
            if (!TimerIni && !String.IsNullOrEmpty(NombrePuertaEscogida))
            {
                TimerIni = true;
                RevisarAlumnosEntregar();
            }

            // Setting IsVisible and PintaMapa to false and back to true raises change
            // notifications that the map can use to redraw for the new door.
            if (this.GeoMapa.IsVisible == true)
            {
                this.GeoMapa.IsVisible = false;
                this.GeoMapa.IsVisible = true;
                Device.BeginInvokeOnMainThread(() => {
                    GeoMapa.PintaMapa = false;
                    GeoMapa.PintaMapa = true;
                });
            }

            // Cleared on every exit path, whether or not a door was picked.
            bCambioPuerta = false;
        }

        /// <summary>
        /// Switches between the students, map and history panels according to the ClassId of the
        /// tapped button, colors the active tab and loads what that panel needs. OnAppearing calls
        /// it with the buttons directly to restore a tab.
        /// </summary>
        private async void onVerPagina(object sender, EventArgs e)
        {
            var pagseleccionada = (Button)sender;

            this.GeoMapa.MiMapa = false;

            // Saved before any check, so even when the map tab is declined below, the next
            // OnAppearing will try the map tab again.
            App.sGuarPestanaActiva = pagseleccionada.ClassId.ToString();

            GeoMapa.PestanaActivada = pagseleccionada.ClassId.ToString();

            try
            {
                // Students tab: only visibility and colors change, and the polling timer keeps the
                // list current.
                if (pagseleccionada.ClassId.Equals("btAlumnos"))
                {
                    bEnHistoria = false;
                    if (stPaginaAlumnos != null)
                    {
                        stPaginaAlumnos.IsVisible = true;
                    }
                    if (stPaginaMapa != null)
                    {
                        stPaginaMapa.IsVisible = false;
                    }
                    if (stPaginaHistoria != null)
                    {
                        stPaginaHistoria.IsVisible = false;
                    }

                    this.GeoMapa.IsVisible = false;
                    this.GeoMapa.MiMapa = false;

                    
                    // The active tab takes the NavPrincipal resource color, replaced by a fixed
                    // blue when the account uses the night theme; inactive tabs are gray.
                    this.btAlumnosEntregar.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["NavPrincipal"].ToString());
                    this.btAlumnosEntregar.BorderColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["NavPrincipal"].ToString());

                    //Tema oscuro
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                    {
                        this.btAlumnosEntregar.BackgroundColor = Color.FromHex("#3e9ce0");
                        this.btAlumnosEntregar.BorderColor = Color.FromHex("#3e9ce0");
                    }

                    this.btAlumnosEntregar.CornerRadius = 0;
                    this.btAlumnosEntregar.TextColor = Color.White;

                    this.btMapaEntregar.BorderColor = Color.FromHex("#c4c4c4");
                    this.btMapaEntregar.BackgroundColor = Color.FromHex("#c4c4c4");
                    this.btMapaEntregar.CornerRadius = 0;
                    this.btMapaEntregar.TextColor = Color.Black;

                    this.btHistoria.BorderColor = Color.FromHex("#c4c4c4");
                    this.btHistoria.BackgroundColor = Color.FromHex("#c4c4c4");
                    this.btHistoria.CornerRadius = 0;
                    this.btHistoria.TextColor = Color.Black;
                    
                }
                else if (pagseleccionada.ClassId.Equals("btMapa"))
                {
                    bEnHistoria = false;

                    // UWP skips the location check. When IniGPS with Menus.Principal returns
                    // false, the user is asked whether to continue: accepting calls IniGPS with
                    // Menus.GoogleMaps, and declining returns with the current panel still shown.
                    if(!Device.RuntimePlatform.Equals("UWP"))
                    {
                        if (!DependencyService.Get<BrataLio.Core.Interfaces.IActivarGPS>().IniGPS(BrataLio.Core.Menus.Principal))
                        {
                            activoGPS = true;
                            var result = await DisplayAlert(BrataLio.Lenguaje.AppIdioma.Atencion, BrataLio.Lenguaje.AppIdioma.ParaContinuarUbicacion, BrataLio.Lenguaje.AppIdioma.Aceptar, BrataLio.Lenguaje.AppIdioma.Cancelar);
                            if (result)
                            {
                                DependencyService.Get<BrataLio.Core.Interfaces.IActivarGPS>().IniGPS(BrataLio.Core.Menus.GoogleMaps);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    if (stPaginaAlumnos != null)
                    {
                        stPaginaAlumnos.IsVisible = false;
                    }
                    if (stPaginaMapa != null)
                    {
                        stPaginaMapa.IsVisible = true;
                    }
                    if (stPaginaHistoria != null)
                    {
                        stPaginaHistoria.IsVisible = false;
                    }

                    

                    this.btAlumnosEntregar.BorderColor = Color.FromHex("#c4c4c4");
                    this.btAlumnosEntregar.BackgroundColor = Color.FromHex("#c4c4c4");
                    this.btAlumnosEntregar.CornerRadius = 0;
                    this.btAlumnosEntregar.TextColor = Color.Black;

                    this.btMapaEntregar.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["NavPrincipal"].ToString());
                    this.btMapaEntregar.BorderColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["NavPrincipal"].ToString());


                    //Tema oscuro 
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                    {
                        this.btMapaEntregar.BackgroundColor = Color.FromHex("#3e9ce0");
                        this.btMapaEntregar.BorderColor = Color.FromHex("#3e9ce0");
                    }

                    this.btMapaEntregar.CornerRadius = 0;
                    this.btMapaEntregar.TextColor = Color.White;


                    this.btHistoria.BorderColor = Color.FromHex("#c4c4c4");
                    this.btHistoria.BackgroundColor = Color.FromHex("#c4c4c4");
                    this.btHistoria.CornerRadius = 0;
                    this.btHistoria.TextColor = Color.Black;

                    // Not awaited, but the method has no await outside its catch, so without an
                    // error it finishes before the next line runs.
                    generaGeocercaPerimetro();

                    if (!Device.RuntimePlatform.Equals("UWP"))
                    {
                        // This second check prompts only if the first did not, since activoGPS is
                        // still true after a prompt.
                        if (!DependencyService.Get<BrataLio.Core.Interfaces.IActivarGPS>().IniGPS(BrataLio.Core.Menus.Principal) && activoGPS == false)
                        {

                            activoGPS = true;
                            var result = await DisplayAlert(BrataLio.Lenguaje.AppIdioma.Atencion, BrataLio.Lenguaje.AppIdioma.ParaContinuarUbicacion, BrataLio.Lenguaje.AppIdioma.Aceptar, BrataLio.Lenguaje.AppIdioma.Cancelar);
                            if (result)
                            {
                                DependencyService.Get<BrataLio.Core.Interfaces.IActivarGPS>().IniGPS(BrataLio.Core.Menus.GoogleMaps);
                            }
                        }
                    }


                    // A position is fetched only while none is known for this visit to the page.
                    if (latitud == 0 && longitud == 0)
                    {
                        if (CrossGeolocator.Current.IsListening == false)
                        {
                            // Listens with a 10-second minimum interval and a 1-meter minimum
                            // distance, without heading. DesiredAccuracy is given in meters.
                            var resultado = await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(10), 1, false);
                            if (resultado)
                            {
                                CrossGeolocator.Current.DesiredAccuracy = 500;
                            }
                        }
                        if (CrossGeolocator.Current.IsListening)
                        {
                            TimeSpan Timeout = new TimeSpan(10000);
                            try
                            {
                                // A failed lookup is swallowed and leaves 0,0, which keeps the map
                                // hidden below.
                                Plugin.Geolocator.Abstractions.Position position = await CrossGeolocator.Current.GetPositionAsync();
                                latitud = position.Latitude;
                                longitud = position.Longitude;
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Listening stops once a fix is attempted, and activoGPS is cleared so a
                        // later visit may prompt again.
                        if (CrossGeolocator.Current.IsListening == true)
                        {
                            await CrossGeolocator.Current.StopListeningAsync();
                            activoGPS = false;
                        }
                    }

                    // One-shot timer: returning false runs it once, after 500 ms. It centers the
                    // map with a 100-meter radius only while MapaPosicionado is true, so this
                    // happens once per page instance.
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        if (latitud != 0 && longitud != 0 && MapaPosicionado == true)
                        {
                            GeoMapa.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(latitud, longitud), Xamarin.Forms.Maps.Distance.FromMeters(100)));
                            MapaPosicionado = false;
                        }
                        return false;
                    });

                    // Without a fix, the map stays hidden and no tutors are loaded.
                    if (latitud != 0 && longitud != 0)
                    {
                        this.GeoMapa.IsVisible = true;

                        this.GeoMapa.Focus();
                        this.GeoMapa.MiMapa = true;
                        this.GeoMapa.IsShowingUser = true;

                        await TutoresMapa();
                    }
                }
                else //Historial 
                {
                    // A second tap on the history tab while it is open does not reload.
                    if(bEnHistoria)
                    {
                        return;
                    }
                    if (stPaginaAlumnos != null)
                    {
                        stPaginaAlumnos.IsVisible = false;
                    }
                    if (stPaginaMapa != null)
                    {
                        stPaginaMapa.IsVisible = false;
                    }
                    if (stPaginaHistoria != null)
                    {
                        stPaginaHistoria.IsVisible = true;
                    }

                    this.GeoMapa.IsVisible = false;
                    this.GeoMapa.MiMapa = true;

                    // Set before loading, so a repeated tap during the load also returns early.
                    bEnHistoria = true;

                    this.btAlumnosEntregar.BackgroundColor = Color.FromHex("#c4c4c4");
                    this.btAlumnosEntregar.BorderColor = Color.FromHex("#c4c4c4");
                    this.btAlumnosEntregar.CornerRadius = 0;
                    this.btAlumnosEntregar.TextColor = Color.Black;

                    this.btMapaEntregar.BackgroundColor = Color.FromHex("#c4c4c4");
                    this.btMapaEntregar.BorderColor = Color.FromHex("#c4c4c4");
                    this.btMapaEntregar.CornerRadius = 0;
                    this.btMapaEntregar.TextColor = Color.Black;

                    this.btHistoria.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["NavPrincipal"].ToString());
                    this.btHistoria.BorderColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["NavPrincipal"].ToString());

                    //Tema oscuro
                    if (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno)
                    {
                        this.btHistoria.BackgroundColor = Color.FromHex("#3e9ce0");
                        this.btHistoria.BorderColor = Color.FromHex("#3e9ce0");
                    }

                    this.btHistoria.CornerRadius = 0;
                    this.btHistoria.TextColor = Color.White;

                    UserDialogs.Instance.ShowLoading(Cargando);

                    await ObtenHistorial();

                    UserDialogs.Instance.HideLoading();
                }

                this.stbotonesEntregar.BackgroundColor = Color.FromHex("#c4c4c4");

            }
            catch (Exception) { UserDialogs.Instance.Toast("Favor de reintentar más tarde", null); }
        }
        
        /// <summary>
        /// Reloads the history for the new filter once the page has finished its first appearance.
        /// Index -1 means nothing is selected and is ignored.
        /// </summary>
        protected async void onPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if(inicio == true)
            {
                return;
            }

            if ((sender as Picker).SelectedIndex > -1)
            {
                UserDialogs.Instance.ShowLoading(Cargando);

                await ObtenHistorial();

                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Clearing SelectedItem removes the highlight and lets the same row be selected again.
        /// That clear raises this event again with null, which returns at the check.
        /// </summary>
        async void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            iItemIndexSel = -1;

            ListView lv = sender as ListView;

            if (lv.SelectedItem == null)
                return;

            lv.SelectedItem = null;
        }

        /// <summary>
        /// Opens the detail page for the tapped row, passing the student ID first and the tutor ID
        /// second.
        /// </summary>
        private async void OnLabelClick(object sender, EventArgs args)
        {
            if (sender == null)
            {
                return;
            }

            var label = ((Label)sender);
            var context = label.BindingContext;

            int index = DatosModulo.IndexOf((AlumnoAEntregar)context);
            string sID_Alumno = DatosModulo[index].ID;
            string sID_Tutor = DatosModulo[index].IDTutor;
            string[] IdsTutorAlumno = { sID_Alumno, sID_Tutor };

            await Navigation.PushAsync(new Entregar_det(IdsTutorAlumno));
        }
        

        /// <summary>
        /// Each row has two images, told apart by ClassId: imSonido toggles voicing for that
        /// student, and any other image delivers the student.
        /// </summary>
        private async void onImageClick(object sender, EventArgs args)
        {
            if (sender == null)
            {
                return;
            }

            var img = (Image)sender;
            var context = img.BindingContext;

            try
            {

                iItemIndexSel = DatosModulo.IndexOf((AlumnoAEntregar)context);
                if (iItemIndexSel == -1)
                {
                    return;
                }

                if (img.ClassId.ToString().Equals("imSonido") && iItemIndexSel > -1)
                {
                    if (DatosModulo[iItemIndexSel].bVocear == true)
                    {
                        DatosModulo[iItemIndexSel].bVocear = false;
                        activaVoceo(iItemIndexSel, false);
                        if (DatosModulo[iItemIndexSel].bVocear == false)
                        {
                            // List<string>.Find returns null when no entry matches, so each ID is
                            // added once. App.lEntregarMute outlives reloads, which lets
                            // actualizaListaEntregar mute the student again in the fresh rows.
                            if (App.lEntregarMute.Find(x => x == DatosModulo[iItemIndexSel].ID) == null)
                            {
                                App.lEntregarMute.Add(DatosModulo[iItemIndexSel].ID);
                            }
                        }
                    }
                    else
                    {
                        DatosModulo[iItemIndexSel].bVocear = true;
                        activaVoceo(iItemIndexSel, true);
                        // Walks backwards so that RemoveAt does not skip the next entry; every
                        // copy of the ID is removed.
                        for (int i = App.lEntregarMute.Count - 1; i >= 0; i--)
                        {
                            var sTmpID = DatosModulo[iItemIndexSel].ID;
                            if (App.lEntregarMute[i] == sTmpID)
                            {
                                App.lEntregarMute.RemoveAt(i);
                            }
                        }
                    }
                }
                else
                {
                    // Taps are ignored during a list refresh or while another delivery is in
                    // progress.
                    if (bActListaAlumnos)
                    {
                        return;
                    }
                    if (bentregando)
                    {
                        return;
                    }

                    bentregando = true;

                    // The same index is used in ListaProcesoEntrega, and EntregarAlumno sends
                    // every record whose status is Entregado.
                    ListaProcesoEntrega[iItemIndexSel].Status = (short)ProcesoEntregaStatus.Entregado;
                    DatosModulo[iItemIndexSel].Entregando = false;
                    DatosModulo[iItemIndexSel].IsBusyVisible = true;

                    if (await EntregarAlumno())
                    {
                        // The row is removed only after the server accepts. The list is then
                        // reloaded, and voicing restarts from the first row.
                        DatosModulo.RemoveAt(iItemIndexSel);
                        await actualizaListaEntregar();
                        PosicionActual = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the flag so later taps are not blocked.
                bentregando = false;
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error interno en acciones", ex.Message, "Aceptar");
                }                
            }
        }

        

        /// <summary>
        /// Mutes or unmutes the row at indice. Unmuting drops any entry with the same Matricula
        /// from LaListadBloqueados, and muting adds the row if no entry has it; muting the same
        /// student twice leaves one entry.
        /// </summary>
        public void activaVoceo(int indice, bool activar)
        {
            string Icono = "";

            if (activar)
            {
                // Matricula is compared as a string on both sides.
                AlumnoAEntregar bloqueado = LaListadBloqueados.Find(x => x.Matricula == DatosModulo[indice].Matricula.ToString());
                if (bloqueado != null)
                {
                    LaListadBloqueados.Remove(bloqueado);
                }
            }
            else
            {
                if (LaListadBloqueados.Count > 0)
                {
                    try
                    {
                        var resul = LaListadBloqueados.Find(x => x.Matricula == DatosModulo[indice].Matricula);
                        if (resul == null)
                        {
                            LaListadBloqueados.Add(DatosModulo[indice]);
                        }
                    }
                    catch (Exception ex)
                    {
                        var sMen = ex.Message;
                    }
                }
                else
                {
                    LaListadBloqueados.Add(DatosModulo[indice]);
                }
            }

            Icono = ImagenBocina(activar);

            // Queued on the main thread, so the caller continues before the flag and icon actually
            // change.
            Device.BeginInvokeOnMainThread(() => {
                DatosModulo[indice].bVocear = activar;
                DatosModulo[indice].sImagenSonido = Icono;
                NotifyPropertyChanged("DatosModulo");
            });
        }

        /// <summary>
        /// After a reload the rows are new objects, so the muted icon is applied again to every row
        /// whose ID matches an entry in LaListadBloqueados.
        /// </summary>
        public async Task AlumnosBloqueados()
        {
            foreach(AlumnoAEntregar al in LaListadBloqueados)
            {
                try
                {
                    // Single throws when no row, or more than one row, has the ID, for example for
                    // a muted student who has since been delivered. The catch handles that student
                    // and the loop goes on.
                    AlumnoAEntregar aEvalal = DatosModulo.Single(x => x.ID == al.ID);
                    if(aEvalal != null)
                    {
                        string sTmp = ImagenBocina(false);
                        aEvalal.bVocear = false;
                        aEvalal.sImagenSonido = sTmp;
                        NotifyPropertyChanged("DatosModulo");
                    }
                }
                catch (Exception ex)
                {
                    if (mostrarBanderas)
                    {
                        await DisplayAlert("Error interno Alumnos Bloqueados", ex.Message, "Aceptar");
                    }
                }
            }
        }

        /// <summary>
        /// Speaker icon path: UWP needs the Recursos folder prefix, while Android and iOS use the
        /// bare file name.
        /// </summary>
        public string ImagenBocina(bool activada)
        {
            if (activada)
            {
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    return "Recursos/volumeup.png";
                }
                else if (Device.RuntimePlatform.Equals("iOS"))
                {
                    return "volumeup.png";
                }
                else
                {
                    return "volumeup.png";
                }
            }
            else
            {
                if (Device.RuntimePlatform.Equals("UWP"))
                {
                    return "Recursos/volumeoff.png";
                }
                else if (Device.RuntimePlatform.Equals("iOS"))
                {
                    return "volumeoff.png";
                }
                else
                {
                    return "volumeoff.png";
                }
            }
        }

        /// <summary>
        /// Sends all records marked Entregado in one call, stamping each with the signed-in
        /// person's ID as the deliverer. It returns true when there is nothing to send or the
        /// server accepts, and false on a server error or an exception.
        /// </summary>
        public async Task<bool> EntregarAlumno()
        {

            try
            {
                List<ProcesoEntrega> ListaParaEntregar = new List<ProcesoEntrega>();
                foreach (ProcesoEntrega aEntregar in ListaProcesoEntrega)
                {
                    if (aEntregar.Status == (short)ProcesoEntregaStatus.Entregado)
                    {
                        // Persona.Id is a string here; Convert.ToInt32 turns it into the numeric
                        // Entrgo value.
                        aEntregar.Entrgo = System.Convert.ToInt32(VariablesGlobales.State.DatosActuales.Persona.Id);
                        ListaParaEntregar.Add(aEntregar);
                    }
                }
                if (ListaParaEntregar.Count > 0)
                {
                    var result = await ServidorRecursos.ActualizaProcesoEntregaAsync(ListaParaEntregar, VariablesGlobales.State.DatosGen.TokenServer);
                    if (result.SinError)
                    {
                        bentregando = false;
                        return true;
                    }
                    else
                    {
                        // Stops polling while the error is shown. Choosing Cancelar in
                        // MensajeErrorConexion clears PaginaAnteriorEscogida and returns to the
                        // root page; Reintentar restarts polling and reports failure without
                        // resending.
                        TimerIni = false;
                        if (mostrarBanderas)
                        {
                            await DisplayAlert("Error web service Entregar", result.Mensaje, "Aceptar");
                        }

                        if (!await MensajeErrorConexion())
                        {
                            PaginaAnteriorEscogida = "";
                            await Navigation.PopToRootAsync();
                            return false;
                        }

                        TimerIni = true;
                        RevisarAlumnosEntregar();
                        bentregando = false;
                        return false;
                    }
                }

                return true;

            }
            catch (Exception ex)
            {
                // Clears the flag so the next delivery can start.
                bentregando = false;
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error interno Entregar", ex.Message, "Aceptar");
                }                
                return false;
            }
        }

        /// <summary>
        /// Fetches the chosen door's records whose status is EnPerimetro and rebuilds both
        /// ListaProcesoEntrega and the bound rows. bProcAlEnt stays set for the whole call,
        /// including the error paths, so the timer and actualizaListaEntregar skip their work in
        /// the meantime.
        /// </summary>
        public async Task ObtenAlumnosEntregar()
        {
            bProcAlEnt = true;

            try
            {
            // The request uses the school from the token payload, the door ID, the current time
            // and the time zone of the door's geofence.
            string sColegio = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;
            string iPuertaEscogida = PuertaEscogidaID;
            string GeocercaID = VariablesGlobales.State.DatosActuales.Puertas[PosPuertaActual].IDGeocerca;
            // Single throws unless exactly one geofence has that ID. The outer catch then ends the
            // load, and the lists keep their previous content.
            var oGeocerca = VariablesGlobales.State.DatosActuales.Geocercas.Single(t => t.ID == GeocercaID);
            string sTimeZone = "";
            if (oGeocerca != null)
            {
                sTimeZone = oGeocerca.ZonaHoraria;
            }

            Dictionary<string, object> oParams = await DatosCuentaHelper.ObtenParametrosAlumnosAEntregar(sColegio, iPuertaEscogida, DateTime.Now, new int[] { (int)ProcesoEntregaStatus.EnPerimetro }, sTimeZone);

                var alumnosX = await ServidorRecursos.ObtenAlumnosAEntregarAsync(VariablesGlobales.State.DatosGen.TokenServer, oParams);
                if (alumnosX.SinError)
                {
                    // Counts are shown only when mostrarBanderas is set.
                    if(mostrarBanderas)
                    {
                        if (alumnosX.Data != null)
                        {
                            UserDialogs.Instance.Toast($"Correcto {alumnosX.Data.Count()} alumnos obtenidos");
                        }
                        else
                        {
                            UserDialogs.Instance.Toast($"Correcto 0 alumnos obtenidos");
                        }
                    }                    
                    await Task.Delay(1000);

                    ListaProcesoEntrega = alumnosX.Data;
                    LaListadAlumnos = new List<AlumnoAEntregar>();
                    foreach (ProcesoEntrega pe in ListaProcesoEntrega)
                    {
                        // Clears any deliverer left on the record, so EntregarAlumno stamps it
                        // afresh.
                        pe.Entrgo = null;
                        AlumnoAEntregar ale = new AlumnoAEntregar(pe, true, "");
                        LaListadAlumnos.Add(ale);
                    }

                    DatosModulo = await DatosCuentaHelper.ListaAlumnosEntregar(LaListadAlumnos);

                    ListViewAlumnos.ItemsSource = DatosModulo;

                    // With no rows, the info label replaces the list. If the map is shown, only
                    // the door pin stays: in Pins on platforms other than UWP, and in CustomPins
                    // on all platforms.
                    if (DatosModulo.Count == 0)
                    {
                        txtInfo.Text = "No hay tutores en el punto de control";
                        ListViewAlumnos.IsVisible = false;
                        txtInfo.IsVisible = true;
                        if (this.GeoMapa.IsVisible == true)
                        {
                            if (!Device.RuntimePlatform.Equals("UWP"))
                            {
                                GeoMapa.Pins.Clear();
                            }
                            GeoMapa.CustomPins.Clear();
                            if (!Device.RuntimePlatform.Equals("UWP") && pPuerta != null)
                            {
                                GeoMapa.Pins.Add(pPuerta);
                            }
                            if (pPuerta != null)
                            {
                                GeoMapa.CustomPins.Add(pPuerta);
                            }
                        }
                    }
                    else
                    {
                        txtInfo.IsVisible = false;
                        ListViewAlumnos.IsVisible = true;
                        if (this.GeoMapa.IsVisible == true)
                        {
                            // Tutor pins are refreshed only while the map is shown.
                            await TutoresMapa();                            
                        }
                    }
                    // The visibility flip is done on every platform, the PintaMapa flip only on
                    // UWP.
                    if (this.GeoMapa.IsVisible == true)
                    {
                        this.GeoMapa.IsVisible = false;
                        this.GeoMapa.IsVisible = true;
                        Device.BeginInvokeOnMainThread(() => {
                            if (Device.RuntimePlatform.Equals("UWP"))
                            {
                                GeoMapa.PintaMapa = false;
                                GeoMapa.PintaMapa = true;
                            }
                        });
                    }                    
                }
                else
                {

                    // A server error stops the polling timer on its next tick and shows the
                    // server's message.
                    TimerIni = false;
                    await DisplayAlert("Error", alumnosX.Mensaje, "Entendido");
                }
            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error interno ObtenAlumnos", ex.Message, "Aceptar");
                }                
            }

            bProcAlEnt = false;

        }

        /// <summary>
        /// Loads the history for the chosen door, filtered by the picker, fills in tutor and
        /// deliverer names, and sorts newest first. It returns true when skipped or done, and false
        /// on a server error or an exception; once set, bProcHistoria is cleared on each path.
        /// </summary>
        public async Task<bool> ObtenHistorial()
        {

            if (PickHistorial == null)
            {
                return true;
            }
            if (bProcHistoria == true)
            {
                return true;
            }
            bProcHistoria = true;

            try
            {
                List<AlumnoHistoria> LAlumnoHistoria = new List<AlumnoHistoria>();

                string sColegio = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;
                string iPuertaEscogida = PuertaEscogidaID;
                string GeocercaID = VariablesGlobales.State.DatosActuales.Puertas[PosPuertaActual].IDGeocerca;
                var oGeocerca = VariablesGlobales.State.DatosActuales.Geocercas.Single(t => t.ID == GeocercaID);
                string sTimeZone = "";
                if (oGeocerca != null)
                {
                    sTimeZone = oGeocerca.ZonaHoraria;
                }

                // This default holds for a picker index outside 0 to 2. For example, index 1
                // replaces it and asks only for Entregado.
                int[] arrscStatus = { (int)ProcesoEntregaStatus.Entregado, (int)ProcesoEntregaStatus.Cancelado };

                switch (PickHistorial.SelectedIndex)
                {
                    case 0:
                        arrscStatus = new int[] { (int)ProcesoEntregaStatus.Entregado, (int)ProcesoEntregaStatus.Cancelado };
                        break;
                    case 1:
                        arrscStatus = new int[] { (int)ProcesoEntregaStatus.Entregado };
                        break;
                    case 2:
                        arrscStatus = new int[] { (int)ProcesoEntregaStatus.Cancelado };
                        break;
                }



                Dictionary<string, object> oParams = await DatosCuentaHelper.ObtenParametrosAlumnosAEntregar(sColegio, iPuertaEscogida, DateTime.Now, arrscStatus, sTimeZone);


                var alumnosX = await ServidorRecursos.ObtenAlumnosAEntregarAsync(VariablesGlobales.State.DatosGen.TokenServer, oParams);
                if (alumnosX.SinError)
                {
                    ListaProcesoHistoria = alumnosX.Data;

                    foreach (ProcesoEntrega pe in ListaProcesoHistoria)
                    {
                        // The tutor name starts as PENDIENTE and is replaced by
                        // LlenaNombresHistorial when the lookup finds the person.
                        string Mat = pe.Alumno.ToString();
                        string NomAl = pe.AlumnoNombre;
                        long IdTut = pe.Tutor;
                        string NomTut = "PENDIENTE";
                        string Estado = ObtenEstadoHistorial(pe.Status.Value);
                        long? IdEnt = pe.Entrgo;
                        // Hora is turned into text and parsed back as a time of today, then
                        // printed in 12-hour form. For example, 14:05 becomes 02:05 followed by
                        // the culture's PM designator.
                        DateTime dHora = DateTime.Parse(pe.Hora.ToString());
                        string sHoraSalida = dHora.ToString("hh:mm tt");

                        AlumnoHistoria AlumHist11 = new AlumnoHistoria(Mat, NomAl, IdTut, NomTut, Estado, sHoraSalida, IdEnt, " ");

                        LAlumnoHistoria.Add(AlumHist11);
                    }


                    // Names are filled in on these row objects before sorting. The sorted
                    // collection holds the same objects, so the names carry over.
                    DatosHistoria = await DatosCuentaHelper.ListaHistoriaEntregar(LAlumnoHistoria);
                    
                    bool bresultado = await LlenaNombresHistorial();
                    bresultado = await LlenaNombresEntrego();

                    DatosHistoria = new System.Collections.ObjectModel.ObservableCollection<AlumnoHistoria>(DatosHistoria.OrderByDescending(t => t.FechaProceso));

                    ListViewHistoria.ItemsSource = DatosHistoria;

                    laHistoria.IsVisible = false;
                    ListViewHistoria.IsVisible = true;
                }
                else
                {
                    if (mostrarBanderas)
                    {
                        await DisplayAlert("Error web service Historial", alumnosX.Mensaje, "Aceptar");
                    }                    

                    // Besides the optional server message, a no-connection notice is always shown.
                    var Result = await MensajeErrorHistoria();
                    bProcHistoria = false;

                    return false;
                }

                // For an empty result, the label text follows the filter: index 0 gives a general
                // message, 1 the delivered one, and any other index the cancelled one.
                if (DatosHistoria.Count == 0)
                {

                    laHistoria.Text = "No hay movimientos";

                    switch (PickHistorial.SelectedIndex)
                    {
                        case 0:
                            laHistoria.Text = "No hay movimientos";
                            break;
                        case 1:
                            laHistoria.Text = "No hay alumnos entregados";
                            break;
                        default:
                            laHistoria.Text = "No hay alumnos cancelados";
                            break;
                    }

                    ListViewHistoria.IsVisible = false;
                    laHistoria.IsVisible = true;
                }

            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Erroro interno Historial", ex.Message, "Aceptar");
                }                
                bProcHistoria = false;
                return false;
            }

            bProcHistoria = false;

            return true;
        }

        /// <summary>
        /// Sets each row's deliverer name to "Entregó: " plus the person's full name, using one
        /// people lookup for the distinct non-null IDs. It returns true when there are no IDs or
        /// the lookup succeeds, and false on a server error or an exception.
        /// </summary>
        public async Task<bool> LlenaNombresEntrego()
        {
            List<string> ListaIds = new List<string>();

            foreach (long? al in DatosHistoria.Select(nd => nd.IdEntrgo).Distinct())
            {
                if (al != null)
                {
                    ListaIds.Add(al.ToString());
                }
            }

            if (ListaIds.Count == 0)
            {
                return true;
            }


            try
            {
                string sColegio = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;

                Dictionary<string, object> oParams = await DatosCuentaHelper.ObtenParametrosBusquedaPersonas(sColegio, ListaIds);

                var Resultado = await ServidorRecursos.ObtenPersonasAsync(VariablesGlobales.State.DatosGen.TokenServer, oParams);
                if (Resultado.SinError)
                {
                    List<PersonaVPT> ListaTMP = Resultado.Data;
                    if (ListaTMP != null)
                    {
                        for (int x = 0; x < DatosHistoria.Count; x++)
                        {
                            if (DatosHistoria[x].IdEntrgo != null)
                            {
                                try
                                {
                                    // Single throws when the person is missing from the reply or
                                    // listed twice; only that row is skipped.
                                    PersonaVPT pTmp = ListaTMP.Single(dt => dt.Id == DatosHistoria[x].IdEntrgo.ToString());
                                    if (pTmp != null)
                                    {
                                        DatosHistoria[x].NombreEntrego = "Entregó: " + pTmp.Nombre + " " + pTmp.ApPaterno + " " + pTmp.ApMaterno;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if(mostrarBanderas)
                                    {
                                        await DisplayAlert("Error procesar Nombres Entrego", ex.Message, "Aceptar");
                                    }                                    
                                }
                            }
                        }
                    }
                }
                else
                {
                    if(mostrarBanderas)
                    {
                        await DisplayAlert("Error Web service Nombres Entrego", Resultado.Mensaje, "Aceptar");
                    }                    
                    return false;
                }
            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error interno Nombres Entrego", ex.Message, "Aceptar");
                }                
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does the same lookup for tutors: it gathers the distinct tutor IDs, sends one request,
        /// and sets "Tutor: " plus the full name on each row.
        /// </summary>
        public async Task<bool> LlenaNombresHistorial()
        {
            List<string> ListaIds = new List<string>();

            foreach (long al in DatosHistoria.Select(nd => nd.IdTutor).Distinct())
            {
                ListaIds.Add(al.ToString());
            }

            if (ListaIds.Count == 0)
            {
                return false;
            }


            try
            {
                string sColegio = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;

                Dictionary<string, object> oParams = await DatosCuentaHelper.ObtenParametrosBusquedaPersonas(sColegio, ListaIds);

                var Resultado = await ServidorRecursos.ObtenPersonasAsync(VariablesGlobales.State.DatosGen.TokenServer, oParams);
                if (Resultado.SinError)
                {
                    List<PersonaVPT> ListaTMP = Resultado.Data;
                    if (ListaTMP != null)
                    {
                        for (int x = 0; x < DatosHistoria.Count; x++)
                        {

                            try
                            {
                                PersonaVPT pTmp = ListaTMP.Single(dt => dt.Id == DatosHistoria[x].IdTutor.ToString());
                                if (pTmp != null)
                                {
                                    DatosHistoria[x].NombreTutor = "Tutor: " + pTmp.Nombre + " " + pTmp.ApPaterno + " " + pTmp.ApMaterno;
                                    // Waits one second after each named row, so eight named rows
                                    // add about eight seconds to the history load.
                                    await Task.Delay(1000);
                                }
                            }
                            catch (Exception ex)
                            {
                                if(mostrarBanderas)
                                {
                                    await DisplayAlert("Error procesar Nombres Historial", ex.Message, "Aceptar");
                                }                                
                            }
                        }
                    }
                }
                else
                {
                    if (mostrarBanderas)
                    {
                        await DisplayAlert("Error Web service Nombres Historial", Resultado.Mensaje, "Aceptar");
                    }                    
                    return false;
                }
            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error interno Nombres Historial", ex.Message, "Aceptar");
                }                
                return false;
            }

            return false;
        }

        /// <summary>
        /// Maps the numeric status to the history label. Every value other than 0, 1 and 2, such as
        /// 3 or -1, shows as Cancelado.
        /// </summary>
        public string ObtenEstadoHistorial(int Estatus)
        {
            switch (Estatus)
            {
                case 0: // Iniciado
                    return "Iniciado";
                case 1: // En pantalla
                    return "En pantalla";
                case 2: // Entregado
                    return "Entregado";
                default:
                    return "Cancelado";
            }
        }


        /// <summary>
        /// Collects the distinct tutor IDs of the bound rows. Mode 0 keeps every ID, and any other
        /// mode keeps only tutors already in ListaTutoresMapa; TutoresMapa uses mode 0.
        /// </summary>
        public async Task GeneraListaIDS(int Modo)
        {
            IDsTutores = new List<string>();

            foreach (string al in DatosModulo.Select(nd => nd.IDTutor).Distinct())
            {
                if (Modo == 0)
                {
                    IDsTutores.Add(al);
                }
                else
                {
                    // The IDs are numeric strings; a non-numeric one makes Convert.ToInt32 throw.
                    long ElId = Convert.ToInt32(al);
                    ElTutor yaestaba = ListaTutoresMapa.Find(d => d.IdTutor == ElId);
                    if (yaestaba != null)
                    {
                        IDsTutores.Add(al);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the names of every loaded student with this tutor ID, separated by a comma and a
        /// line break: students A and B give "A,\nB", and no match gives an empty string.
        /// </summary>
        public async Task<string> ObtenAlumnos(string IDs)
        {
            List<AlumnoAEntregar> AllAlumnos = LaListadAlumnos.FindAll(nd => nd.IDTutor == IDs);
            string Salida = "";
            int iconta = 0;
            foreach (AlumnoAEntregar ale in AllAlumnos)
            {
                if (iconta > 0)
                {
                    Salida += ",\n";
                }
                Salida += ale.NombreCompleto;
                iconta++;
            }
            return Salida;
        }


        /// <summary>
        /// Looks up IDsTutores in one request and appends an ElTutor for each person returned. Each
        /// entry carries the position from that tutor's first delivery record, or "0, 0" when there
        /// is none, plus the names of the students the tutor came for. GeneraListaIDS must have run
        /// first, and TutoresMapa clears the list beforehand.
        /// </summary>
        public async Task ObtenDatostutores()
        {
            if (IDsTutores.Count == 0)
            {
                return;
            }

            try
            {
                string sColegio = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;

                Dictionary<string, object> oParams = await DatosCuentaHelper.ObtenParametrosBusquedaPersonas(sColegio, IDsTutores);

                var Resultado = await ServidorRecursos.ObtenPersonasAsync(VariablesGlobales.State.DatosGen.TokenServer, oParams);
                if (Resultado.SinError)
                {
                    ListaDePersonas = Resultado.Data;
                    if (ListaDePersonas != null)
                    {
                        foreach (PersonaVPT Persona in ListaDePersonas)
                        {
                            string Posicion = "0, 0";
                            var Tmp = ListaProcesoEntrega.FirstOrDefault(d => d.Tutor == Convert.ToInt32(Persona.Id));
                            if (Tmp != null)
                            {
                                Posicion = Tmp.TutorPosicion;
                            }
                            string sNomb = Persona.Nombre + " " + Persona.ApPaterno + " " + Persona.ApMaterno;
                            ElTutor nTutor = new ElTutor(Convert.ToInt32(Persona.Id), sNomb, Posicion);
                            nTutor.alumnos = await ObtenAlumnos(Persona.Id);
                            ListaTutoresMapa.Add(nTutor);
                        }
                    }
                }
                else
                {
                    if (mostrarBanderas)
                    {
                        await DisplayAlert("Error Web service Datos tutor", Resultado.Mensaje, "Aceptar");
                    }
                }
            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error interno Datos tutor", ex.Message, "Aceptar");
                }                
            }
        }

        /// <summary>
        /// Copies each tutor's latest position from the current ListaProcesoEntrega, falling back
        /// to "0, 0" when the tutor has no record.
        /// </summary>
        public async Task actualizaPosiciones()
        {
            try
            {
                foreach (ElTutor Persona in ListaTutoresMapa)
                {
                    string Posicion = "0, 0";
                    var Tmp = ListaProcesoEntrega.FirstOrDefault(d => d.Tutor == System.Convert.ToInt32(Persona.IdTutor));
                    if (Tmp != null)
                    {
                        Posicion = Tmp.TutorPosicion;
                    }
                    Persona.Posicion = Posicion;
                }
            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error actualiza Posiciones", ex.Message, "Aceptar");
                }
                
            }

        }


        /// <summary>
        /// Adds one pin per tutor at the parsed position, with the tutor's name and students in the
        /// address. An exception ends the loop, so later tutors get no pin.
        /// </summary>
        public async Task PintaTutoresMapa()
        {
            try
            {
                int icontador = 0;
                foreach (ElTutor Persona in ListaTutoresMapa)
                {
                    icontador++;
                    string Posicion = Persona.Posicion;
                    GeoPunto gp = GeoUtilerias.CadenaGeoPunto(Posicion);
                    CustomPin cpMiAuto = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Xamarin.Forms.Maps.Position(gp.Latitud, gp.Longitud),
                        Label = "Tutor",
                        Id = "MiAuto",
                        Url = "",
                        Address = Persona.Nombre + "\nViene por:\n" + Persona.alumnos
                    };
                    // UWP draws only CustomPins; other platforms need the pin in both lists.
                    if (!Device.RuntimePlatform.Equals("UWP"))
                    {
                        GeoMapa.Pins.Add(cpMiAuto);
                    }
                    GeoMapa.CustomPins.Add(cpMiAuto);
                }
            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error Pinta tutores en mapa", ex.Message, "Aceptar");
                }                
            }
        }

        /// <summary>
        /// Removes every tutor who still has a student in LaListadAlumnos. Walking backwards keeps
        /// RemoveAt from skipping entries.
        /// </summary>
        public async Task LimpiaListaTutoresMapa()
        {
            try
            {
                for (int x=ListaTutoresMapa.Count - 1; x >= 0; x--)
                {
                    var resultado = LaListadAlumnos.Find(nd => nd.IDTutor == ListaTutoresMapa[x].IdTutor.ToString());

                    if (resultado !=  null)
                    {
                        ListaTutoresMapa.RemoveAt(x);
                    }
                }
            }
            catch (Exception) {
            }
        }


        /// <summary>
        /// Rebuilds the tutor pins in order: IDs, people lookup, positions, then a pin clear that
        /// keeps the door pin, then one pin per tutor. If no tutor is found, it returns before
        /// clearing, so the earlier pins stay.
        /// </summary>
        public async Task TutoresMapa()
        {
            try
            {
                ListaTutoresMapa.Clear();

                await GeneraListaIDS(0);

                await Task.Delay(1000);

                await ObtenDatostutores();

                if(ListaTutoresMapa.Count == 0)
                {
                    return;
                }

                await actualizaPosiciones();
                if (!Device.RuntimePlatform.Equals("UWP"))
                {
                    GeoMapa.Pins.Clear();
                }
                GeoMapa.CustomPins.Clear();
                if (!Device.RuntimePlatform.Equals("UWP") && pPuerta != null)
                {
                    GeoMapa.Pins.Add(pPuerta);
                }
                if (pPuerta != null)
                {
                    GeoMapa.CustomPins.Add(pPuerta);
                }                

                await PintaTutoresMapa();
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Converts the point strings of every geofence, and of the chosen door's delivery
        /// perimeter, into map polygons, and creates the door pin. Points that CadenaGeoPunto
        /// returns as null are skipped, and a polygon list is assigned only when it holds at least
        /// one shape. bPintandoMapa pauses polling meanwhile and is cleared on both exits.
        /// </summary>
        public async Task generaGeocercaPerimetro()
        {
            bPintandoMapa = true;

            try
            {

                List<MapaGeocercas> ListaGeocercas = new List<MapaGeocercas>();

                //Pintamos el color de la Geocerca
                if (VariablesGlobales.State.DatosActuales.Geocercas.Count > 0)
                {
                    for (int x = 0; x < VariablesGlobales.State.DatosActuales.Geocercas.Count; x++)
                    {
                        List<Xamarin.Forms.Maps.Position> LaPosicion = new List<Xamarin.Forms.Maps.Position>();
                        for (int w = 0; w < VariablesGlobales.State.DatosActuales.Geocercas[x].PuntosGeocerca.Count; w++)
                        {
                            string sPunto = VariablesGlobales.State.DatosActuales.Geocercas[x].PuntosGeocerca[w];
                            GeoPunto GPunto = GeoUtilerias.CadenaGeoPunto(sPunto);
                            if (GPunto != null)
                            {
                                LaPosicion.Add(new Xamarin.Forms.Maps.Position(GPunto.Latitud, GPunto.Longitud));
                            }
                        }

                        if(LaPosicion.Count > 0)
                        {
                            ListaGeocercas.Add(new MapaGeocercas(LaPosicion));
                        }
                    }
                }

                if(ListaGeocercas.Count > 0)
                {
                    GeoMapa.Geocercas = ListaGeocercas;
                }

                //Pintamos el puntito de donde se va a entregar el niño
                Puerta Puertita = VariablesGlobales.State.DatosActuales.Puertas.Find(t => t.ID == PuertaEscogidaID);

                // If no door has PuertaEscogidaID, pPuerta keeps the previous door's pin and no
                // perimeter is drawn.
                if (Puertita != null)
                {
                    string sPuertaEntrega = Puertita.LatitudLongitud;
                    GeoPunto GPEntregar = GeoUtilerias.CadenaGeoPunto(sPuertaEntrega);
                    pPuerta = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Xamarin.Forms.Maps.Position(GPEntregar.Latitud, GPEntregar.Longitud),
                        Label = "Punto de entrega",
                        Id = Puertita.Descripcion,
                        Url = "",
                        Address = Puertita.Descripcion
                    };
                    if (!Device.RuntimePlatform.Equals("UWP") && pPuerta != null)
                    {
                        GeoMapa.Pins.Add(pPuerta);
                    }
                    if (pPuerta != null)
                    {
                        GeoMapa.CustomPins.Add(pPuerta);
                    }


                    //Pintamos el perimetro que delimita donde puede entregar el niño.
                    List<Xamarin.Forms.Maps.Position> ListaPosicion = new List<Xamarin.Forms.Maps.Position>();

                    string sTitulo = Puertita.Descripcion;

                    for (int x = 0; x < Puertita.PuntosPerimetroEntrega.Count; x++)
                    {
                        string sPunto = Puertita.PuntosPerimetroEntrega[x];

                        GeoPunto GPunto = GeoUtilerias.CadenaGeoPunto(sPunto);
                        if (GPunto != null)
                        {
                            ListaPosicion.Add(new Xamarin.Forms.Maps.Position(GPunto.Latitud, GPunto.Longitud));
                        }
                    }

                    if (ListaPosicion.Count > 0)
                    {
                        MapaGeocercas NuevaGeocerca = new MapaGeocercas(ListaPosicion);

                        List<MapaGeocercas> ListaPerimetro = new List<MapaGeocercas>();
                        ListaPerimetro.Add(NuevaGeocerca);

                        GeoMapa.Perimetros = ListaPerimetro;
                    }
                }
                bPintandoMapa = false;
            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error Dibujar perimetro", ex.Message, "Aceptar");
                }
                
                bPintandoMapa = false;
            }

        }

        /// <summary>
        /// Starts a timer that ticks every ten seconds while TimerIni is true; each call adds a
        /// timer of its own. A tick refreshes the list only when none of the busy flags is set.
        /// </summary>
        public async void RevisarAlumnosEntregar()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(10000), () => // 10 segundos
            {
                bool CondicionesFuncion = true;

                // The nested checks skip the refresh if any of bEnHistoria, bProcAlEnt,
                // bPintandoMapa, bentregando, inicioPlay or bCambioPuerta is true.
                if(bEnHistoria)
                {
                    CondicionesFuncion = false;
                }
                else
                {
                    if (bProcAlEnt)
                    {
                        CondicionesFuncion = false;
                    }
                    else
                    {
                        if (bPintandoMapa)
                        {
                            CondicionesFuncion = false;
                        }
                        else
                        {
                            if (bentregando)
                            {
                                CondicionesFuncion = false;
                            }
                            else
                            {
                                if (inicioPlay)
                                {
                                    CondicionesFuncion = false;
                                }
                                else
                                {
                                    if (bCambioPuerta)
                                    {
                                        CondicionesFuncion = false;
                                    }
                                }
                            }

                        }

                    }
                }

                // Checked on every tick, even when the refresh is skipped. When
                // App.VerificarHorario reports true, its message is shown, the timer is stopped
                // and the app navigates to the Bienvenido page.
                if (App.VerificarHorario(out mensaje))
                {

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        TimerIni = false;
                        await DisplayAlert("Atención", mensaje, "Entendido");
                        await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
                    });

                }

                if (CondicionesFuncion == true && TimerIni == true)
                {
                    string Token = "";
                    VariablesGlobales.State.DatosGen.ValidaTokenServer(Token);
                    // Not awaited, because the timer callback is synchronous. Overlapping
                    // refreshes are turned away by the guards at the top of
                    // actualizaListaEntregar.
                    actualizaListaEntregar();
                }

                // Returning false ends this timer.
                return TimerIni;
            });
        }

        /// <summary>
        /// Reloads the students, then mutes again every ID in App.lEntregarMute that appears in the
        /// new rows, so a student muted by the user stays muted across refreshes. It returns at
        /// once while another refresh or load is running.
        /// </summary>
        public async Task actualizaListaEntregar()
        {
            if (bActListaAlumnos == true)
            {
                return;
            }
            if (bProcAlEnt == true)
            {
                return;
            }
            bActListaAlumnos = true;
            try
            {
                await ObtenAlumnosEntregar();

                int iCuantos = App.lEntregarMute.Count;
                if (iCuantos > 0)
                {
                    // Walks the mute list backwards. An ID with no matching row makes Single
                    // throw, and the empty catch skips it.
                    for (int j = iCuantos - 1; j >= 0; j--)
                    {
                        string sEnmudecido = App.lEntregarMute[j];
                        try
                        {
                            AlumnoAEntregar aEvalal = DatosModulo.Single(x => x.ID == sEnmudecido);
                            if (aEvalal != null)
                            {
                                int itmp = DatosModulo.IndexOf(aEvalal);
                                aEvalal.bVocear = false;
                                activaVoceo(itmp, false);
                            }
                        }
                        catch
                        {

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                if(mostrarBanderas)
                {
                    await DisplayAlert("Error interno actualiaListaEntrega", ex.Message, "Aceptar");
                }                
            }
            bActListaAlumnos = false;

        }

        /// <summary>
        /// Voicing loop driven by cts: it reads up to iNmAlumnosAVocear rows in turn, and at the
        /// end of each pass it sends pending deliveries and reloads. Cancellation is checked only
        /// at the top of each round.
        /// </summary>
        private async Task LeerLista(CancellationToken ct)
        {
            // The Token property informs us that 
            // a cancel request has been made.  
            ct.ThrowIfCancellationRequested();

            await Task.Delay(500);

            while (!ct.IsCancellationRequested)
            {
                if (DatosModulo != null)
                {
                    // This clamp applies to the current pass only. With the setting at 10 and only
                    // 4 rows, 4 are read, and more are read again once the list grows.
                    int iAVocear = iNmAlumnosAVocear;
                    if (DatosModulo.Count < iAVocear)
                    {
                        iAVocear = DatosModulo.Count;
                    }
                    if (PosicionActual < DatosModulo.Count)
                    {

                        if (DatosModulo[PosicionActual] != null)
                        {
                            string NombreCompleto = DatosModulo[PosicionActual].NombreCompleto;

                            // Voiced rows wait iTiempoDelay seconds after speaking (5 gives 5000
                            // ms). Muted rows are not spoken and wait one second.
                            if (DatosModulo[PosicionActual].bVocear)
                            {
                                await DependencyService.Get<BrataLio.Core.Interfaces.ITextToSpeech>().Hablar(NombreCompleto);
                                await Task.Delay(iTiempoDelay*1000);
                            }
                            else
                            {
                                await Task.Delay(1000);
                            }
                        }

                        // Example with 3 rows to read: positions 0, 1 and 2 are read, then the
                        // position returns to 0 and the end-of-pass work below runs.
                        if (PosicionActual < iAVocear - 1)
                        {
                            PosicionActual += 1;
                        }
                        else
                        {
                            PosicionActual = 0;

                            if (bentregando == false)
                            {

                                // Sends any records still marked Entregado.
                                var resultado = await EntregarAlumno();
                                
                            }



                            // With every row muted, the loop stops itself and resets the Play
                            // button on the main thread.
                            var quedo = await TodosSilenciados();
                            if (quedo == true)
                            {
                                inicioPlay = false;
                                if (cts != null)
                                {
                                    cts.Cancel();
                                }
                                Device.BeginInvokeOnMainThread(() =>
                                {

                                    PlayItem.IconImageSource = iconoPlay;
                                    PlayItem.Text = "Iniciar";
                                });
                            }
                            else
                            {
                                if (bentregando == false)
                                {
                                    // Otherwise, the list is reloaded and the muted icons are
                                    // applied again from LaListadBloqueados.
                                    await ObtenAlumnosEntregar();
                                    await AlumnosBloqueados();
                                }
                            }
                        }
                    }
                    else
                    {
                        // PosicionActual is at or past the end, for example when the list is empty
                        // or has shrunk, so voicing stops and the button returns to Iniciar.
                        if (inicioPlay)
                        {
                            inicioPlay = false;
                            if (cts != null)
                            {
                                cts.Cancel();
                            }
                            Device.BeginInvokeOnMainThread(() =>
                            {

                                PlayItem.IconImageSource = iconoPlay;
                                PlayItem.Text = "Iniciar";
                            });
                        }
                        await Task.Delay(500);
                    }
                }
                else
                {
                    // A null collection also ends voicing.
                    if (inicioPlay)
                    {
                        inicioPlay = false;
                        if (cts != null)
                        {
                            cts.Cancel();
                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {

                            PlayItem.IconImageSource = iconoPlay;
                            PlayItem.Text = "Iniciar";
                        });
                    }
                    await Task.Delay(500);
                }

            }
        }

        /// <summary>
        /// Returns true when no row is set to be voiced, including for an empty list, and stops at
        /// the first voiced row. For example, rows that are muted, voiced, muted give false after
        /// two checks.
        /// </summary>
        public async Task<bool> TodosSilenciados()
        {

            int Contador = 0;
            bool AllSilencio = true;

            while (AllSilencio && Contador < DatosModulo.Count)
            {

                if (DatosModulo[Contador].bVocear)
                {
                    AllSilencio = false;
                }
                Contador++;
            }

            return AllSilencio;
        }

        /// <summary>
        /// Returns true when the user picks Reintentar and false for Cancelar.
        /// </summary>
        public async Task<bool> MensajeErrorConexion()
        {
            if (await DisplayAlert(BrataLio.Lenguaje.AppIdioma.Aviso, BrataLio.Lenguaje.AppIdioma.SinConexion, BrataLio.Lenguaje.AppIdioma.Reintentar, BrataLio.Lenguaje.AppIdioma.Cancelar))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the no-connection notice with a single button and always returns true.
        /// </summary>
        public async Task<bool> MensajeErrorHistoria()
        {
            await DisplayAlert(BrataLio.Lenguaje.AppIdioma.Aviso, BrataLio.Lenguaje.AppIdioma.SinConexion, BrataLio.Lenguaje.AppIdioma.Entendido);

            return true;
        }

        //Entrar al formulario de CODIGO QR
        // Invocamos su sobrecarga si iniciamos escaneo sin botones escaneo overlay propio
        private async void Abrir_CodigoQR(object sender, EventArgs e)
        {
            // create an overlay for the scanner
            var scanOverlay = new ZXingDefaultOverlay
            {
                ShowFlashButton = false,
                TopText = "Acerca tu código a la cámara",
                BottomText = "El escaneo es automático",
                Opacity = 0.75
            };

            // Scans only QR codes, waits 5000 ms between scans and between analyzed frames, tries
            // inverted codes, and uses the front camera when Configuracion.Camara equals 1.
            MobileBarcodeScanningOptions MBopciones = new MobileBarcodeScanningOptions
            {
                DelayBetweenContinuousScans = 5000,
                DelayBetweenAnalyzingFrames = 5000,
                PossibleFormats = new List<ZXing.BarcodeFormat>() { ZXing.BarcodeFormat.QR_CODE },
                UseFrontCameraIfAvailable = Configuracion.Camara.Equals(1),
                AutoRotate = true,
                UseNativeScanning = true,
                TryInverted = true
            };

            pagecodigoqr = new ZXingScannerPage(
                MBopciones,
                overlay: scanOverlay
            )
            {
                Title = "Escanear Código QR",
                DefaultOverlayShowFlashButton = true
            };


            // Leaves the back button without a title.
            NavigationPage.SetBackButtonTitle(pagecodigoqr, "");


            // No bloquear al escanear. Usar eventos de subscripción
            pagecodigoqr.OnScanResult -= Page_IAOnScanResult;
            pagecodigoqr.OnScanResult += Page_IAOnScanResult;
            pagecodigoqr.IsScanning = true; // set to false to exit scanner            

            await Navigation.PushAsync(pagecodigoqr);

        }

        /// <summary>
        /// Handles a scan. IsBusy on the scanner page acts as a guard so that continuous scans do
        /// not start a second lookup, and the work runs on the main thread. On success it stores a
        /// photo path and a name in Preferences, closes the scanner and opens EntregarQR modally.
        /// </summary>
        private async void Page_IAOnScanResult(ZXing.Result result)
        {

            if (!pagecodigoqr.IsBusy)
            {
                pagecodigoqr.IsBusy = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.ShowLoading("Espere un momento, por favor");
                    DatosPersonaJSON DPJ;
                    try
                    {
                        // The code text is read as JSON first; text that does not parse is passed
                        // to the DatosPersonaJSON constructor instead.
                        DPJ = Newtonsoft.Json.JsonConvert.DeserializeObject<DatosPersonaJSON>(result.Text);
                    }
                    catch
                    {

                        DPJ = new DatosPersonaJSON(result.Text);
                    }

                    string sMensaje = "No se pudo obtener la información de esta persona";

                    // .Result waits synchronously for the parameter task.
                    Dictionary<string, object> oParams = DatosCuentaHelper.ObtenParametrosDatosRecogerConQR(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, DPJ.Id, true).Result;

                    var Resultado = await ServidorRecursos.ObtenDatosRecogerConQRAsync(VariablesGlobales.State.DatosGen.TokenServer, oParams);

                    if (Resultado.SinError)
                    {
                        if (Resultado.Data != null)
                        {
                            DatosCuentaVPT DatosX = Resultado.Data;

                            // The person is treated as a tutor when the reply has no Autorizados
                            // list.
                            bool EsTutor = (DatosX.Autorizados == null ? true : false);
                            // Each part of the name is lowercased before Core_UppercaseWords is
                            // applied to the joined string.
                            string sNombre = (DPJ.Nombre.ToLower() + " " + DPJ.ApPaterno.ToLower() + " " + DPJ.ApMaterno.ToLower()).Core_UppercaseWords();

                            // usuario.png is used when no photo path is found.
                            string Imagen = "usuario.png";
                            if (!String.IsNullOrEmpty(DatosX.Persona.Foto))
                            {
                                // The photo is saved under a key built from the current account
                                // index and the person's ID, and its path is read back with the
                                // same key.
                                Archivo aFoto = new Archivo() { Nombre = "FotoEntregar.jpg", Data = DatosX.Persona.Foto };
                                await GuardarArchivoBinario(aFoto, (VariablesGlobales.State.DatosGen.CuentaActual + "-" + DatosX.Persona.Id));
                            }
                            string Tmp = ObtenRutaArchivoSync("FotoEntregar.jpg", (VariablesGlobales.State.DatosGen.CuentaActual + "-" + DatosX.Persona.Id));
                            if (Tmp != null)
                            {
                                Imagen = Tmp;
                            }
                            Preferences.Set("foto", Imagen);
                            Preferences.Set("nombre", sNombre);

                            // Released before the scanner closes, so a later scan can run.
                            pagecodigoqr.IsBusy = false;
                            await Navigation.PopAsync();
                            // The delivery page receives the loaded students and a navigation bar
                            // colored for the night or day theme.
                            NavigationPage paginaaabrir = new NavigationPage(new EntregarQR(EsTutor, DatosX, LaListadAlumnos, false))
                            {
                                BarTextColor = Color.White,
                                BarBackgroundColor = (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno == true ? Color.FromHex("#262626") : Color.FromHex("#3e9ce0"))
                            };

                            await Navigation.PushModalAsync(paginaaabrir);
                        }
                        else
                        {
                            // For a reply without data, the guard is released, the loading dialog
                            // is hidden and a notice is shown; the scanner stays open.
                            pagecodigoqr.IsBusy = false;
                            UserDialogs.Instance.HideLoading();
                            await DisplayAlert("Atención", sMensaje, "Entendido");
                        }
                    }
                    else
                    {
                        pagecodigoqr.IsBusy = false;
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", Resultado.Mensaje, "Entendido");
                    }




                });

            }
        }

        /// <summary>
        /// Opens the undo page modally in its own NavigationPage, with the bar color following the
        /// night theme.
        /// </summary>
        private async void Abrir_Deshacer(object sender, EventArgs e)
        {
            NavigationPage paginaaabrir = new NavigationPage(new DeshacerEntregas())
            {
                BarTextColor = Color.White,
                BarBackgroundColor = (VariablesGlobales.State.DatosGen.CuentasRegistradas[VariablesGlobales.State.DatosGen.CuentaActual].TemaNocturno == true ? Color.FromHex("#262626") : Color.FromHex("#3e9ce0"))
            };

            await Navigation.PushModalAsync(paginaaabrir);
        }

        /// <summary>
        /// Opens the person search with the currently loaded students.
        /// </summary>
        private async void Abrir_BuscarTutor(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BuscarPersonas(true, LaListadAlumnos));
        }

    }
}
