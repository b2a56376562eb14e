/*
 * Shows the students an account can hand over at the chosen door and sends delivery records for
 * them to the server. The constructor stores the caller's data and starts ObtenerInformacion
 * without awaiting it. That method saves photos, fetches the students already delivered at the
 * door, marks them and splits the account's students into available and unavailable lists through
 * EntregarData. In tutor mode the user switches students on and EnviarAServidor posts the records;
 * in student mode tapping an authorized adult posts a single record. A successful send and every
 * schedule rejection leave the page by popping to root in search mode or closing the modal
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ResourceAPI.Entidades;
using Rg.Plugins.Popup.Services;
using BrataLio.Core;
using BrataLio.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrataLio.Domain.Enums;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntregarQR : ContentPage
    {
        /// <summary>
        /// Chooses the mode: true shows stllTutor and sends records with the account as tutor;
        /// false shows stllAlumno and sends one record with the account as the student.
        /// </summary>
        bool esTutor;
        DatosCuentaVPT datosCuenta;
        /// <summary>
        /// Entries supplied by the caller; VerificarEstadoProcesoEntrega receives them when
        /// building the available list, and EnviarAServidor looks students up here by ID to find
        /// ones marked Entregando.
        /// </summary>
        List<AlumnoAEntregar> listaAlumnosEnPantalla = null;

        /// <summary>
        /// True when opened from the name search; it sets the title, removes the close toolbar item
        /// and makes every exit pop to the navigation root instead of closing a modal.
        /// </summary>
        public bool EsPorBusqueda { get; private set; }
        string mensaje;
        /// <summary>
        /// Copied from ConfiguracionBSE.FiltrarAlumnosConIngreso; when true and there are student
        /// IDs, the split also receives the IDs reported in the school.
        /// </summary>
        bool FiltraAlumnosColegio = false;
        bool FueUsuario = true;

        /// <summary>
        /// Reassigned several times while loading, so lvDisponibles is bound to the collection
        /// returned by VerificarEstadoProcesoEntrega, which is the one the switches and
        /// EnviarAServidor then use.
        /// </summary>
        ObservableCollection<AlumnoARecoger> listaAlumnos;
        ObservableCollection<AlumnoARecoger> listaAlumnosND;
        List<long> AlumnosEnColegio;
        /// <summary>
        /// Result of ObtenerAlumnosNoDisponibles; its first entry is used as the available list and
        /// its second as the unavailable one.
        /// </summary>
        Dictionary<string, ObservableCollection<AlumnoARecoger>> dictionaryAlumnos;
        bool ActualizandoDisponibles = false;
        bool TimerIniciado = false;

        ObservableCollection<GeneralItem> listaTutores;
        string idAlumno;
        /// <summary>
        /// Person ID sent as Tutor: it starts as the account's own ID and, in student mode, is
        /// replaced by the tapped adult's ID.
        /// </summary>
        string idTutor;

        AlumnoAEntregar alumnoEnPantalla;

        /// <summary>
        /// Deliveries already in Entregado status at the chosen door, or null when the request
        /// returned nothing or threw.
        /// </summary>
        List<ProcesoEntrega> AlumnosHistorial = null;

        public EntregarQR(bool esTutor, DatosCuentaVPT datosCuenta, List<AlumnoAEntregar> listaAlumnosEnPantalla, bool EsPorBusqueda)
        {
            InitializeComponent();
            this.esTutor = esTutor;
            this.datosCuenta = datosCuenta;
            this.listaAlumnosEnPantalla = listaAlumnosEnPantalla;
            this.EsPorBusqueda = EsPorBusqueda;
            // Clears any loading dialog still open when the page is built, before
            // ObtenerInformacion shows its own.
            UserDialogs.Instance.HideLoading();
            Title = EsPorBusqueda ? "Entregar por nombre" : "Entregar por QR";
            if (EsPorBusqueda)
            {
                ToolbarItems.Remove(tlbarCerrar);
            }
            // Not awaited, so the constructor returns before the lists are filled.
            ObtenerInformacion();
        }

        async void ObtenerInformacion()
        {
            UserDialogs.Instance.ShowLoading("Obteniendo información...");

            // Empty collections first, so the count checks at the end still work when the account
            // has no students.
            listaAlumnos = new ObservableCollection<AlumnoARecoger>();
            listaAlumnosND = new ObservableCollection<AlumnoARecoger>();

            stllTutor.IsVisible = esTutor;
            stllAlumno.IsVisible = !esTutor;
            idTutor = datosCuenta.Persona.Id;

            // A scanned student is handed to one of the adults authorized to pick them up, chosen
            // from lvTutores (photo, name and ID in Texto1, Texto2 and Texto3).
            if (!esTutor)
            {
                idAlumno = datosCuenta.Persona.Id;
                listaTutores = new ObservableCollection<GeneralItem>();
                foreach (PersonaVPT unTutor in datosCuenta.Autorizados)
                {
                    // Photos are written under a key made of the current account and the person's
                    // ID; the GeneralItem below reads the path back and falls back to usuario.png
                    // when ObtenRutaArchivoSync returns null.
                    if (!string.IsNullOrEmpty(unTutor.Foto))
                    {
                        await Utils.GuardarArchivoBinario(new Archivo
                        {
                            Nombre = "FotoEntregar.jpg",
                            Data = unTutor.Foto,
                        }, $"{VariablesGlobales.State.DatosGen.CuentaActual}-{unTutor.Id}");
                    }
                    // The name is ApPaterno, ApMaterno and Nombre joined with spaces and
                    // lowercased before Core_UppercaseWords; Texto3 keeps the adult's ID for
                    // lvTutores_ItemTapped.
                    listaTutores.Add(new GeneralItem(Utils.ObtenRutaArchivoSync("FotoEntregar.jpg", $"{VariablesGlobales.State.DatosGen.CuentaActual}-{unTutor.Id}") ?? "usuario.png",
                        Utils.Core_UppercaseWords((unTutor.ApPaterno + " " + unTutor.ApMaterno + " " + unTutor.Nombre).ToLower()), unTutor.Id));
                }
                lvTutores.ItemsSource = listaTutores;
                // lblError3 shows only when the account has no authorized adults.
                lblError3.IsVisible = listaTutores.Count == 0;
            }

            if (datosCuenta.Alumnos != null)
            {
                // Without a ConfiguracionBSE the school filter stays off.
                if (Service.Configuracion.ConfiguracionBSE != null)
                    FiltraAlumnosColegio = Service.Configuracion.ConfiguracionBSE.FiltrarAlumnosConIngreso.Value;

                foreach (AlumnoRecoger unAlumno in datosCuenta.Alumnos)
                {
                    if (!string.IsNullOrEmpty(unAlumno.Foto))
                    {
                        // Student photos use the same account-and-ID key as the adults' photos.
                        await Utils.GuardarArchivoBinario(new Archivo
                        {
                            Nombre = "FotoEntregar.jpg",
                            Data = unAlumno.Foto,
                        }, $"{VariablesGlobales.State.DatosGen.CuentaActual}-{unAlumno.ID}");
                    }
                }

                // The already-delivered history must be applied before EntregarData builds the
                // lists, because it marks the account's students with Status 2 and the lists are
                // derived from them.
                // A door without one matching geofence throws there, and counts as no history.
                try
                {
                    AlumnosHistorial = await ObtenerAlumnosEntregados();
                }
                catch (Exception)
                {
                    AlumnosHistorial = null;
                }

                if (AlumnosHistorial != null)
                {
                    foreach (var item in AlumnosHistorial)
                    {
                        // IDs are compared as numbers, so each account student's ID is converted
                        // to Int64 to match ProcesoEntrega.Alumno; a history entry for a student
                        // not in the account is ignored.
                        AlumnoRecoger al = datosCuenta.Alumnos.Find(x => Convert.ToInt64(x.ID) == item.Alumno);
                        if (al != null)
                            al.Status = 2;
                    }
                }

                listaAlumnos = EntregarData.ObtenerAlumnos(datosCuenta);

                // The unavailable list starts empty before the split fills it.
                listaAlumnosND = new ObservableCollection<AlumnoARecoger>();

                await Utils.ObservableCollectionNotNullorEmpty(listaAlumnos);
                await Utils.ObservableCollectionNotNullorEmpty(listaAlumnosND);

                EntregarData.ObtenerPuntosEntrega(listaAlumnos);

                var Ids = EntregarData.ObtenerIdAlumnos(listaAlumnos);
                // The in-school lookup is made only with filtering on and at least one ID;
                // otherwise AlumnosEnColegio is passed on as null.
                if (Ids.Count > 0 && FiltraAlumnosColegio)
                {
                    AlumnosEnColegio = EntregarData.ObtenerFiltradoAlumnosEnColegio(Ids);
                }

                dictionaryAlumnos = EntregarData.ObtenerAlumnosNoDisponibles(listaAlumnos, listaAlumnosND, AlumnosEnColegio, FiltraAlumnosColegio);

                // When the split returns no entries, every student stays in the available list,
                // none in the unavailable one, and swActivarTodos is not enabled.
                if (dictionaryAlumnos.Count > 0)
                {
                    listaAlumnos = dictionaryAlumnos.ElementAt(0).Value;
                    listaAlumnosND = dictionaryAlumnos.ElementAt(1).Value;
                    swActivarTodos.IsEnabled = true;
                }

                // Applied after the split, so only the available list is checked against the
                // caller's entries.
                listaAlumnos = EntregarData.VerificarEstadoProcesoEntrega(listaAlumnos, listaAlumnosEnPantalla);

                lvDisponibles.ItemsSource = listaAlumnos;
                if (listaAlumnos.Count > 0)
                {
                    // Each row gets 80 units, so three available students give a HeightRequest of
                    // 240.
                    lvDisponibles.HeightRequest = listaAlumnos.Count * 80;
                    // When every available student already has Status 2 there is nothing to send,
                    // so the select-all switch and the send button are removed.
                    if (EstanTodosEntregados(listaAlumnos))
                    {
                        stllActivarTodos.IsVisible = false;
                        swActivarTodos.IsVisible = false;
                        ToolbarItems.Remove(tEnviar);
                    }
                }
                else
                {
                    // With no available students the same controls are removed.
                    stllActivarTodos.IsVisible = false;
                    swActivarTodos.IsVisible = false;
                    ToolbarItems.Remove(tEnviar);
                }

                lvNoDisponibles.ItemsSource = listaAlumnosND;
                if (listaAlumnosND.Count > 0)
                {
                    lvNoDisponibles.HeightRequest = listaAlumnosND.Count * 80;
                }
            }
            else
            {
                // Both error labels get the same text when the account has no student list at all.
                lblError1.Text = "No cuenta con alumnos asociados";
                lblError2.Text = "No cuenta con alumnos asociados";
                stllActivarTodos.IsVisible = false;
                swActivarTodos.IsVisible = false;
                ToolbarItems.Remove(tEnviar);
            }

            // Shows each list or its error label depending on its count.
            Utils.MostrarComponentes(lvDisponibles, lblError1, listaAlumnos.Count,
                lvNoDisponibles, lblError2, listaAlumnosND.Count);

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Counts entries with Status 2 and compares the count with the total; an empty list
        /// returns true, though here it is only called when the list has entries.
        /// </summary>
        bool EstanTodosEntregados(ObservableCollection<AlumnoARecoger> listaAlumnos)
        {
            int c = 0;
            foreach (AlumnoARecoger al in listaAlumnos)
            {
                if (al.Status == 2)
                {
                    c++;
                }
            }
            return c == listaAlumnos.Count;
        }

        /// <summary>
        /// Asks the server for the records in Entregado status at the chosen door for the current
        /// time and returns null when the server reports an error or sends no data; Single also
        /// throws when more than one geofence has the door's ID, which the caller treats as no
        /// history.
        /// </summary>
        async Task<List<ProcesoEntrega>> ObtenerAlumnosEntregados()
        {
            string strPortal = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;
            string strPuntoEntregaID = Service.Configuracion.PuertaEscogidaID;
            string strGeocercaID = VariablesGlobales.State.DatosActuales.Puertas[Service.Configuracion.PosPuertaEscogida].IDGeocerca;
            var geocerca = VariablesGlobales.State.DatosActuales
                .Geocercas.Single(t => t.ID == strGeocercaID);
            string ZonaHoraria = "";
            if (geocerca != null)
            {
                ZonaHoraria = geocerca.ZonaHoraria;
            }
            // Only Entregado is requested, so students still waiting are not part of the history.
            int[] status = { (int)ProcesoEntregaStatus.Entregado }; // Para alumnos ya entregados.

            Dictionary<string, object> datosSolicitud = await DatosCuentaHelper
                .ObtenParametrosAlumnosAEntregar(strPortal, strPuntoEntregaID,
                DateTime.Now, status, ZonaHoraria);

            RecipienteGenerico<List<ProcesoEntrega>> respuestas =
                await ServidorRecursos.ObtenAlumnosAEntregarAsync(
                    VariablesGlobales.State.DatosGen.TokenServer, datosSolicitud);

            if (respuestas.SinError)
            {
                if (respuestas.Data != null)
                {
                    return respuestas.Data;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Leaves the page: pop to root in search mode, close the modal otherwise.
        /// </summary>
        async void Cerrar_EntregarQR(object sender, EventArgs e)
        {
            if (EsPorBusqueda)
            {
                await Navigation.PopToRootAsync();
            }
            else
            {
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Clearing the selection raises the event again with a null item, which the early return
        /// stops; rows therefore never stay highlighted.
        /// </summary>
        void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = sender as ListView;
            if (item.SelectedItem == null) return;
            item.SelectedItem = null;
        }

        /// <summary>
        /// When App.VerificarHorario returns true, its message is shown, the page closes and the
        /// menu goes to Bienvenido; otherwise every available student's SwitchActivado follows the
        /// master switch, on or off.
        /// </summary>
        async void ActivarTodos(object sender, ToggledEventArgs e)
        {
            if (App.VerificarHorario(out mensaje))
            {
                await DisplayAlert("Atención", mensaje, "Entendido");
                if (EsPorBusqueda)
                {
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    await Navigation.PopModalAsync();
                }
                await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
            }
            else
            {
                foreach (AlumnoARecoger ar in listaAlumnos)
                {
                    ar.SwitchActivado = (sender as Switch).IsToggled ? true : false;
                }
            }
        }

        /// <summary>
        /// Same schedule check for a single student's switch; when it passes nothing more is done
        /// here and the switch keeps its state.
        /// </summary>
        async void ActivaAlumno(object sender, ToggledEventArgs e)
        {
            if (App.VerificarHorario(out mensaje))
            {
                await DisplayAlert("Atención", mensaje, "Entendido");
                if (EsPorBusqueda)
                {
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    await Navigation.PopModalAsync();
                }
                await App.Master.NavigateFromMenu((int)Tipos.Bienvenido);
            }
        }

        private void lvDisponibles_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        async void EnviarAServidor(object sender, EventArgs e)
        {
            // Only the number of available students is checked here, not whether any is switched
            // on.
            if (listaAlumnos.Count > 0)
            {
                UserDialogs.Instance.ShowLoading("Espere un momento, por favor");
                await Task.Delay(1000);

                // The position sent is the chosen door's LatitudLongitud, the same for every
                // record.
                string strTutorPosicion = VariablesGlobales.State.DatosActuales
                    .Puertas[Service.Configuracion.PosPuertaEscogida].LatitudLongitud;

                List<ProcesoEntrega> alumnosRecoger = new List<ProcesoEntrega>();
                foreach (AlumnoARecoger unAlumno in listaAlumnos)
                {
                    // Find returns null for a student not in the caller's list; when that list is
                    // empty the lookup is skipped and the field keeps its current value.
                    if (listaAlumnosEnPantalla.Count > 0)
                    {
                        alumnoEnPantalla = listaAlumnosEnPantalla.Find(x => x.ID == unAlumno.ID);
                    }
                    // Switched-on students are sent in EnEspera status.
                    if (unAlumno.SwitchActivado)
                    {
                        ProcesoEntrega procesoEntrega = new ProcesoEntrega
                        {
                            Portal = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                            Alumno = Convert.ToInt32(unAlumno.ID),
                            Tutor = Convert.ToInt64(idTutor),
                            Horario = unAlumno.HorarioSalida,
                            Fecha = DateTime.Now,
                            Hora = DateTime.Now.TimeOfDay,
                            PuntoEntrega = Convert.ToInt32(unAlumno.IDPuerta),
                            Grupo = unAlumno.Grupo,
                            GuardiaGrupo = null,
                            AlumnoNombre = unAlumno.NombreCompleto,
                            TutorPosicion = strTutorPosicion,
                            TutorDistancia = 0,
                            Status = (short)CodigosEntrega.EnEspera,
                        };
                        alumnosRecoger.Add(procesoEntrega);
                    }
                    else if (alumnoEnPantalla != null && alumnoEnPantalla.Entregando)
                    {
                        ProcesoEntrega procesoEntrega = new ProcesoEntrega
                        {
                            Portal = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                            Alumno = Convert.ToInt32(unAlumno.ID),
                            Tutor = Convert.ToInt64(idTutor),
                            Horario = unAlumno.HorarioSalida,
                            Fecha = DateTime.Now,
                            Hora = DateTime.Now.TimeOfDay,
                            PuntoEntrega = Convert.ToInt32(unAlumno.IDPuerta),
                            Grupo = unAlumno.Grupo,
                            GuardiaGrupo = null,
                            AlumnoNombre = unAlumno.NombreCompleto,
                            TutorPosicion = strTutorPosicion,
                            TutorDistancia = 0,
                            Status = unAlumno.SwitchActivado ? (short)CodigosEntrega.EnEspera : (short)CodigosEntrega.NoEntrega,
                        };
                        alumnosRecoger.Add(procesoEntrega);
                    }
                }

                RecipienteGenerico<List<ProcesoEntrega>> respuestas = await ServidorRecursos
                    .ActualizaProcesoEntregaAsync(alumnosRecoger, VariablesGlobales.State.DatosGen.TokenServer);

                // On success the page closes; on error the server's message is shown and the page
                // stays open with the switches unchanged, so the user can send again.
                if (respuestas.SinError)
                {
                    UserDialogs.Instance.HideLoading();

                    if (EsPorBusqueda)
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        await Navigation.PopModalAsync();
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Error", respuestas.Mensaje, "Entendido");
                }
            }
            else
            {
                await DisplayAlert("Atención", "Para recoger alumnos, seleccione alguno de la lista", "Entendido");
            }
        }

        /// <summary>
        /// Handles a tap on an authorized adult in student mode and sends one record naming that
        /// adult as tutor and the account as the student.
        /// </summary>
        async void lvTutores_ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            var lst = sender as ListView;
            if (lst.SelectedItem == null) return;
            // The tapped item is found by its position in the bound collection and read back from
            // listaTutores, the collection assigned to lvTutores.ItemsSource.
            int Index = (lst.ItemsSource as ObservableCollection<GeneralItem>).IndexOf(e.SelectedItem as GeneralItem);
            if (Index != -1 && listaTutores.Count > 0)
            {
                idTutor = listaTutores[Index].Texto3;
                UserDialogs.Instance.ShowLoading("Espere un momento, por favor");
                await Task.Delay(1000);
                // The device's last known location only decides whether to go on: with none, an
                // error is shown and the page closes; the position sent is the door's coordinates.
                Location location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    string strTutorPosicion = VariablesGlobales.State.DatosActuales
                        .Puertas[Service.Configuracion.PosPuertaEscogida].LatitudLongitud;

                    List<ProcesoEntrega> datos = new List<ProcesoEntrega>();

                    ProcesoEntrega datosAlumno = new ProcesoEntrega
                    {
                        Portal = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                        Alumno = Convert.ToInt64(idAlumno),
                        Tutor = Convert.ToInt64(idTutor),
                        Horario = null,
                        Fecha = DateTime.Now,
                        Hora = DateTime.Now.TimeOfDay,
                        PuntoEntrega = Convert.ToInt32(Service.Configuracion.PuertaEscogidaID),
                        Grupo = null,
                        GuardiaGrupo = null,
                        AlumnoNombre = Preferences.Get("nombre", ""),
                        TutorPosicion = strTutorPosicion,
                        TutorDistancia = 0,
                        Status = (short)CodigosEntrega.EnEspera,
                    };
                    datos.Add(datosAlumno);

                    RecipienteGenerico<List<ProcesoEntrega>> respuestas = await ServidorRecursos
                        .ActualizaProcesoEntregaAsync(datos, VariablesGlobales.State.DatosGen.TokenServer);

                    // On success the page closes; on error the server's message is shown and the
                    // adult can be tapped again.
                    if (respuestas.SinError)
                    {
                        UserDialogs.Instance.HideLoading();

                        if (EsPorBusqueda)
                        {
                            await Navigation.PopToRootAsync();
                        }
                        else
                        {
                            await Navigation.PopModalAsync();
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", respuestas.Mensaje, "Entendido");
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Error", "Lamentamos que hayas tenido este error inesperado. Inténtalo más tarde", "Entendido");
                    if (EsPorBusqueda)
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        await Navigation.PopModalAsync();
                    }
                }
            }
            // Runs on every path, including after the page has closed; the re-raised event stops
            // at the null check above, and the same adult can be tapped again.
            lst.SelectedItem = null;
        }
    }
}
