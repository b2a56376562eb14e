/*
 * Shows the students already handed over today at the chosen door and lets the guard undo a
 * handover. Each time the page appears, ObtenerHistorial asks the server for records with status
 * Entregado, turns them into AlumnoHistoria rows, sorts them newest first and binds them to the
 * list. DeshacerAccion reads a student ID from the tapped label and sets every matching record
 * back to EnPerimetro under the current guard's ID. It sends those records to the server and
 * reloads the list. The raw records kept in ListaProcesoHistorial are shared by both paths, so an
 * undo relies on an earlier successful load.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using ResourceAPI.Entidades;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrataLio.Core;
using System.Threading.Tasks;
using BrataLio.Service;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeshacerEntregas : ContentPage
    {
        /// <summary>
        /// Raw records from the last successful load; DeshacerAccion searches this list, and it
        /// stays null until a load succeeds.
        /// </summary>
        List<ProcesoEntrega> ListaProcesoHistorial;
        ObservableCollection<AlumnoHistoria> DatosHistorial;
        public DeshacerEntregas()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance, so returning to the page shows current server data.
            ObtenerHistorial();
        }
        private void ObtenerHistorial()
        {
            try
            {
                // The outer try only guards the scheduling call; errors inside the delegate reach
                // the inner catch, which hides the spinner and shows no message.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                    UserDialogs.Instance.ShowLoading();
                    await Task.Delay(100);
                    List<BrataLio.Core.AlumnoHistoria> LAlumnoHistoria = new List<BrataLio.Core.AlumnoHistoria>();
                    string ColegioID = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;
                    string PuertaID = Configuracion.PuertaEscogidaID;
                    // Indexes the door list by the chosen position; an out-of-range position
                    // throws and ends up in the silent catch.
                    string GeocercaID = VariablesGlobales.State.DatosActuales.Puertas[Configuracion.PosPuertaEscogida].IDGeocerca;
                    // SingleOrDefault throws if two geofences share the ID; if none matches, an
                    // empty time zone is sent.
                    Geocerca DatosGeo = VariablesGlobales.State.DatosActuales.Geocercas.SingleOrDefault(t => t.ID == GeocercaID);
                    string ZonaHoraria="";
                    if(DatosGeo!=null)
                     ZonaHoraria = DatosGeo.ZonaHoraria;
                    // Only delivered records are requested, which is why an undone student drops
                    // out of the list after a reload.
                    int[] Status = new int[] { (int)ProcesoEntregaStatus.Entregado };
                    var PrmAlumnosAEntregar = await DatosCuentaHelper.ObtenParametrosAlumnosAEntregar(ColegioID, PuertaID, DateTime.Now, Status,ZonaHoraria);
                    RecipienteGenerico<List<ProcesoEntrega>> Rrec = await ServidorRecursos.ObtenAlumnosAEntregarAsync(VariablesGlobales.State.DatosGen.TokenServer, PrmAlumnosAEntregar);
                    if (Rrec.SinError)
                    {
                        ListaProcesoHistorial = Rrec.Data;
                        foreach (ProcesoEntrega Item in ListaProcesoHistorial)
                        {
                            string AlumnoID = Item.Alumno.ToString();
                            string AlumnoNombre = Item.AlumnoNombre;
                            long Tutor = Item.Tutor;
                            string EstatusEntregar = "PENDIENTE";
                            // Value throws if a record has a null status.
                            string EstatusHistorial = ObtenEstadoHistorial(Item.Status.Value);
                            long? EntregoID = Item.Entrgo;
                            // Twelve-hour format: a time of 14:05:09 becomes 02:05:09 followed by
                            // the culture's PM designator.
                            string Info = "Entregado a las " + DateTime.Parse(Item.Hora.ToString()).ToString("hh:mm:ss tt");
                            AlumnoHistoria Protree = new AlumnoHistoria(AlumnoID, AlumnoNombre, Tutor, EstatusEntregar, EstatusHistorial, Info, EntregoID," ");
                            LAlumnoHistoria.Add(Protree);
                        }
                        DatosHistorial = await DatosCuentaHelper.ListaHistoriaEntregar(LAlumnoHistoria);
                        // Newest FechaProceso first.
                        DatosHistorial = new ObservableCollection<AlumnoHistoria>(DatosHistorial.OrderByDescending(t => t.FechaProceso));
                       lvAlumnosEntregados.ItemsSource = DatosHistorial.ToList();
                        // Defaults to the empty notice, and the list is shown only when there is
                        // at least one row.
                        lvAlumnosEntregados.IsVisible = false;
                        AvisoEntregados.IsVisible = true;
                        if (DatosHistorial.Count > 0)
                        {
                            lvAlumnosEntregados.IsVisible = true;
                            AvisoEntregados.IsVisible = false;
                        }
                        UserDialogs.Instance.HideLoading();
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", Rrec.Mensaje, "Entendido");
                    }
                    }
                    catch
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                });

            }
            catch
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Codes 0 to 2 get their own label, and any other value reads as Cancelado.
        /// </summary>
        public string ObtenEstadoHistorial(int Estatus)
        {
            switch (Estatus)
            {
                case 0:
                    return "Iniciado";
                case 1:
                    return "En pantalla";
                case 2:
                    return "Entregado";
                default:
                    return "Cancelado";
            }
        }
        async void Cerrar_Deshacer(object sender, EventArgs e)
        {
            await this.Navigation.PopModalAsync();
        }
        async void DeshacerAccion(object sender, EventArgs e)
        {
            // The student ID travels in the label's MinimumHeightRequest; -1 marks a row without
            // an ID, and the tap then does nothing.
            int AlumnoID = Convert.ToInt32((sender as Label).MinimumHeightRequest);
            if (AlumnoID != -1)
            {
                List<ProcesoEntrega> ListaDesformatear = new List<ProcesoEntrega>();
                // Every record for that student is reverted, not only one.
                foreach (ProcesoEntrega Item in ListaProcesoHistorial)
                {
                    if (Item.Alumno == AlumnoID)
                    {
                        Item.GuardiaCancelo = Convert.ToInt64(VariablesGlobales.State.DatosActuales.Persona.Id);
                        Item.Status = (short)ProcesoEntregaStatus.EnPerimetro;
                        ListaDesformatear.Add(Item);
                    }
                }
                var Rrec = await ServidorRecursos.ActualizaProcesoEntregaAsync(ListaDesformatear, VariablesGlobales.State.DatosGen.TokenServer);
                if (Rrec.SinError)
                {
                    // Names the first returned record, so this assumes the server sends back a
                    // non-empty list.
                    UserDialogs.Instance.Toast("Se deshizo la entrega de " + Rrec.Data[0].AlumnoNombre.ToLower().Core_UppercaseWords());
                    // Reloads so the undone student disappears from the delivered list.
                    ObtenerHistorial();

                }
                else
                {
                    await DisplayAlert("Error", Rrec.Mensaje, "Entendido");
                }
            }
            
        }

        private void lvAlumnosEntregados_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = sender as ListView;
            if (item.SelectedItem == null) return;
            // Clearing the selection raises this event again with null, which the check above
            // returns on.
            item.SelectedItem = null; // de-select the row
        }
    }
}
