/*
 * Shows a profile page in two modes. In list mode the constructor and each OnAppearing rebuild a
 * list of the signed-in person followed by the students from
 * DatosCuentaHelper.ListaAlumnosRecoger. Picking an entry pushes a new MisDatos in detail mode for
 * that id, with its list position as indice. In detail mode the page reads the person from
 * VariablesGlobales.State.DatosActuales or from ServidorRecursos.ObtenDatosCuenta, caches the
 * photo to a file, and fills name, age, birth, address, phone and web-account labels, while a
 * separate request turns the person's JSON into a QR code. EnviarCorreos asks the server to mail
 * QR codes for the ids in lstID, which each mode fills differently.
 */
using Acr.UserDialogs;
using ImageCircle.Forms.Plugin.Abstractions;
using InteractiveAlert;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.Messaging;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using ResourceAPI.Entidades;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BrataLio.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace BrataLio.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MisDatos : ContentPage
	{
		/// <summary>
		/// Person whose data a detail page shows and whose id names the photo cache folder. On the
		/// list page ObtenYAbrirInformacion overwrites it before pushing the next page.
		/// </summary>
		private string IdPersona;
		/// <summary>
		/// True when the person is the signed-in user, so ObtenerInformación reads the global state
		/// instead of calling the server.
		/// </summary>
		private bool DesdeMenu;
		/// <summary>
		/// Picks the mode: false for the list page, true for a detail page. It also stops
		/// OnAppearing from reloading detail pages.
		/// </summary>
		private bool SegundaPantalla;
		/// <summary>
		/// Position the person had on the list page. EnviarCorreos treats any value above 0 as a
		/// tutored person, because the signed-in user is always entry 0.
		/// </summary>
		private int indice;

		/// <summary>
		/// Account data read by the address, phone and web-account sections. Either branch of
		/// ObtenerInformación sets it before those sections run.
		/// </summary>
		private DatosCuentaVPT DatosUsuario;
		private string foto;
		private string edadconmeses;
		private string nombre;
		private string apellidoPaterno;
		private object apellidoMaterno;
		private string cedula;
		private string lugarnacimiento;
		private string fechanacimiento;

		/// <summary>
		/// Reused for each row built in the phone and web-account loops; after a loop they point at
		/// the last row made.
		/// </summary>
		Label lblTexto;
		StackLayout stll;
		BoxView boxview;


		/// <summary>
		/// Bound to lvPersonasTutor. Personas_ItemSelected finds positions in it and uses them to
		/// index ls, so both must keep the same order.
		/// </summary>
		public ObservableCollection<GeneralItem> PersonasCollection { get; private set; }
		private ObservableCollection<GeneralItem> ls;
		/// <summary>
		/// Ids to mail QR codes for. The list page fills it with every listed person; a detail page
		/// rebuilds it in EnviarCorreos.
		/// </summary>
		private List<String> lstID;

		/// <summary>
		/// Students returned for the signed-in account; each one becomes a list entry after the
		/// user's own.
		/// </summary>
		private ObservableCollection<AlumnoARecoger> personas;
		public MisDatos(bool DesdeMenu, string IdPersona, bool SegundaPantalla = false, int indice = 0)
		{
			InitializeComponent();
			this.IdPersona = IdPersona;
			this.DesdeMenu = DesdeMenu;
			this.SegundaPantalla = SegundaPantalla;
			this.indice = indice;
			// List pages run this again in OnAppearing, so the list is built twice when the page
			// is first shown.
			LlenarInformacion();
		}

		private async void LlenarInformacion()
		{
			Title = "Mis datos";
			// Detail pages hide the list and load one person. The list page rebuilds ls and lstID
			// from scratch on each call, so entries never accumulate.
			if (SegundaPantalla)
			{
				SVCuestionario.IsVisible = true;
				TPersonas.IsVisible = false;
				ObtenerInformación();
			}
			else
			{
				SVCuestionario.IsVisible = false;
				ls = new ObservableCollection<GeneralItem>();
				lstID = new List<string>();

				// The signed-in person always comes first, shown surname first.
				// ObtenYAbrirInformacion later reads each entry's Texto3 back as the id to open.
				ls.Add(new GeneralItem(Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno.ToLower()) + " " + Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno.ToLower()) + " " + Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.Nombre.ToLower()), "", VariablesGlobales.State.DatosActuales.Persona.Id, "70", Utils.ObtenNombreRol("70")));
				lstID.Add(VariablesGlobales.State.DatosActuales.Persona.Id);

				// Students are only fetched when the account has a non-empty Alumnos list.
				if (await Utils.ListNotNullorEmpty(VariablesGlobales.State.DatosActuales.Alumnos))
				{
					personas = await DatosCuentaHelper.ListaAlumnosRecoger(VariablesGlobales.State.DatosActuales, VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, false);
					foreach (AlumnoARecoger a in personas)
					{
						// Each student keeps "70" in the fourth slot but takes its role name from
						// "50".
						ls.Add(new GeneralItem((Utils.Core_UppercaseWords(a.NombreCompleto.ToLower())), "", a.ID, "70", Utils.ObtenNombreRol("50")));
						lstID.Add(a.ID);
					}
				}

				PersonasCollection = Utils.ConvertListaMDToGeneralItem(ls);

				lvPersonasTutor.ItemsSource = PersonasCollection;
				BindingContext = this;
				TPersonas.IsVisible = true;
			}
		}

		private void ObtenerInformación()
		{
			// Runs on the UI thread because it sets controls. The loading dialog stays up until
			// the end, or until an error branch hides it.
			Device.BeginInvokeOnMainThread(async () =>
			{
				UserDialogs.Instance.ShowLoading("Cargando información...");
				await Task.Delay(500);

				if (DesdeMenu)
				{
					Title = "Mis datos";
					DatosUsuario = VariablesGlobales.State.DatosActuales;
					foto = VariablesGlobales.State.DatosActuales.Persona.Foto;
					nombre = Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.Nombre.ToLower());
					apellidoPaterno = Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno.ToLower());
					apellidoMaterno = Utils.Core_UppercaseWords(VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno.ToLower());
					cedula = VariablesGlobales.State.DatosActuales.Persona.CedulaIdentidad;
					lugarnacimiento = VariablesGlobales.State.DatosActuales.Persona.LugarNacimiento;

					fechanacimiento = VariablesGlobales.State.DatosActuales.Persona.FechaNacimiento.Date.ToString("dd/MM/yyyy");
					// Subtracting the birth ticks from today gives a DateTime whose ticks equal
					// the elapsed time counted from year 1. Its Year minus 1 is therefore roughly
					// the number of whole years lived.
					DateTime dt = DateTime.Today.AddTicks(-VariablesGlobales.State.DatosActuales.Persona.FechaNacimiento.Ticks);

					int years = dt.Year - 1;
					// Months come from calendar fields. With birth month 5, day 20 and current
					// month 3, day 10: 3-5 gives -2, the earlier day makes it -3, and adding 12
					// gives 9.
					int months = DateTime.Now.Month - VariablesGlobales.State.DatosActuales.Persona.FechaNacimiento.Month;

					if (DateTime.Now.Day < VariablesGlobales.State.DatosActuales.Persona.FechaNacimiento.Day)
					{
						months--;
					}

					if (months < 0) months += 12;
					edadconmeses = years.ToString() + " años " + months.ToString() + " meses";
				}
				else
				{
					Title = "Mis datos";

					
					Dictionary<string, object> dparams = await DatosCuentaHelper.ObtenParametrosCrearCuenta(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, IdPersona);
					RecipienteGenerico<DatosCuentaVPT> dtResult = await ServidorRecursos.ObtenDatosCuenta(VariablesGlobales.State.DatosGen.TokenServer, dparams);

					if (dtResult.SinError)
					{
						DatosUsuario = dtResult.Data;
						foto = dtResult.Data.Persona.Foto;
						nombre = Utils.Core_UppercaseWords(dtResult.Data.Persona.Nombre.ToLower());
						apellidoPaterno = Utils.Core_UppercaseWords(dtResult.Data.Persona.ApellidoPaterno.ToLower());
						apellidoMaterno = Utils.Core_UppercaseWords(dtResult.Data.Persona.ApellidoMaterno.ToLower());
						cedula = dtResult.Data.Persona.CedulaIdentidad;
						lugarnacimiento = dtResult.Data.Persona.LugarNacimiento;

						fechanacimiento = dtResult.Data.Persona.FechaNacimiento.Date.ToString("dd/MM/yyyy");
						DateTime dt = DateTime.Today.AddTicks(-dtResult.Data.Persona.FechaNacimiento.Ticks);

						int years = dt.Year - 1;
						int months = DateTime.Now.Month - dtResult.Data.Persona.FechaNacimiento.Month;

						if (DateTime.Now.Day < dtResult.Data.Persona.FechaNacimiento.Day)
						{
							months--;
						}

						if (months < 0) months += 12;
						edadconmeses = years.ToString() + " años " + months.ToString() + " meses";
					}
					else
					{
						// On failure no labels are filled and TTDatos stays hidden.
						UserDialogs.Instance.HideLoading();
						await DisplayAlert("Error", dtResult.Mensaje, "Entendido");
						return;
					}
				}

				// The photo string is written as Foto.jpg under a folder keyed by account and
				// IdPersona. The path is read back even when nothing was written this time, so a
				// file saved on an earlier visit still shows.
				if (!String.IsNullOrEmpty(foto))
				{
					Archivo Imagen = new Archivo
					{
						Nombre = "Foto.jpg",
						Data = foto
					};
					await Utils.GuardarArchivoBinario(Imagen, $"{VariablesGlobales.State.DatosGen.CuentaActual}-{IdPersona}");
				}
				var url = Utils.ObtenRutaArchivoSync("Foto.jpg", $"{VariablesGlobales.State.DatosGen.CuentaActual}-{IdPersona}");
				if (url != null)
				{
					imgPersona.Source = url;
				}

				// Not awaited, so the QR request runs alongside the label filling below, and its
				// error path can hide the loading dialog on its own.
				CrearCodigoQR(IdPersona);
				
				// Unlike the list entries, the name here reads given name first.
				Nombre.Text = nombre + " " + apellidoPaterno + " " + apellidoMaterno;

				Edad.IsVisible = false;
				// A field left null is not equal to "", so it passes these checks
				// and the label shows only its prefix.
				if (edadconmeses != "")
				{
					Edad.Text = "Edad: " + edadconmeses;
					Edad.IsVisible = true;
				}

				FechaNacimiento.IsVisible = false;
				if (fechanacimiento != "")
				{
					FechaNacimiento.Text = "Nació: " + fechanacimiento;
					FechaNacimiento.IsVisible = true;
				}

				LugarNacimiento.IsVisible = false;
				if (lugarnacimiento != "")
				{
					LugarNacimiento.Text = "En: " + lugarnacimiento;
					LugarNacimiento.IsVisible = true;
				}

				CURP.IsVisible = false;
				if (cedula != "")
				{
					CURP.Text = "CURP: " + cedula;
					CURP.IsVisible = true;
				}

				stllDomicilio.IsVisible = false;
				// DatosUsuario is set here; a failed ObtenDatosCuenta returns before this point
				// after hiding the loading dialog.
				if (DatosUsuario.Persona.Domicilio != null)
				{
					// Calle starts hidden. The exterior and interior numbers are appended to
					// whatever text it already holds, and any of the three parts makes it visible.
					Calle.IsVisible = false;
					if (DatosUsuario.Persona.Domicilio.Calle != null)
					{
						Calle.Text = Utils.Core_UppercaseWords(DatosUsuario.Persona.Domicilio.Calle.ToLower());
						Calle.IsVisible = true;
					}
					if (DatosUsuario.Persona.Domicilio.NumeroExt != null && DatosUsuario.Persona.Domicilio.NumeroExt != "")
					{
						Calle.Text = Calle.Text + " No. Ext " + DatosUsuario.Persona.Domicilio.NumeroExt;
						Calle.IsVisible = true;
					}
					if (DatosUsuario.Persona.Domicilio.NumeroInt != null && DatosUsuario.Persona.Domicilio.NumeroInt != "")
					{
						Calle.Text = Calle.Text + " No. Int " + DatosUsuario.Persona.Domicilio.NumeroInt;
						Calle.IsVisible = true;
					}
					Colonia.IsVisible = false;
					if (DatosUsuario.Persona.Domicilio.Asentamiento != null)
					{
						Colonia.Text = Utils.Core_UppercaseWords(DatosUsuario.Persona.Domicilio.Asentamiento.ToLower());
						Colonia.IsVisible = true;
					}
					Ciudad.IsVisible = false;
					if (DatosUsuario.Persona.Domicilio.Localidad != null)
					{
						Ciudad.Text = Utils.Core_UppercaseWords(DatosUsuario.Persona.Domicilio.Localidad.ToLower());
						Ciudad.IsVisible = true;
					}
					// When there is a locality, the state follows it after a comma; otherwise the
					// state alone replaces the text. The postal code is then appended after " CP.
					// ".
					if (DatosUsuario.Persona.Domicilio.Estado != null && DatosUsuario.Persona.Domicilio.Estado != "")
					{
						if (DatosUsuario.Persona.Domicilio.Localidad != null && DatosUsuario.Persona.Domicilio.Estado != "")
						{
							Ciudad.Text = Ciudad.Text + ", " + Utils.Core_UppercaseWords(DatosUsuario.Persona.Domicilio.Estado.ToLower());
						}
						else
						{
							Ciudad.Text = Utils.Core_UppercaseWords(DatosUsuario.Persona.Domicilio.Estado.ToLower());
						}
						Ciudad.IsVisible = true;
					}
					if (DatosUsuario.Persona.Domicilio.CP != null)
					{
						Ciudad.Text = Ciudad.Text + " CP. " + DatosUsuario.Persona.Domicilio.CP;
						Ciudad.IsVisible = true;
					}
					stllDomicilio.IsVisible = true;
				}

				// hr gives each row in a loop a growing minimum height request of 0, 1, 2 and so
				// on; it is reset before the web-account loop.
				int hr = 0;
				stllTelefonos.IsVisible = false;
				if (DatosUsuario.Persona.Telefonos != null)
				{
					// ObtenerInformación is reached only from a detail page's constructor, so rows
					// are added once per page. The section turns visible only if there is at least
					// one phone.
					foreach (Telefono t in DatosUsuario.Persona.Telefonos)
					{
						stllTelefonos.IsVisible = true;
						double tamanoFuente = 0;
						// Phones get font size 15; tablets and desktops get 16.
						switch (Device.Idiom)
						{
							case TargetIdiom.Phone:
								tamanoFuente = 15;
								break;
							case TargetIdiom.Tablet:
							case TargetIdiom.Desktop:
								tamanoFuente = 16;
								break;
						}
						lblTexto = new Label { TextColor = Color.FromHex("#3e9ce0"), FontSize = tamanoFuente };
						lblTexto.Margin = new Thickness(10, 0, 0, 0);
						lblTexto.Text = t.Tipo + ": " + t.Numero;
						lblTexto.MinimumHeightRequest = hr;
						TapGestureRecognizer lblTextoGesture = new TapGestureRecognizer();
						lblTextoGesture.Tapped += Accion_Telefonos;
						lblTexto.GestureRecognizers.Add(lblTextoGesture);
						boxview = new BoxView { Color = Color.FromHex("#3e9ce0") };
						boxview.HeightRequest = 0.5;
						boxview.WidthRequest = 1;
						boxview.Margin = new Thickness(10, 0, 0, 0);
						stll = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Start, Spacing = 0 };
						stll.Children.Add(lblTexto);
						stll.Children.Add(boxview);
						stllTelefonos.Children.Add(stll);
						hr = hr + 1;
					}
				}

				hr = 0;
				stllServiciosWeb.IsVisible = false;
				if (DatosUsuario.Persona.CuentasWeb != null)
				{
					// Uses the same row layout as the phones, built from each CuentaWeb's type and
					// account and wired to Accion_ServicioWeb.
					foreach (CuentaWeb cw in DatosUsuario.Persona.CuentasWeb)
					{
						stllServiciosWeb.IsVisible = true;
						double tamanoFuente = 0;
						switch (Device.Idiom)
						{
							case TargetIdiom.Phone:
								tamanoFuente = 15;
								break;
							case TargetIdiom.Tablet:
							case TargetIdiom.Desktop:
								tamanoFuente = 16;
								break;
						}
						lblTexto = new Label { TextColor = Color.FromHex("#3e9ce0"), FontSize = tamanoFuente };
						lblTexto.Margin = new Thickness(10, 0, 0, 0);
						lblTexto.Text = cw.Tipo + ": " + cw.Cuenta;
						lblTexto.MinimumHeightRequest = hr;
						TapGestureRecognizer lblTextoGesture = new TapGestureRecognizer();
						lblTextoGesture.Tapped += Accion_ServicioWeb;
						lblTexto.GestureRecognizers.Add(lblTextoGesture);
						boxview = new BoxView { Color = Color.FromHex("#3e9ce0") };
						boxview.HeightRequest = 0.5;
						boxview.WidthRequest = 1;
						boxview.Margin = new Thickness(10, 0, 0, 0);
						stll = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Start, Spacing = 0 };
						stll.Children.Add(lblTexto);
						stll.Children.Add(boxview);
						stllServiciosWeb.Children.Add(stll);
						hr = hr + 1;

					}
				}
				TTDatos.IsVisible = true;
				UserDialogs.Instance.HideLoading();
			});
		}

		private async void CrearCodigoQR(string idPersona)
		{
			// Waits 500 ms before the request, as ObtenerInformación does.
			await Task.Delay(500);

			Dictionary<string, object> dparams = await DatosCuentaHelper.ObtenParametrosJSONPersona(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, idPersona);
			RecipienteGenerico<string> dtResult = await ServidorRecursos.ObtenJSONPersona(VariablesGlobales.State.DatosGen.TokenServer, dparams);
			if (dtResult.SinError)
			{
				// The server returns a JSON string, and the text encoded in the QR code is
				// rst.ObtenerCSV(8).
				DatosPersonaJSON rst = JsonConvert.DeserializeObject<DatosPersonaJSON>(dtResult.Data);

				ZXingBarcodeImageView al = new ZXingBarcodeImageView
				{
					BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
					BarcodeValue = rst.ObtenerCSV(8),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Phones on any platform get a 700×700 image; other idioms get 500×500.
				if (Device.Idiom.Equals(TargetIdiom.Phone))
				{
					al.BarcodeOptions = new EncodingOptions
					{
						Height = 700,
						Width = 700
					};
					if (Device.RuntimePlatform.Equals(Device.iOS))
					{
						al.BarcodeOptions = new EncodingOptions
						{
							Height = 700,
							Width = 700
						};
					}
				}
				else
				{
					al.BarcodeOptions = new EncodingOptions
					{
						Height = 500,
						Width = 500
					};
				}

				// A QR view is added to stllCodigo only when the request succeeds.
				stllCodigo.Children.Add(al);
				BindingContext = this;
			}
			else
			{
				UserDialogs.Instance.HideLoading();
				await DisplayAlert("Error", dtResult.Mensaje, "Entendido");
			}
		}

		void Accion_Telefonos(object sender, EventArgs e)
		{

		}

		void Accion_ServicioWeb(object sender, EventArgs e)
		{

		}

		void Personas_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			ListView listView = sender as ListView;
			// Clearing the selection at the end raises this event again with null, and that call
			// returns here.
			if (listView.SelectedItem == null)
			{
				return;
			}

			// The position found in PersonasCollection is used to index ls in
			// ObtenYAbrirInformacion.
			int Position = PersonasCollection.IndexOf(e.SelectedItem as GeneralItem);

			ObtenYAbrirInformacion(Position);
			((ListView)sender).SelectedItem = null;
		}

		private void ObtenYAbrirInformacion(int pos)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				IdPersona = ls[pos].Texto3;
				// The signed-in user opens with DesdeMenu true and reads local state; anyone else
				// opens with DesdeMenu false, so that detail page fetches from the server.
				if (IdPersona == VariablesGlobales.State.DatosActuales.Persona.Id)
				{
					await Navigation.PushAsync(new MisDatos(true, IdPersona, true, pos));
				}
				else
				{
					await Navigation.PushAsync(new MisDatos(false, IdPersona, true, pos));
				}

			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Detail pages load once, in the constructor; only the list page refreshes each time
			// it appears.
			if (!SegundaPantalla)
				LlenarInformacion();
		}

		private async void EnviarCorreos(object sender, EventArgs e)
		{
			string mensaje = "Los códigos QR se han enviado al correo del tutor.";
			bool Hijos = false;
			bool Tutoreado = false;
			// On a detail page the ids are rebuilt: the signed-in user's id when the account has
			// students, then the viewed person unless already present. Viewing one's own page at
			// indice 0 with students gives one id and Tutoreado false. Viewing a student at indice
			// 2 gives the user's id plus the student's, with Tutoreado true.
			if (SegundaPantalla)
			{
				if (VariablesGlobales.State.DatosActuales!=null)
					Hijos = await Utils.ListNotNullorEmpty(VariablesGlobales.State.DatosActuales.Alumnos);

				mensaje = "El código QR se ha enviado al correo.";
				lstID = new List<string>();

				if (Hijos)
					lstID.Add(VariablesGlobales.State.DatosActuales.Persona.Id);
				
				if(indice > 0)
					Tutoreado = true;

				if(lstID.FindIndex(x => x == IdPersona) == -1)
					lstID.Add(IdPersona);
			}
				

			// On the list page lstID still holds every person listed by LlenarInformacion.
			string[] an = lstID.ToArray();

			Dictionary<string, object> dparams = await DatosCuentaHelper.ObtenParametrosEnviarQR(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, an, Tutoreado);
			RecipienteGenerico<bool> dtResult = await ServidorRecursos.ObtenEnviarQR(VariablesGlobales.State.DatosGen.TokenServer, dparams);
			// The success message is plural on the list page and singular on a detail page.
			if (dtResult.SinError)
			{
				await DisplayAlert("", mensaje, "Entendido");
			}
			else
			{
				await DisplayAlert("Error", dtResult.Mensaje, "Entendido");
			}


		}
	}
}
