/*
 * Searches people by name on the server and, when one is tapped, starts either a hand-over flow or
 * a receiving check-in flow, chosen by the EsEntregar flag given to the constructor.
 * BuscarPersona_Clicked fills bqda_items with the sorted server results and obc_bp with display
 * items converted from them. Personas_ItemSelected uses a row's position in obc_bp to find its
 * Persona in bqda_items. The hand-over path saves the downloaded photos, stores the name and photo
 * path in Preferences, then pushes EntregarQR or EntregarNombre. The receiving path fetches a flow
 * result and, from its flags, shows a denial popup, a questionnaire, a temperature page or a
 * welcome alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using ResourceAPI.Entidades;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrataLio.Core;
using BrataLio.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Button = Xamarin.Forms.Button;
using Image = Xamarin.Forms.Image;
using Label = Xamarin.Forms.Label;
using SearchBar = Xamarin.Forms.SearchBar;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuscarPersonas : ContentPage
    {
        /// <summary>
        /// Decides which branch Personas_ItemSelected takes and which title ObtenerInformacion
        /// sets; the shown code assigns it only in the constructor.
        /// </summary>
        public bool EsEntregar { get; private set; }

        // Lista de información de la API
        List<Persona> bqda_items;

        // Lista de información para renderizar en la UI
        ObservableCollection<GeneralItem> obc_bp;

        // Entidad para recibir/entregar
        DatosCuentaVPT datos;

        // Lista de alumnos a entregar (que viene de entregarqr)
        List<AlumnoAEntregar> laListadAlumnos;

        /// <summary>
        /// InitializeComponent must run before ObtenerInformacion, because that method touches
        /// lvBPersonas and TextoError, which the XAML creates. A null list leaves laListadAlumnos
        /// null, and that null is still passed on unchanged to EntregarQR or EntregarNombre.
        /// </summary>
        public BuscarPersonas(bool EsEntregar, List<AlumnoAEntregar> laListadAlumnos)
        {
            InitializeComponent();

            this.EsEntregar = EsEntregar;
            if (laListadAlumnos != null)
            {
                this.laListadAlumnos = laListadAlumnos;
            }

            ObtenerInformacion();
        }

        /// <summary>
        /// Only puts the page in its empty-search state and sets the title; no server call is made
        /// here, and the list stays hidden until the first search.
        /// </summary>
        public void ObtenerInformacion()
        {
            // No mostramos la lista y mostramos una etiqueta
            // con mensaje predeterminado
            lvBPersonas.IsVisible = false;
            TextoError.IsVisible = true;
            TextoError.Text = "Ingresa un nombre para iniciar búsqueda";

            Title = EsEntregar ? "Entregar por nombre" : "Recibir por nombre";
        }

        /// <summary>
        /// Blank or whitespace-only text does nothing at all, so any earlier results stay on
        /// screen. The not-found message is built up front because three separate failure branches
        /// show the same text.
        /// </summary>
        async void BuscarPersona_Clicked(System.Object sender, System.EventArgs e)
        {
            // Si el texto no está vacío, ejecutamos
            // la búsqueda
            if (!string.IsNullOrWhiteSpace(BuscaPersona.Text))
            {
                // Mensaje determinado
                string sBusqueda = $"El texto '{BuscaPersona.Text}' no coincide con algún nombre.";

                // Ocultamos el mensaje y la lista
                TextoError.IsVisible = false;
                // The list is shown before the request finishes; each failure branch below hides
                // it again and shows TextoError instead.
                lvBPersonas.IsVisible = true;

                // Buscamos en el servidor si hay coincidencias
                if (await Utils.HayInternet())
                {
                    UserDialogs.Instance.ShowLoading("Buscando...");
                    await System.Threading.Tasks.Task.Delay(100);

                    // The search is scoped to the school (colegio) in the current token payload
                    // and sends the typed text as entered, without trimming.
                    var parametros = DatosCuentaHelper.FiltradoBusqueda(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, BuscaPersona.Text);
                    RecipienteGenerico<List<Persona>> resultado = await ServidorRecursos.ObtenBusquedaPersona(VariablesGlobales.State.DatosGen.TokenServer, parametros);

                    // When the call succeeds but Data is null, neither inner branch runs: the list
                    // stays visible with whatever ItemsSource it already had, and no message
                    // appears.
                    if (resultado.SinError)
                    {
                        if (resultado.Data != null)
                        {
                            bqda_items = resultado.Data;
                            if (bqda_items.Count > 0)
                            {
                                // Ordenamos la lista de resultados alfabeticamente
                                bqda_items.Sort((x, y) =>
                                {
                                    string s1 = x.ApellidoPaterno + " " + x.ApellidoMaterno;
                                    string s2 = y.ApellidoPaterno + " " + y.ApellidoMaterno;
                                    if (s1 == null && s2 == null)
                                        return 0;
                                    else if (s1 == null)
                                        return -1;
                                    else if (s2 == null)
                                        return 1;
                                    else
                                        return s1.CompareTo(s2);
                                });

                                // Sorting has to happen before this conversion, so that obc_bp is
                                // built from the list in its final order.
                                obc_bp = Utils.ConvertListPersonasToObservableCollection(bqda_items);
                                lvBPersonas.ItemsSource = obc_bp;
                            }
                            else
                            {
                                TextoError.Text = sBusqueda;

                                // Ocultamos lista y mostramos texto de error
                                TextoError.IsVisible = true;
                                lvBPersonas.IsVisible = false;
                            }
                        }
                    }
                    else
                    {
                        TextoError.Text = sBusqueda;

                        // Ocultamos lista y mostramos texto de error
                        TextoError.IsVisible = true;
                        lvBPersonas.IsVisible = false;

                        // This alert is awaited before HideLoading below, so the loading dialog
                        // stays up until the user dismisses it.
                        await DisplayAlert("Error", resultado.Mensaje, "Entendido");
                    }

                    // Reached after both the success and the server-error branches, closing the
                    // dialog opened above.
                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    // The offline branch never showed the loading dialog, so it has nothing to
                    // hide.
                    TextoError.Text = sBusqueda;

                    // Ocultamos lista y mostramos texto de error
                    TextoError.IsVisible = true;
                    lvBPersonas.IsVisible = false;

                    await DisplayAlert("Error", "Necesitas internet para esta operación", "Entendido");
                }
            }
        }
        /// <summary>
        /// Setting SelectedItem to null at the end raises this event again with a null selection,
        /// and the early return absorbs that second call.
        /// </summary>
        void Personas_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var lvElement = sender as ListView;

            if (lvElement.SelectedItem == null)
                return;

            // The row's position in obc_bp is used directly as an index into bqda_items; for
            // example, the third row shown maps to bqda_items[2].
            int index = -1;

            // Obtenemos el índice a manejar
            index = obc_bp.IndexOf(e.SelectedItem as GeneralItem);


            // Convertimos de GeneralItem a Persona
            Persona generalitem = bqda_items[index];

            // Both flows are async void and are not awaited, so the selection is cleared right
            // away, while the flow is still running.
            if (EsEntregar)
            {
                IrEntregarPorNombre(generalitem);
            }
            else
            {
                ObtenerFlujo(generalitem);
            }

            // Clearing the selection lets the same row be tapped again to restart its flow.
            lvElement.SelectedItem = null;
        }

        /// <summary>
        /// Hand-over flow. It fetches the person's linked students and authorized people, caches
        /// every photo it receives, then navigates based on which of those groups came back.
        /// </summary>
        async void IrEntregarPorNombre(Persona item)
        {
            // Obtenemos información sobre la persona
            UserDialogs.Instance.ShowLoading("Obteniendo información...");
            await System.Threading.Tasks.Task.Delay(300);

            // Name is shown as given names then surnames, each word capitalized; a null name part
            // is left empty.
            var nombre = Utils.Core_UppercaseWords(item.Nombre?.ToLower() + " " + item.ApellidoPaterno?.ToLower() + " " + item.ApellidoMaterno?.ToLower());
            // Unlike the other awaited helper calls, this one is waited on with .Result, so the
            // calling thread is held until the parameters are ready.
            var parametros = DatosCuentaHelper.ObtenParametrosDatosRecogerConQR(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, item.Id, true).Result;

            var resultado = await ServidorRecursos.ObtenDatosRecogerConQRAsync(VariablesGlobales.State.DatosGen.TokenServer, parametros);
            // On a server error the page shows an alert and pops itself, returning to the previous
            // page.
            if (resultado.SinError)
            {
                // A successful call with no Data only hides the loading dialog; the page stays
                // where it is.
                if (resultado.Data == null)
                    UserDialogs.Instance.HideLoading();
                if (resultado.Data != null)
                {
                    datos = resultado.Data;

                    // Bundled placeholder, kept when no stored photo path is found for the person.
                    string imagen = "usuario.png";
                    if (!string.IsNullOrEmpty(datos.Persona.Foto))
                    {
                        // Every photo uses the same file name but is keyed by account and person
                        // id, so each person keeps a separate copy; for example, account 3 and
                        // person 57 give the key "3-57".
                        await Utils.GuardarArchivoBinario(new Archivo { Nombre = "FotoEntregar.jpg", Data = datos.Persona.Foto }, $"{VariablesGlobales.State.DatosGen.CuentaActual}-{datos.Persona.Id}");
                    }

                    if (datos.Autorizados != null)
                    {
                        foreach (var item2 in datos.Autorizados)
                        {
                            if (!string.IsNullOrEmpty(item2.Foto))
                            {
                                await Utils.GuardarArchivoBinario(new Archivo { Nombre = "FotoEntregar.jpg", Data = item2.Foto }, $"{VariablesGlobales.State.DatosGen.CuentaActual}-{item2.Id}");
                            }
                        }
                    }

                    if (datos.Alumnos != null)
                    {
                        foreach (var item2 in datos.Alumnos)
                        {
                            if (!string.IsNullOrEmpty(item2.Foto))
                            {
                                // Students carry their identifier in ID, while the person and the
                                // authorized entries use Id.
                                await Utils.GuardarArchivoBinario(new Archivo { Nombre = "FotoEntregar.jpg", Data = item2.Foto }, $"{VariablesGlobales.State.DatosGen.CuentaActual}-{item2.ID}");
                            }
                        }
                    }

                    // Only the selected person's own photo is looked up for display; the photos of
                    // students and authorized people are just saved.
                    var ruta = Utils.ObtenRutaArchivoSync("FotoEntregar.jpg", $"{VariablesGlobales.State.DatosGen.CuentaActual}-{datos.Persona.Id}");
                    if (ruta != null)
                    {
                        imagen = ruta;
                    }
                    
                    // Both Preferences values are overwritten on every successful selection,
                    // replacing those from any earlier person.
                    Preferences.Set("foto", imagen);
                    Preferences.Set("nombre", nombre);
                    UserDialogs.Instance.HideLoading();

                    // Students take priority: if both groups are present, EntregarQR is pushed and
                    // EntregarNombre is not. If neither is present, the user is told and the page
                    // pops itself.
                    if (resultado.Data.Alumnos == null && resultado.Data.Autorizados == null)
                    {
                        await DisplayAlert("Atención", $"{nombre} no cuenta con personas asociadas.", "Entendido");
                        await Navigation.PopAsync();
                    }
                    else if (resultado.Data.Alumnos != null)
                    {
                        await Navigation.PushAsync(new EntregarQR(true, datos, laListadAlumnos, true));
                    }
                    else if (resultado.Data.Autorizados != null)
                    {
                        await Navigation.PushAsync(new EntregarNombre(datos, laListadAlumnos));

                    }
                       


                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Error", "Hubo un error al obtener la información", "Entendido");
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Receiving check-in flow. A null item returns silently, without showing the loading
        /// dialog. The name here is built with the surnames first, the reverse of the order used in
        /// IrEntregarPorNombre.
        /// </summary>
        async void ObtenerFlujo(Persona item)
        {
            if (item != null)
            {
                UserDialogs.Instance.ShowLoading("");
                await System.Threading.Tasks.Task.Delay(500);

                // Exceptions from the helper, the server call, the dictionary cast or navigation
                // all end in the catch below, which shows the exception's message.
                try
                {
                    Persona alumno = item;
                    string nombre = Utils.Core_UppercaseWords($"{alumno.ApellidoPaterno?.ToLower()} {alumno.ApellidoMaterno?.ToLower()} {alumno.Nombre?.ToLower()}");

                    var dParams = await DatosCuentaHelper.ObtenParametrosFlujo(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, alumno.Id, Configuracion.ConfiguracionBSE, true);

                    RecipienteGenerico<FlujoBSE> resultado = await ServidorRecursos.ObtenFlujo(VariablesGlobales.State.DatosGen.TokenServer, dParams);

                    if (resultado.SinError)
                    {
                        UserDialogs.Instance.HideLoading();

                        #region RESULTADO

                        string MensajeBloqueo = null;

                        // DatosExtra is cast to Dictionary<string, object>. The Bloqueo entry is
                        // read only when it arrived as a JObject, which deserializes from a shape
                        // like {"Key": true, "Value": "message"}. A true Key keeps the message,
                        // and any non-empty message later skips temperature taking and is passed
                        // to the welcome alert.
                        if (resultado.Data.DatosExtra != null && ((Dictionary<string, object>)resultado.Data.DatosExtra).ContainsKey("Bloqueo"))
                        {
                            if (((Dictionary<string, object>)resultado.Data.DatosExtra)["Bloqueo"] is JObject jObject)
                            {
                                var bloqueo = jObject.ToObject<KeyValuePair<bool, string>>();
                                if (bloqueo.Key)
                                {
                                    MensajeBloqueo = bloqueo.Value;
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(resultado.Data.FotoMicro) && !string.IsNullOrEmpty(resultado.Data.FotoMicro))
                        {
                            // The entry photo is cached under the same account-and-id key scheme
                            // as the hand-over photos, with its own file name.
                            await Utils.GuardarArchivoBinario(new Archivo { Nombre = "FotoIngreso.jpg", Data = resultado.Data.FotoMicro }, $"{VariablesGlobales.State.DatosGen.CuentaActual}-{alumno.Id}");
                        }

                        // A denied person gets a popup for ocultaralerta milliseconds, and the
                        // flow then stops. The delay uses whatever ocultaralerta already holds,
                        // its initial value or the value from an earlier flow, because the current
                        // result only updates it further down.
                        if (!resultado.Data.PuedeAsistir)
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertaDenegado(nombre, resultado.Data, alumno.Id));

                            await System.Threading.Tasks.Task.Delay(VariablesGlobales.ocultaralerta);
                            // The popup may already have been closed by the user, so it is popped
                            // only if one is still on the stack.
                            if (PopupNavigation.Instance.PopupStack.Count > 0)
                            {
                                await PopupNavigation.Instance.PopAsync();
                            }

                            return;
                        }

                        // PedirCuestionario is nullable: null goes to the outer else below, and
                        // false goes to the inner else. Both lead to the same
                        // temperature-or-welcome choice.
                        if (resultado.Data.PedirCuestionario != null)
                        {
                            // A student (TipoUsuario.Alumno); with SoloTutorRespondeCuestionarioAlumno
                            // set, only the tutor answers a student's questionnaire and only the
                            // alert is shown.
                            bool esAlumno = resultado.Data.TipoUsuario == TipoUsuario.Alumno;

                            // For example, a student with SoloTutorRespondeCuestionarioAlumno on
                            // gives false, so only the alert is shown; any non-student always
                            // gives true.
                            bool PuedeContestar = !(esAlumno && Configuracion.ConfiguracionBSE.SoloTutorRespondeCuestionarioAlumno);
                            
                            // Seconds from the server become milliseconds, e.g. 5 becomes 5000.
                            // The value is global, so it also sets how long denial popups stay
                            // open in later flows.
                            VariablesGlobales.ocultaralerta = resultado.Data.TiempoDespliegueMensajeCuestionario * 1000;

                            // The branches cover every state. Valido null with AplicarAlEntrar
                            // null opens the questionnaire, or only the alert if the tutor must
                            // answer. Valido null with false shows only the alert. Valido null
                            // with true, or Valido false, shows the alert and then, after a
                            // second, the questionnaire. Valido true continues to temperature or
                            // welcome.
                            if (resultado.Data.PedirCuestionario.Value)
                            {
                                // ALERTAS COVID
                                if (resultado.Data.Cuestionario.Valido == null && resultado.Data.AplicarAlEntrar == null)
                                {
                                    // Primera vez → Hacer cuestionario

                                    if (PuedeContestar)
                                    {
                                        // The final true argument matches the one passed to
                                        // TomaTemperatura from this page.
                                        await Navigation.PushAsync(new TestCovid(nombre, alumno.Id, resultado.Data, true));
                                    }
                                    else
                                    {
                                        await PopupNavigation.Instance.PushAsync(new AlertaCuestionario(nombre, resultado.Data, alumno.Id));

                                        await System.Threading.Tasks.Task.Delay(VariablesGlobales.ocultaralerta);
                                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                                        {
                                            await PopupNavigation.Instance.PopAsync();
                                        }
                                    }
                                }
                                else if (resultado.Data.Cuestionario.Valido == null && resultado.Data.AplicarAlEntrar == false)
                                {
                                    // Ya habia contestado antes
                                    await PopupNavigation.Instance.PushAsync(new AlertaCuestionario(nombre, resultado.Data, alumno.Id));

                                    await System.Threading.Tasks.Task.Delay(VariablesGlobales.ocultaralerta);
                                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                                    {
                                        await PopupNavigation.Instance.PopAsync();
                                    }
                                }
                                else if (resultado.Data.Cuestionario.Valido == null && resultado.Data.AplicarAlEntrar == true)
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertaCuestionario(nombre, resultado.Data, alumno.Id));

                                    await System.Threading.Tasks.Task.Delay(VariablesGlobales.ocultaralerta);
                                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                                    {
                                        await PopupNavigation.Instance.PopAsync();
                                    }

                                    // The one-second pause comes after the alert has been closed,
                                    // before the questionnaire page is pushed.
                                    if (PuedeContestar)
                                    {
                                        // Espera 1 segundo
                                        await System.Threading.Tasks.Task.Delay(1000);

                                        // Crear un cuestionario nuevo
                                        await Navigation.PushAsync(new TestCovid(nombre, alumno.Id, resultado.Data, true));
                                    }
                                }
                                else if (resultado.Data.Cuestionario.Valido == false)
                                {
                                    // Mismo día y datos incompletos → Mostrar alerta de PopUp
                                    await PopupNavigation.Instance.PushAsync(new AlertaCuestionario(nombre, resultado.Data, alumno.Id));

                                    await System.Threading.Tasks.Task.Delay(VariablesGlobales.ocultaralerta);
                                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                                    {
                                        await PopupNavigation.Instance.PopAsync();
                                    }

                                    if (PuedeContestar)
                                    {
                                        // Espera 1 segundo
                                        await System.Threading.Tasks.Task.Delay(1000);

                                        // Reasignar calificación de cuestionario
                                        await Navigation.PushAsync(new TestCovid(nombre, alumno.Id, resultado.Data, true));
                                    }
                                }
                                else if (resultado.Data.Cuestionario.Valido == true)
                                {
                                    // Sigue el proceso normal
                                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                                    // Temperature is taken only when the setting is on and there
                                    // is no block message; a blocked person goes straight to the
                                    // welcome alert, which carries that message.
                                    if (Configuracion.ConfiguracionBSE.ActivarTomaTemperatura && string.IsNullOrEmpty(MensajeBloqueo))
                                    {
                                        await Navigation.PushAsync(new TomaTemperatura(nombre, alumno.Id, resultado.Data, true));
                                    }
                                    else
                                    {
                                        // Unlike the denial and questionnaire popups, the welcome
                                        // alert is not closed after a timed delay here.
                                        await PopupNavigation.Instance.PushAsync(new AlertaBienvenida(nombre, DateTime.Now, alumno.Id, resultado.Data.Inscripciones, resultado.Data.DestinatarioE, resultado.Data.DestinatarioP, MensajeBloqueo));
                                    }
                                }
                            }
                            else
                            {
                                // PedirCuestionario is false: the questionnaire is skipped and the
                                // same temperature-or-welcome choice as for a valid questionnaire
                                // applies.
                                Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                                if (Configuracion.ConfiguracionBSE.ActivarTomaTemperatura && string.IsNullOrEmpty(MensajeBloqueo))
                                {
                                    await Navigation.PushAsync(new TomaTemperatura(nombre, alumno.Id, resultado.Data, true));
                                }
                                else
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertaBienvenida(nombre, DateTime.Now, alumno.Id, resultado.Data.Inscripciones, resultado.Data.DestinatarioE, resultado.Data.DestinatarioP, MensajeBloqueo));
                                }
                            }
                        }
                        else
                        {
                            // No questionnaire flag at all: same temperature-or-welcome choice as
                            // above.
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                            if (Configuracion.ConfiguracionBSE.ActivarTomaTemperatura && string.IsNullOrEmpty(MensajeBloqueo))
                            {
                                await Navigation.PushAsync(new TomaTemperatura(nombre, alumno.Id, resultado.Data, true));
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertaBienvenida(nombre, DateTime.Now, alumno.Id, resultado.Data.Inscripciones, resultado.Data.DestinatarioE, resultado.Data.DestinatarioP, MensajeBloqueo));
                            }
                        }

                        #endregion
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        
                        // The server's own message is shown; the page stays, so another person can
                        // be selected.
                        await DisplayAlert("Error", resultado.Mensaje, "Entendido");

                    }
                }
                catch (Exception exc)
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Error", exc.Message, "Entendido");
                }

            }
        }


    }
}
