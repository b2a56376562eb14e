/*
 * Records the handover of a student to a chosen authorized tutor. The constructor keeps the
 * account data and binds a ViewModelEntregarNombre built from it. A button press reads the tutor's
 * index and fetches that tutor's pickup data from the server. It then finds the matching student,
 * builds one ProcesoEntrega and sends it. On success the app returns to the root page; on either
 * server failure the server's message is shown in an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ResourceAPI;
using ResourceAPI.Entidades;
using BrataLio.Core;
using BrataLio.Service;
using BrataLio.ViewModel;
using ImageCircle.Forms.Plugin.Abstractions;
using Acr.UserDialogs;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntregarNombre : ContentPage
    {
        /// <summary>
        /// Account data for this page: its Autorizados list is indexed by the number each button
        /// carries, and its Persona.Id selects the student.
        /// </summary>
        DatosCuentaVPT datos;
        List<BrataLio.Core.AlumnoAEntregar> laListadAlumnos;

        public EntregarNombre(DatosCuentaVPT datos, List<BrataLio.Core.AlumnoAEntregar> laListadAlumnos)
        {
            InitializeComponent();

            this.datos = datos;
            this.laListadAlumnos = laListadAlumnos;
            // The view model is built from the same datos, so the tutor positions the buttons
            // carry refer to datos.Autorizados.
            BindingContext = new ViewModelEntregarNombre(datos);
        }

        async void CerrarPagina(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void ImageButton_Pressed(object sender, System.EventArgs e)
        {
            // MinimumWidthRequest holds the tutor's position in datos.Autorizados rather than a
            // width; for example 2.0 converts to 2 and picks the third authorized tutor, while -1
            // makes the press do nothing.
            int IDTutor = Convert.ToInt32(((ImageButton)sender).MinimumWidthRequest);
            if (IDTutor != -1)
            {
                UserDialogs.Instance.ShowLoading("Espere un momento, por favor");
                // The loading dialog stays up at least one second before the request starts.
                await Task.Delay(1000);
                
                // Request parameters combine the school from the server token with the chosen
                // tutor's Id.
                Dictionary<string, object> diccionario = await DatosCuentaHelper.ObtenParametrosDatosRecogerConQR(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, datos.Autorizados[IDTutor].Id, false);
                var grupos = await ServidorRecursos.ObtenDatosRecogerConQRAsync(VariablesGlobales.State.DatosGen.TokenServer, diccionario);

                if (grupos.SinError)
                {
                    // The coordinates of the door at Configuracion.PosPuertaEscogida are sent as
                    // the tutor's position.
                    string latLong = VariablesGlobales.State.DatosActuales.Puertas[Configuracion.PosPuertaEscogida].LatitudLongitud;
                    List<ProcesoEntrega> procesosEntrega = new List<ProcesoEntrega>();
                    DatosCuentaVPT dato = grupos.Data;
                    List<AlumnoARecoger> alumnos = EntregarData.ObtenerAlumnos(dato).ToList();
                    // The student is the returned entry whose ID equals datos.Persona.Id; with no
                    // match it is null, and reading its fields below throws
                    // NullReferenceException.
                    AlumnoARecoger @seleccionado = alumnos.Find(x => x.ID == datos.Persona.Id);
                    // The tutor is the Persona from the fetched data, stamped with the current
                    // date and time, distance 0 and status 1.
                    ProcesoEntrega procesoEntrega = new ProcesoEntrega
                    {
                            Portal = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                            Alumno = Convert.ToInt32(@seleccionado.ID),
                            Tutor = Convert.ToInt64(dato.Persona.Id),
                            Horario = @seleccionado.HorarioSalida,
                            Fecha = DateTime.Now,
                            Hora = DateTime.Now.TimeOfDay,
                            PuntoEntrega = Convert.ToInt32(@seleccionado.IDPuerta),
                            Grupo = @seleccionado.Grupo,
                            GuardiaGrupo = null,
                            AlumnoNombre = @seleccionado.NombreCompleto,
                            TutorPosicion = latLong,
                            TutorDistancia = 0,
                            Status = 1
                        };

                    procesosEntrega.Add(procesoEntrega);

                    // The list always holds exactly this one record.
                    var enviaPrGenerico = await ServidorRecursos.ActualizaProcesoEntregaAsync(procesosEntrega, VariablesGlobales.State.DatosGen.TokenServer);
                    if (enviaPrGenerico.SinError)
                    {
                        await Task.Delay(1000);
                        UserDialogs.Instance.HideLoading();
                       // This returns past every pushed page, not only this one.
                       await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        // On each failure path the loading dialog is hidden before the alert.
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", enviaPrGenerico.Mensaje, "Entendido");
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Error", grupos.Mensaje, "Entendido");
                }
            }
        }
    }
}
