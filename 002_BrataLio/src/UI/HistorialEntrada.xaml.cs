/*
 * A Xamarin.Forms page that runs in one of two modes, chosen by SegundaPantalla. In list mode it
 * shows the account holder and any students to pick up. Tapping one fetches that person's flow
 * from the server, caches its photo and pushes a new instance of the page in history mode. In
 * history mode it shows the name, role, current time and cached photo, then fetches the entry
 * history and turns each record into a row with a colored admission status and an optional
 * temperature. ObtenerInformacion does the loading on the main thread and shares Flujo, IdPersona
 * and ls with the selection handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrataLio.Core;
using ResourceAPI.Entidades;
using BrataLio.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HistorialEntrada : ContentPage
	{
		bool EsGuardia;
		bool EsTutor;
		FlujoBSE Flujo;
		string IdPersona;
		string miNombre;
		bool SegundaPantalla;
		ObservableCollection<GeneralItem> ls;
		ObservableCollection<AlumnoARecoger> personas;
		ObservableCollection<GeneralItem> PersonasCollection;
		List<GeneralItem> lista;
		List<PersonaIngreso> Historial;

		public HistorialEntrada(FlujoBSE Flujo, bool SegundaPantalla, string miNombre, string IdPersona)
		{
			InitializeComponent();
			this.Flujo = Flujo;
			this.IdPersona = IdPersona;
			this.miNombre = miNombre;
			this.SegundaPantalla = SegundaPantalla;

			// Removing the handler before adding it keeps exactly one SizeChanged subscription on
			// this instance.
			SizeChanged -= HistorialEntrada_SizeChanged;
			SizeChanged += HistorialEntrada_SizeChanged;

			ObtenerInformacion();
		}

		private void HistorialEntrada_SizeChanged(object sender, EventArgs e)
		{
			if (TTHistorial.IsVisible)
			{
				// The line takes 80% of the main page width, so a 400-wide page gives an 80 margin
				// and a 320-wide line.
				var margen = Application.Current.MainPage.Width * 0.2;
				Linea.WidthRequest = Application.Current.MainPage.Width - margen;
			}
		}

		private void ObtenerInformacion()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				this.Title = "Historial de entrada";

				EsGuardia = await Utils.TieneRol("Guardia de entrega", VariablesGlobales.State.DatosGen);
				// Reset first so EsTutor stays false when there is no current account data.
				EsTutor = false;

				if (VariablesGlobales.State.DatosActuales != null)
				{
					EsTutor = await Utils.ListNotNullorEmpty(VariablesGlobales.State.DatosActuales.Alumnos);
				}

				// Flujo is null only when the page was built without a flow, so it is fetched
				// here. A page pushed from ObtenYAbrirInformacion already has one and skips this
				// step.
				if (Flujo == null)
				{
					App.Master.IsPresented = false;

					Dictionary<string, object> ddParams = await DatosCuentaHelper.ObtenParametrosFlujo(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, IdPersona, Configuracion.ConfiguracionBSE, false);
					RecipienteGenerico<FlujoBSE> recipiente = await ServidorRecursos.ObtenFlujo(VariablesGlobales.State.DatosGen.TokenServer, ddParams);
					if (recipiente.SinError)
					{
						Flujo = recipiente.Data;

						if (!string.IsNullOrEmpty(Flujo.FotoMicro))
						{
							Archivo a = new Archivo();
							a.Nombre = "FotoIngreso.jpg";
							a.Data = Flujo.FotoMicro;
							// The photo is stored under the key "account-IdPersona", the same key
							// read back when the history view loads the image below.
							await Utils.GuardarArchivoBinario(a, VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);
						}
					}
					else
					{
						await DisplayAlert("Error", recipiente.Mensaje, "Entendido");
					}
				}

				if (SegundaPantalla)
				{
					TPersonas.IsVisible = false;
					TTHistorial.IsVisible = true;
					Nombre.Text = miNombre;

					if (Flujo != null)
					{
						Rol.Text = Utils.ObtenNombreRol(Convert.ToString(Flujo.TipoUsuario));
					}

					Fecha.Text = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");

					// A null path means no photo was cached for this person, so the image keeps
					// its default source.
					string x = Utils.ObtenRutaArchivoSync("FotoIngreso.jpg", VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);
					if (x != null)
					{
						imgPersona.Source = x;
					}

					// The history request is built from the school, the person and the account's
					// ZonaHoraria setting.
					Dictionary<string, object> ddParams = await DatosCuentaHelper.ObtenParametrosHistorial(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, IdPersona, VariablesGlobales.State.DatosActuales.Configuracion.Variables["ZonaHoraria"]);
					RecipienteGenerico<List<PersonaIngreso>> recipiente = await ServidorRecursos.ObtenHistorialIngreso(VariablesGlobales.State.DatosGen.TokenServer, ddParams);
					if (recipiente.SinError)
					{
						Historial = recipiente.Data;
					}
					else
					{
						await DisplayAlert("Error", recipiente.Mensaje, "Entendido");
					}

					lista = new List<GeneralItem>();

					// On a failed request Historial is not assigned, so this block is skipped and
					// no rows or empty-history alert appear.
					if (Historial != null)
					{
						foreach (PersonaIngreso item in Historial)
						{
							string color = "  ";
							string color2 = "#000000";

							// A null Admitido leaves a blank status in black. False gives "No
							// admitido" in red, and true gives "Admitido" in green.
							if (item.Admitido != null)
							{
								color2 = "#e1001a"; //"Red
								color = "No admitido";

								if (item.Admitido == true)
								{
									color = "Admitido";
									color2 = "#3fa52b"; //"Green
								}
							}

							string temp = string.Empty;
							bool tempV = false;
							// A temperature is shown only when the configuration enables
							// temperature taking and the record has a value. tempV marks the row
							// so its temperature is shown.
							if (Configuracion.ConfiguracionBSE.ActivarTomaTemperatura == true)
							{
								if (item.Temperatura != null)
								{
									temp = item.Temperatura + " °C";
									tempV = true;
								}
							}

							// Date and time are formatted separately, e.g. "05/03/2024" and "7:45
							// AM".
							lista.Add(new GeneralItem(item.Fecha.ToString("dd/MM/yyyy"), item.Hora.ToString("h:mm tt"), item.PuntoControlDescripcion, temp, color, color2, tempV));
						}

						lvHistorial.ItemsSource = lista;

						if (lista.Count == 0)
						{
							await DisplayAlert("Atención", "No hay historial de entrada en estos momentos", "Entendido");
						}
					}

					BindingContext = this;
				}
				else
				{
					// The first row is the account holder. Texto3 carries the person Id that
					// ObtenYAbrirInformacion later uses for the server calls.
					ls = new ObservableCollection<GeneralItem>();
					ls.Add(new GeneralItem(VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno.ToLower().Core_UppercaseWords() + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno.ToLower().Core_UppercaseWords() + " " + VariablesGlobales.State.DatosActuales.Persona.Nombre.ToLower().Core_UppercaseWords(), "", VariablesGlobales.State.DatosActuales.Persona.Id, "70", Utils.ObtenNombreRol("70")));

					if (await Utils.ListNotNullorEmpty(VariablesGlobales.State.DatosActuales.Alumnos))
					{
						personas = await DatosCuentaHelper.ListaAlumnosRecoger(VariablesGlobales.State.DatosActuales, VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, false);
						foreach (AlumnoARecoger item in personas)
						{
							ls.Add(new GeneralItem(item.NombreCompleto.ToLower().Core_UppercaseWords(), "", item.ID, "70", Utils.ObtenNombreRol("50")));
						}
					}

					// Selection looks up the index in PersonasCollection but reads from ls. The
					// converted collection must therefore keep the same order and count as ls.
					PersonasCollection = ls.ConvertListaToGeneralItem();
					lvPersonasTutor.ItemsSource = PersonasCollection;
					BindingContext = this;
					TPersonas.IsVisible = true;
				}
			});
		}

		private void lvHistorial_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (!(sender is ListView lv))
				return;

			if (lv.SelectedItem == null)
				return; // ItemSelected is called on deselection, which results in SelectedItem being set to null

			// Clearing the selection lets the same row be tapped again. The resulting
			// null-selection event returns early above.
			lv.SelectedItem = null;
		}

		private void Personas_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (!(sender is ListView lv))
				return;

			if (lv.SelectedItem == null)
				return; // ItemSelected is called on deselection, which results in SelectedItem being set to null

			int pos = PersonasCollection.IndexOf(e.SelectedItem as GeneralItem);
			ObtenYAbrirInformacion(pos);

			lv.SelectedItem = null;
		}

		private void ObtenYAbrirInformacion(int pos)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				// Texto3 and Texto1 hold the Id and display name set when the list was built.
				IdPersona = ls[pos].Texto3;
				Nombre.Text = ls[pos].Texto1;

				Dictionary<string, object> ddParams = await DatosCuentaHelper.ObtenParametrosFlujo(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, IdPersona, Configuracion.ConfiguracionBSE, false);

				RecipienteGenerico<FlujoBSE> recipiente = await ServidorRecursos.ObtenFlujo(VariablesGlobales.State.DatosGen.TokenServer, ddParams);
				if (recipiente.SinError)
				{
					Flujo = recipiente.Data;

					if (!string.IsNullOrEmpty(Flujo.FotoMicro))
					{
						Archivo a = new Archivo();
						a.Nombre = "FotoIngreso.jpg";
						a.Data = Flujo.FotoMicro;
						await Utils.GuardarArchivoBinario(a, VariablesGlobales.State.DatosGen.CuentaActual + "-" + IdPersona);
					}

					// The new page gets the fetched flow and SegundaPantalla true, so it opens
					// directly in history mode.
					await Navigation.PushAsync(new HistorialEntrada(Flujo, true, ls[pos].Texto1, IdPersona));
				}
				else
				{
					await DisplayAlert("Error", recipiente.Mensaje, "Entendido");
				}
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// List mode reloads every time the page appears, including on return from a history
			// page. On first display it therefore loads from both the constructor and here.
			// History pages load only once, from the constructor.
			if (!SegundaPantalla)
			{
				ObtenerInformacion();
			}
		}
	}
}
