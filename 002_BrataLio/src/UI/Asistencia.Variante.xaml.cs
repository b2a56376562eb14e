/*
 * Drives an attendance-capture page as a chain of cascading pickers: school (plantel), cycle,
 * section, group, class and capture type, where each selection loads the next level and fills the
 * next picker. When the chosen school has a Url, each level is fetched from it on a background
 * task and then stored locally with the matching Subir call; without a Url the locally stored copy
 * is read instead. The current selections live in the Colegio, Ciclo, Grupo and Clase fields, and
 * later steps read them, so the chain has to run in order. A background loop keeps the date and
 * time pickers on the current moment until the day changes. The capture button then loads students
 * for either a whole group or an attendance subgroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Asistencia : ContentPage
    {
        /// <summary>
        /// The date picker gets its value from two calls to Obtener.ObtenerFecha, the second taking
        /// the first result as tFecha. The clock loop is started without being awaited, so school
        /// loading begins while the loop runs.
        /// </summary>
        public Asistencia()
        {
            InitializeComponent();

            double tFecha = Obtener.ObtenerFecha(DateTime.Now.Date);
            PFecha.Date = Obtener.ObtenerFecha(DateTime.Now.Date, tFecha);
            PHora.Time = DateTime.Now.TimeOfDay;
            // Captured once so the clock loop can stop when the calendar date moves past this day.
            DateTime current = DateTime.Now;

            HiloCambioHora(current);

            CargarPlanteles();
        }

        public async void CargarPlanteles() 
        {
            // Starts with an Id 0 placeholder entry, and master entries with Id 0 are skipped
            // below, so only the placeholder carries that Id.
            Planteles = new List<Plantel>();
            Plantel plantelelemento = new Plantel() { Id = 0, Nombre = "Seleccionar plantel" };
            Planteles.Add(plantelelemento);
            foreach (PlanteleMaestro elemento in Obtener.ObtenerPlantelesMaestro().ToList())
            {
                if (elemento.Id != 0)
                {
                    plantelelemento = new Plantel() { Id = elemento.Id, Nombre = elemento.Nombre, Clave = elemento.ClaveOficial, Url = elemento.WebComponent.Replace("http://", "https://") };
                    Planteles.Add(plantelelemento);
                }
            }
            PPlantel.ItemsSource = Planteles;
            PPlantel.ItemDisplayBinding = new Binding("Nombre");
            // The Id 0 placeholder is taken out of the same list that was just bound, so it is not
            // offered as a school.
            Planteles.Remove(Planteles.FirstOrDefault(x => x.Id == 0));
            // Reads the schools linked on this device, leaving out IdPlanteleMaestro 1545.
            // IdPlanteleMaestro is text and is parsed with Int32.Parse below, so a non-numeric
            // value throws FormatException.
            List<Misplanteles> tempm = App.MyDatabase.Query<Misplanteles>("Select * from Misplanteles where IdPlanteleMaestro != '1545'");
            // With exactly one linked school the picker and its label are hidden and that school
            // is selected directly.
            if (tempm.Count() == 1)
            {
                PPlantel.IsVisible = lblPlantel.IsVisible = false;
                PPlantel.SelectedItem = Planteles.FirstOrDefault(x => x.Id == Int32.Parse(tempm.FirstOrDefault().IdPlanteleMaestro));
                SeleccionPlantel(null, null);
            }
            else if (tempm.Count() > 1)
            {
                // Iterates over a copy because entries are removed from Planteles inside the loop.
                // Only schools matching some linked IdPlanteleMaestro survive.
                foreach (Plantel elemento in Planteles.ToList())
                {
                    bool es = false;
                    foreach (Misplanteles mi in tempm) 
                    {
                        if (elemento.Id == Int32.Parse(mi.IdPlanteleMaestro)) 
                        {
                            es = true;
                            break;
                        }
                    }
                    if (!es)
                        Planteles.Remove(elemento);
                }
                // Binds a fresh copy so the picker shows the filtered list, then preselects its
                // first entry.
                PPlantel.ItemsSource = Planteles.ToList();
                PPlantel.SelectedIndex = 0;
                PPlantel.IsVisible = lblPlantel.IsVisible = true;
            }
            // With no linked schools SelectedItem can be null, so Colegio.Url throws inside
            // SeleccionPlantel's try and the error alert is shown.
            SeleccionPlantel(null, null);
        }

        Datos.Horario HorarioDia = new Datos.Horario();

        List<Plantel> Planteles = new List<Plantel>();

        /// <summary>
        /// Stores the chosen school and loads its cycles. Any failure ends in an alert asking that
        /// the school be linked.
        /// </summary>
        public async void SeleccionPlantel(Object sender, EventArgs e)
        {
            try
            {
                Colegio = (Plantel)PPlantel.SelectedItem;
                if (Colegio.Url != null)
                {
                    await Task.Run(() =>
                    {
                        Ciclos = Obtener.ObtenerCiclos(Colegio.Url);
                        Obtener.SubirCiclosLocales(Ciclos);
                    });
                }
                else
                {
                    await Task.Run(() =>
                        Ciclos = Obtener.ObtenerCiclosLocales()
                        );
                }
                CargarCiclos();
                PCiclo.IsVisible = lCiclo.IsVisible = true;
                // On iOS the cycle label is moved to grid column 0.
                if (Dispositivo.RuntimePlatform == Dispositivo.iOS)
                    lCiclo.SetValue(Grid.ColumnProperty, 0);
            }
            catch (Exception ex) 
            {
                try
                {
                    // The inner exception's message is shown when there is one. If there is none,
                    // reading Message throws, and the inner catch shows the alert without details.
                    ex = ex.InnerException;
                    await DisplayAlert("Error", "Debes solicitar al colegio que esté vinculado\n" + ex.Message, "Ok");
                }
                catch
                {
                    await DisplayAlert("Error", "Debes solicitar al colegio que esté vinculado", "Ok");
                }
            }
        }

        List<Ciclo> Ciclos = new List<Ciclo>();

        /// <summary>
        /// A single cycle is picked automatically, its picker is hidden, and SeleccionCiclo runs at
        /// once. An empty list leaves the picker with no selection.
        /// </summary>
        public void CargarCiclos()
        {
            PCiclo.ItemsSource = Ciclos;
            PCiclo.ItemDisplayBinding = new Binding("Nombre");
            if (Ciclos.Count == 1)
            {
                PCiclo.SelectedItem = Ciclos.FirstOrDefault();
                PCiclo.IsVisible = lCiclo.IsVisible = false;
                SeleccionCiclo(null, null);
            }
            else if (Ciclos.Count > 1)
                PCiclo.SelectedIndex = 0;
        }

        /// <summary>
        /// Section lists are requested by the school Url alone, not by the chosen cycle.
        /// </summary>
        public async void SeleccionCiclo(Object sender, EventArgs e) 
        {
            Ciclo = (Ciclo)PCiclo.SelectedItem;
            if (Colegio.Url != null)
            {
                await Task.Run(() =>
                {
                    Secciones = Obtener.ObtenerSecciones(Colegio.Url);
                    Obtener.SubirSeccionesLocales(Secciones);
                });
            }
            else
            {
                await Task.Run(() =>
                    Secciones = Obtener.ObtenerSeccionesLocales()
                    );
            }

            CargarSecciones();
        }

        List<Seccion> Secciones = new List<Seccion>();

        /// <summary>
        /// Preselects index 0. With an empty list nothing is selected.
        /// </summary>
        public void CargarSecciones()
        {
            PSeccion.ItemsSource = Secciones;
            PSeccion.ItemDisplayBinding = new Binding("Nombre");
            PSeccion.SelectedIndex = 0;
        }

        /// <summary>
        /// Groups are requested for the current cycle, the selected section and App.idUsuario. A
        /// null section selection does nothing.
        /// </summary>
        public async void SeleccionSeccion(Object sender, EventArgs e)
        {
            if (PSeccion.SelectedItem != null)
            {
                if (Colegio.Url != null)
                {
                    await Task.Run(() =>
                    {
                        Grupos = Obtener.ObtenerGrupos(Colegio.Url, Ciclo.Id, ((Seccion)PSeccion.SelectedItem).Id, App.idUsuario);
                        Obtener.SubirGruposLocales(Grupos);
                    });
                }
                else
                {
                    await Task.Run(() =>
                        Grupos = Obtener.ObtenerGruposLocales()
                        );
                }

                CargarGrupos();
            }
        }

        List<Grupo> Grupos = new List<Grupo>();

        /// <summary>
        /// One group is selected and the capture area shown. With several, capture stays hidden
        /// until SeleccionGrupo runs. With none, visibility is left unchanged.
        /// </summary>
        public void CargarGrupos()
        {
            PGrupo.ItemsSource = Grupos;
            PGrupo.ItemDisplayBinding = new Binding("Nombre");
            if (Grupos.Count == 1)
            {
                PGrupo.SelectedItem = Grupos.FirstOrDefault();
                PGrupo.IsVisible = lblGrupo.IsVisible = GridCapturar.IsVisible = true;
            }
            else if (Grupos.Count > 1)
            {
                PGrupo.IsVisible = lblGrupo.IsVisible = true;
                GridCapturar.IsVisible = false;
            }
        }

        public void SeleccionGrupo(Object sender, EventArgs e)
        {
            if (PGrupo.SelectedItem != null)
            {
                // Choosing a group stores it, shows the capture area, and loads the class picker.
                lblGrupo.IsVisible = GridCapturar.IsVisible = true;
                this.Grupo = (Grupo)PGrupo.SelectedItem;
                CargarClases();
                PClase.IsVisible = lSeccion.IsVisible = true;
                if (Dispositivo.RuntimePlatform == Dispositivo.iOS)
                {
                    // On iOS the section label gets bottom padding and moves to grid column 0.
                    lSeccion.Padding = new Thickness(0, 0, 0, 10);
                    lSeccion.SetValue(Grid.ColumnProperty, 0);
                }
            }
        }

        /// <summary>
        /// Index 0 captures for the whole group. Index 1 captures for an attendance subgroup, and
        /// the subgroup controls appear only when a class is set.
        /// </summary>
        public void SeleccionTipo(Object sender, EventArgs e) 
        {
            switch (pTipo.SelectedIndex)
            {
                case 0:
                    // Capture is offered only when the group picker is past its first entry.
                    GridCapturar.IsVisible = PGrupo.SelectedIndex > 0;
                    lGruposdeAsistencia.IsVisible = slSubGrupos.IsVisible = false;
                    GridAlumnos1.IsVisible = GridAlumnos2.IsVisible = lblVerMas.IsVisible = false;
                    CargarAlumnos(Grupo.Id);
                    break;
                case 1:
                    if (Clase != null)
                    {
                        CargarGruposAsistencia();
                        GridCapturar.IsVisible = slSubGrupos.IsVisible = lGruposdeAsistencia.IsVisible = true;
                        GridAlumnos1.IsVisible = GridAlumnos2.IsVisible = lblVerMas.IsVisible = false;
                    }
                    else 
                    {
                        GridCapturar.IsVisible = true;
                        lGruposdeAsistencia.IsVisible = slSubGrupos.IsVisible = false;
                        GridAlumnos1.IsVisible = GridAlumnos2.IsVisible = lblVerMas.IsVisible = false;
                    }
                    
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores the chosen class. Index 0 counts as no class: Entendido(-1) enables the type
        /// picker and CargarGrupos(-1) clears and hides the subgroups.
        /// </summary>
        public async void SeleccionClase(Object sender, EventArgs e)
        {
            Clase = (Clase)PClase.SelectedItem;

            if (PClase.SelectedIndex > 0)
            {
                // Schedules and attendance groups for this group and class are fetched and stored
                // locally before the subgroup picker is filled from them.
                await Task.Run(() =>
                {
                    Horarios = Obtener.ObtenerHorarios(Colegio.Url, Grupo.Id, Clase.Id);
                    Obtener.SubirHorariosLocales(Horarios);
                    GruposDeAsistencia = Obtener.ObtenerGruposAsistencia(Colegio.Url, Clase.Id);
                    Obtener.SubirGruposAsistenciaLocales(GruposDeAsistencia);
                });

                Entendido(Clase.Id);
                CargarGrupos(Clase.Id);
                // Runs after Entendido, so whatever Entendido set, the type picker ends at index 1
                // and enabled.
                pTipo.SelectedIndex = 1;
                pTipo.SetValue(IsEnabledProperty, true);
            }
            else
            {
                Entendido(-1);
                CargarGrupos(-1);
            }
        }

        List<Clase> Clases = new List<Clase>();

        /// <summary>
        /// With one class, it is selected and SeleccionClase runs directly. If no group is past the
        /// first entry, the type is forced to 1 for a single class and to 0 for several.
        /// </summary>
        public void CargarClases()
        {
            PClase.ItemsSource = Clases;
            PClase.ItemDisplayBinding = new Binding("Nombre");
            if (Clases.Count == 1)
            {
                PClase.SelectedItem = Clases.FirstOrDefault();
                GridCapturar.IsVisible = PGrupo.SelectedIndex > 0;
                if (PGrupo.SelectedIndex <= 0)
                    pTipo.SelectedIndex = 1;
                PClase.IsVisible = lSeccion.IsVisible = false;
                SeleccionClase(null, null);
            }
            else if (Clases.Count > 1)
            {
                GridCapturar.IsVisible = PGrupo.SelectedIndex > 0;
                if (PGrupo.SelectedIndex <= 0)
                    pTipo.SelectedIndex = 0;
            }
        }

        Clase Clase = new Clase();

        public List<Horario> Horarios = new List<Horario>();

        double tFecha;

        /// <summary>
        /// Skipped when App.CambiandoFecha is set. Otherwise App.CambiandoHora stays true while the
        /// loop runs and is cleared when the date changes.
        /// </summary>
        private async void HiloCambioHora(DateTime current) 
        {
            if (!App.CambiandoFecha)
            {
                await Task.Run(() =>
                {
                    // Loops with no delay between passes, refreshing both pickers each time until
                    // the day differs from current.
                    while (current.Date == DateTime.Now.Date)
                    {
                        App.CambiandoHora = true;
                        tFecha = Obtener.ObtenerFecha(DateTime.Now.Date);
                        var fecha = Obtener.ObtenerFecha(DateTime.Now.Date, tFecha);
                        var hora = DateTime.Now.TimeOfDay;
                        // Each pass waits until the main thread has applied the update. The
                        // finally block sets the result even if a setter throws, so Wait never
                        // blocks forever.
                        TaskCompletionSource<bool> hecho = new TaskCompletionSource<bool>();
                        Dispositivo.BeginInvokeOnMainThread(new Action(delegate
                        {
                            try
                            {
                                PFecha.Date = fecha;
                                PHora.Time = hora;
                            }
                            finally
                            {
                                hecho.SetResult(true);
                            }
                        }));
                        hecho.Task.Wait();
                    }
                    App.CambiandoHora = false;
                });
            }
            else
                App.CambiandoHora = false;
        }

        /// <summary>
        /// Class ids 1, 2 and 3 force capture type 1 and lock the type picker. Any other id unlocks
        /// it.
        /// </summary>
        void Entendido(int id)
        {
            switch (id)
            {
                case 1:
                    pTipo.Unfocus();
                    pTipo.SelectedIndex = 1;
                    pTipo.SetValue(IsEnabledProperty, false);
                    break;
                case 2:
                    pTipo.Unfocus();
                    pTipo.SelectedIndex = 1;
                    pTipo.SetValue(IsEnabledProperty, false);
                    break;
                case 3:
                    pTipo.Unfocus();
                    pTipo.SelectedIndex = 1;
                    pTipo.SetValue(IsEnabledProperty, false);
                    break;
                default:
                    pTipo.SetValue(IsEnabledProperty, true);
                    break;
            }
        }

        /// <summary>
        /// Nothing is awaited, so the list fetch and CarAlumnos run synchronously on the caller's
        /// thread.
        /// </summary>
        public async void CargarAlumnos(int idgrupo)
        {
            Datos.Alumnos = Obtener.ObtenerListadeGrupo(Colegio.Url, idgrupo);

            CarAlumnos();
        }

        /// <summary>
        /// Refetches the attendance groups for the current class and stores them locally, without
        /// updating any picker.
        /// </summary>
        public async void CargarGruposAsistencia()
        {
            await Task.Run(() =>
            {
                GruposDeAsistencia = Obtener.ObtenerGruposAsistencia(Colegio.Url, Clase.Id);
                Obtener.SubirGruposAsistenciaLocales(GruposDeAsistencia);
            });
        }

        /// <summary>
        /// Fills the subgroup picker with attendance groups whose ClaseId equals id. Zero or a
        /// negative id binds an empty list and hides the picker.
        /// </summary>
        public void CargarGrupos(int id)
        {
            if (id > 0)
            {
                GruposDeAsistencia1 = GruposDeAsistencia.Where(x => x.ClaseId == id).ToList();
                // Picker updates are posted to the main thread.
                Dispositivo.BeginInvokeOnMainThread(new Action(delegate
                {
                    PSubGrupo.ItemsSource = GruposDeAsistencia1;
                    PSubGrupo.ItemDisplayBinding = new Binding("Nombre");
                    PSubGrupo.IsVisible = PSubTitulo.IsVisible = true;
                }));
            }
            else
            {
                GruposDeAsistencia1 = new List<GrupoAsistencia>();
                Dispositivo.BeginInvokeOnMainThread(new Action(delegate
                {
                    PSubGrupo.ItemsSource = GruposDeAsistencia1;
                    PSubGrupo.ItemDisplayBinding = new Binding("Nombre");
                    PSubGrupo.IsVisible = PSubTitulo.IsVisible = false;
                }));
            }
        }

        void AbrirVerMas(object sender, EventArgs e)
        {
            // Relies on AlumnoSelector's indexes matching Datos.Alumnos.ListaDeAlumnos. A selected
            // index of -1 would throw.
            Navigation.PushAsync(new VerMas(Datos.Alumnos.ListaDeAlumnos[AlumnoSelector.SelectedIndex].AlumnoId));
        }

        /// <summary>
        /// Requires internet. It swaps the capture area for the student grids, then loads students
        /// for the chosen group or subgroup. Any exception is shown as a warning.
        /// </summary>
        private async void Capturar_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Obtener.HayInternet())
                {
                    GridCapturar.IsVisible = false;
                    GridAlumnos1.IsVisible = true;
                    GridAlumnos2.IsVisible = true;

                    if (pTipo.SelectedIndex == 0)
                    {
                        lblVerMas.IsVisible = true;
                        if (PGrupo.SelectedIndex > 0)
                            CargarAlumnos(Grupo.Id);
                        else
                            CargarAlumnos(Int32.Parse(App.Token.GrupoId));
                    }
                    else
                    {
                        lblVerMas.IsVisible = false;
                        // A SelectedIndex of -1 means no subgroup is chosen, which is reported as
                        // no attendance groups existing.
                        if (PSubGrupo.SelectedIndex >= 0)
                        {
                            // GruposDeAsistencia3 is used when it has entries, otherwise
                            // GruposDeAsistencia1. The picker's index is applied to whichever list
                            // is chosen.
                            if (GruposDeAsistencia3.Count > 0)
                                CargarAlumnos(GruposDeAsistencia3[PSubGrupo.SelectedIndex].Id);
                            else
                                CargarAlumnos(GruposDeAsistencia1[PSubGrupo.SelectedIndex].Id);
                        }
                        else
                            await DisplayAlert("ADVERTENCIA", "No hay grupos de asistencia creados aún.", "Ok");
                    }
                }
                else
                    await DisplayAlert("ADVERTENCIA", "Necesitas estar conectado a internet", "Ok");
            }
            catch (Exception ex)
            {
                await DisplayAlert("ADVERTENCIA", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// The selections start as empty instances rather than null, so their members can be read
        /// before the first choice is made.
        /// </summary>
        Plantel Colegio = new Plantel();
        Ciclo Ciclo = new Ciclo();
        Seccion Seccion = new Seccion();
        Grupo Grupo = new Grupo();
    }
}
