/*
 * Shows the user's registered accounts and lets them switch to one, delete one, or add another.
 * The constructor starts Entrada without waiting for it. When the global module is Cuentas,
 * Entrada loads the accounts through DatosCuentaHelper.ListaCuentas into CuentaItems and converts
 * them into DatosModuloCuentas, which the XAML binds to. Tap, selection and menu handlers look up
 * the tapped row's index in DatosModuloCuentas and read the account at that index in CuentaItems.
 * They then call ModuloCuentas, which calls CambiaCuenta. CambiaCuenta makes the account current,
 * loads its data from the server or from the device, and replaces the main page. State is shared
 * through VariablesGlobales.State, and App.estaenproceso guards against repeated taps.
 */
using Acr.UserDialogs;
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BrataLio.Core;
using BrataLio.Core.Interfaces;
using BrataLio.Lenguaje;
using BrataLio.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    public partial class GeneralModulosPage : ContentPage
    {
        List<GeneralItem> items;
        List<KeyValuePair<string, string>> itemsLista;
        List<KeyValuePair<string, string>> itemsFichas;

        List<IMenuItemsType> itemsClases;
        /// <summary>
        /// Account list kept in the same order as DatosModuloCuentas; handlers use a row's index in
        /// one list to read the other.
        /// </summary>
        List<CuentaItem> CuentaItems;
        ObservableCollection<GeneralItem> _DatosModulo;
        ObservableCollection<GeneralItem> _DatosModuloCuentas;
        ObservableCollection<GeneralItem> _DatosBusquedaPersonas;
        /// <summary>
        /// Account picked by the most recent tap or menu action; if CuentaItems is null the
        /// handlers reuse whatever this already holds.
        /// </summary>
        CuentaItem t;
        ObservableCollection<GeneralItem> _ListaPlanteles;
        List<ResourceAPI.Entidades.Persona> itemsPersona;
        string[] itemsAlumno;
        string[] itemsProfesor;
        string RutaFoto;
        int NumPlantel;
        int iPosicionCuenta;
        bool MostrandoArchivo;
        object _PlantelSeleccionado;
        ResourceAPI.Entidades.DatosCuenta InformacionBasica;
        double mfont;
        /// <summary>
        /// Module that was showing before; on UWP, Entrada restores it unless it is still
        /// Bienvenido.
        /// </summary>
        TipoModulo ModuloAnterior;
        string _idPersonaDatos;
        string fotoCuenta;
        BoxView _BoxViewMenu;
        Label txtInfo;

        /// <summary>
        /// Entrada is not awaited, so the constructor returns before the account list is loaded and
        /// the list fills in later. App.estaenproceso is reset here so that a new page accepts taps
        /// again.
        /// </summary>
        public GeneralModulosPage(bool Proviene = false, string DeIdPersona = null)
        {
            _idPersonaDatos = DeIdPersona;
            App.estaenproceso = false;
            InitializeComponent();
            VariablesGlobales.IdChat = "-10";
            _BoxViewMenu = this.FindByName<BoxView>("BoxViewMenu");
            txtInfo = this.FindByName<Label>("txtInfoCuentas");
            ModuloAnterior = TipoModulo.Bienvenido;
            // Removing the handler before adding it keeps it attached once, however many times
            // this runs.
            ListViewCuentas.ItemSelected -= ListViewCuentas_Selected;
            ListViewCuentas.ItemSelected += ListViewCuentas_Selected;
            Entrada();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Sets the header font and toolbar, shows the account panel when the module is Cuentas,
        /// and loads the accounts into DatosModuloCuentas. It sets BindingContext only at the end,
        /// after any awaited load.
        /// </summary>
        public async Task Entrada()
        {

            // Android and UWP use 22 and iOS uses 16.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    mfont = 22;
                    break;
                case "iOS":
                    mfont = 16;
                    break;
                case "UWP":
                    mfont = 22;
                    break;
            }
            GeneralNombre.FontSize = mfont;

            SizeChanged += GeneralModulosPage_SizeChanged;
            VariablesGlobales.IdChat = "-10";
            string NombreCompleto = VariablesGlobales.State.DatosActuales.Persona.Nombre + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno;
            string DatosH = VariablesGlobales.State.DatosGen.CuentaActual;
            // IconoCuenta(0) clears the toolbar; IconoCuenta(1) adds the add-account button and
            // leaves the header name blank.
            if (VariablesGlobales.ModuloActual != TipoModulo.Cuentas)
            {
                IconoCuenta(0);
                GeneralNombre.Text = NombreCompleto;
            }
            else
            {
                IconoCuenta(1);
                GeneralNombre.Text = "";
            }

            if (Device.RuntimePlatform.Equals("UWP"))
            {
                if (ModuloAnterior != TipoModulo.Bienvenido)
                    VariablesGlobales.ModuloActual = ModuloAnterior;
            }
            if (VariablesGlobales.ModuloActual == TipoModulo.Cuentas)
            {
                ModuloAnterior = TipoModulo.Cuentas;
                GridListVCuentas.IsVisible = true;
                GridListGeneral.IsVisible = false;
                Title = AppIdioma.MisCuentas;
                GridCuentas.IsVisible = true;
                UsuarioNombre.Text = NombreCompleto;
                UsuarioInstituto.Text = DatosH;
                int IDUser = Convert.ToInt32(VariablesGlobales.State.DatosActuales.Persona.Id);
                // When no saved photo path is returned, the bundled account icon for the current
                // platform is used instead.
                RutaFoto = Utils.ObtenRutaArchivoSync("Foto.jpg", DatosH);
                switch (Device.RuntimePlatform)
                {
                    case "Android":
                        fotoCuenta = "cuentasusuario.png";
                        break;
                    case "iOS":
                        fotoCuenta = "cuentasusuario.png";
                        break;
                    case "UWP":
                        fotoCuenta = "Recursos/cuentasusuario.png";
                        break;
                }
                _BoxViewMenu.Color = Color.FromHex("#479be5");

                if (RutaFoto == null)
                    RutaFoto = fotoCuenta;

                FotoU.SetValue(Image.SourceProperty, RutaFoto);
                // The list comes from the shared general data, so it covers every account
                // registered on the device.
                CuentaItems = await DatosCuentaHelper.ListaCuentas(VariablesGlobales.State.DatosGen);
                if (CuentaItems != null)
                {
                    DatosModuloCuentas = CuentaItems.ConvertListCuentaItemsToObservableCollection(TipoModulo.Cuentas, VariablesGlobales.State);
                    // An empty list hides the ListView and shows a message; a non-null but empty
                    // list is the only case that sets this text.
                    if (DatosModuloCuentas.Count == 0)
                    {
                        txtInfo.Text = AppIdioma.NoHayCuentasRegistradas;
                        ListViewCuentas.IsVisible = false;
                    }
                    else
                    {
                        txtInfoCuentas.IsVisible = false;
                        ListViewCuentas.IsVisible = true;
                    }
                }
            }

            // Binding to the page itself lets the XAML reach the DatosModuloCuentas property.
            BindingContext = this;
        }

        private void GeneralModulosPage_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 0 clears the toolbar. Any other value adds the add-account item, but only while the
        /// toolbar is empty, so repeated calls don't stack duplicate buttons.
        /// </summary>
        private void IconoCuenta(int dato)
        {
            if (dato.Equals(0))
            {
                ToolbarItems.Clear();
                return;
            }
            string Add = null;
            switch (Device.RuntimePlatform)
            {
                case "UWP":
                    Add = "Recursos/addcuentas.png";
                    break;
                case "iOS":
                    Add = "addcuentas.png";
                    break;
                case "Android":
                    Add = "addcuentas.png";
                    break;
            }

            var MenuCuentaAdd = new ToolbarItem { IconImageSource = (ImageSource)Add, Priority = 0, Text = AppIdioma.AgregarCuenta, Order = ToolbarItemOrder.Default };
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(MenuCuentaAdd);
                // Removing before adding keeps a single Clicked subscription on the item.
                MenuCuentaAdd.Clicked -= ToolbarAddbutton;
                MenuCuentaAdd.Clicked += ToolbarAddbutton;
            }
        }

        public class DatosGeneral
        {
            public string Titulo { get; set; }
            public string Subtitulo { get; set; }
        }

        private void ListViewCuentas_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }
        /// <summary>
        /// Setting SelectedItem to null below raises this event again, and the null check ends that
        /// second call. On UWP nothing happens here. For example, tapping the third row gives index
        /// 2, which selects CuentaItems[2].
        /// </summary>
        private void ListViewCuentas_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView iItem = sender as ListView;
            if (iItem.SelectedItem == null)
                return;
            if (Device.RuntimePlatform != "UWP")
            {
                iPosicionCuenta = DatosModuloCuentas.IndexOf(e.SelectedItem as GeneralItem);
                iItem.SelectedItem = null;
                if (CuentaItems != null)
                    t = CuentaItems[iPosicionCuenta];
                ModuloCuentas(t, TipoCuenta.Cuenta);
            }

        }

        /// <summary>
        /// The image's BindingContext is the row's GeneralItem, so its index in DatosModuloCuentas
        /// identifies the account.
        /// </summary>
        private void CambiarImagen_Clicked(object sender, EventArgs e)
        {
            object iItem = ((Image)sender).BindingContext;
            int iPosicionCuenta = DatosModuloCuentas.IndexOf((GeneralItem)iItem);
            if (CuentaItems != null)
                t = CuentaItems[iPosicionCuenta];
            ModuloCuentas(t, TipoCuenta.Cuenta);
        }

        /// <summary>
        /// The context menu passes the row's GeneralItem as CommandParameter.
        /// </summary>
        private void Borrar(object sender, EventArgs e)
        {
            var mi = sender as MenuItem;
            int iPosicionCuenta = DatosModuloCuentas.IndexOf(mi.CommandParameter as GeneralItem);
            if (CuentaItems != null)
                t = CuentaItems[iPosicionCuenta];
            EliminarCuenta(t, iPosicionCuenta);
        }
        /// <summary>
        /// The row index is carried in the StackLayout's MinimumHeightRequest. A value of 2.0
        /// converts to 2 and deletes CuentaItems[2]. This does nothing on UWP.
        /// </summary>
        private void Borrar_cross(object sender, EventArgs e)
        {
            if (!Device.RuntimePlatform.Equals("UWP"))
            {
                int iFila = Convert.ToInt32((sender as StackLayout).MinimumHeightRequest);
                if (CuentaItems != null)
                    t = CuentaItems[iFila];
                EliminarCuenta(t, iFila);
            }
        }

        /// <summary>
        /// The App.estaenproceso flag blocks further taps until ModuloCuentas clears it when it
        /// finishes.
        /// </summary>
        private void StackLayout_Tapped(object sender, EventArgs e)
        {
            if (!App.estaenproceso)
            {
                App.estaenproceso = true;
                int iFila = Convert.ToInt32((sender as StackLayout).MinimumHeightRequest);
                if (CuentaItems != null)
                    t = CuentaItems[iFila];
                ModuloCuentas(t, TipoCuenta.Cuenta);
            }
        }

        /// <summary>
        /// Switches to the account whose row carried this menu item.
        /// </summary>
        private void CambiarCuenta(object sender, EventArgs e)
        {
            var mi = sender as MenuItem;
            int iPosicionCuenta = DatosModuloCuentas.IndexOf(mi.CommandParameter as GeneralItem);
            if (CuentaItems != null)
                t = CuentaItems[iPosicionCuenta];
            ModuloCuentas(t, TipoCuenta.Cuenta);
        }

        /// <summary>
        /// Asks for confirmation first. On yes, it deletes the account on the main thread, drops
        /// the row, then rebuilds DatosModuloCuentas from a fresh ListaCuentas call that it reads
        /// synchronously through Result. The item index must still match the row when the removal
        /// runs.
        /// </summary>
        private async void EliminarCuenta(CuentaItem CntaItem, int item)
        {
            var answer = await DisplayAlert("Aviso importante", "Se borrará la información de esta cuenta, ¿desea continuar?", "Si", "Cancelar");
            if (answer)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await VariablesGlobales.State.DatosGen.BorrarCuenta(CntaItem.Cuenta);
                    DatosModuloCuentas.RemoveAt(item);
                    OnPropertyChanged("DatosModuloCuentas");
                    CuentaItems = DatosCuentaHelper.ListaCuentas(VariablesGlobales.State.DatosGen).Result;

                    if (CuentaItems != null)
                    {
                        DatosModuloCuentas = CuentaItems.ConvertListCuentaItemsToObservableCollection(TipoModulo.Cuentas, VariablesGlobales.State);

                        // An empty rebuilt list switches to the "no accounts" message; otherwise
                        // the list is shown again.
                        if (DatosModuloCuentas.Count == 0)
                        {
                            txtInfo.Text = AppIdioma.NoHayCuentasRegistradas;
                            ListViewCuentas.IsVisible = false;
                            txtInfo.IsVisible = true;
                        }
                        else
                        {
                            txtInfo.IsVisible = false;
                            ListViewCuentas.IsVisible = true;
                        }
                    }
                });
            }
        }



        /// <summary>
        /// Shows a loading dialog, sets CuentaTutor (null for a normal account, otherwise the
        /// current account), and calls CambiaCuenta with a return to the welcome page.
        /// </summary>
        private async void ModuloCuentas(CuentaItem CntaItem, TipoCuenta Tipo)
        {
            if (Tipo.Equals(TipoCuenta.Cuenta))
            {
                UserDialogs.Instance.ShowLoading(AppIdioma.EspereFavor);
            }
            else
            {
                UserDialogs.Instance.ShowLoading(AppIdioma.Cargando);
            }

            // The Cuenta case makes the chosen account the main one; the other case keeps the
            // current account as CuentaTutor.
            if (Tipo == TipoCuenta.Cuenta)
            {
                VariablesGlobales.State.DatosGen.CuentaTutor = null;
            }
            else
            {
                VariablesGlobales.State.DatosGen.CuentaTutor = VariablesGlobales.State.DatosGen.CuentaActual;
            }
            // CambiaCuenta returns false only when it finds the account unlinked and deletes it,
            // so the list is reloaded to drop that account.
            if (!(await CambiaCuenta(CntaItem.Cuenta, CntaItem.IDPersona, Tipo, true)))
            {
                if (Tipo == TipoCuenta.Cuenta)
                    CuentaItems = await DatosCuentaHelper.ListaCuentas(VariablesGlobales.State.DatosGen);
                else
                    CuentaItems = null;
                // Outside the Cuentas module the raw CuentaItems list goes straight to
                // ListViewGeneral; inside it, the bound collection is rebuilt.
                if (VariablesGlobales.ModuloActual != TipoModulo.Cuentas)
                {
                    if (ListViewGeneral != null)
                        ListViewGeneral.ItemsSource = CuentaItems;
                }
                else
                {
                    if (ListViewCuentas != null && CuentaItems != null)
                        DatosModuloCuentas = CuentaItems.ConvertListCuentaItemsToObservableCollection(TipoModulo.Cuentas, VariablesGlobales.State);
                }
            }
            // Only Asociados and Cuenta hide the loading dialog here.
            if (Tipo == TipoCuenta.Asociados)
            {
                UserDialogs.Instance.HideLoading();
            }
            if (Tipo.Equals(TipoCuenta.Cuenta))
            {
                UserDialogs.Instance.HideLoading();
            }
            // Clearing the flag lets StackLayout_Tapped accept the next tap.
            App.estaenproceso = false;
        }

        /// <summary>
        /// The setter raises PropertyChanged so the bound ListView picks up a replaced collection.
        /// </summary>
        public ObservableCollection<GeneralItem> DatosModuloCuentas
        {
            get { return _DatosModuloCuentas; }
            set
            {
                _DatosModuloCuentas = value; OnPropertyChanged("DatosModuloCuentas");
            }
        }

        public System.Windows.Input.ICommand DoIt { get; set; }

        /// <summary>
        /// Opens LoginPage in add-account mode (true). UWP desktop pushes it onto the navigation
        /// stack, other UWP devices show it modally inside a NavigationPage, iOS pushes it, and
        /// Android shows it modally.
        /// </summary>
        public async void ToolbarAddbutton(Object sender, EventArgs e)
        {
            LoginPage lP = new LoginPage(Xamarin.Forms.Application.Current as ILoginManager, true);
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                if (Device.Idiom.Equals(TargetIdiom.Desktop))
                {
                    await Navigation.PushAsync(lP, true);
                }
                else
                {
                    await Navigation.PushModalAsync(new NavigationPage(lP), true);
                }
            }
            else if (Device.RuntimePlatform.Equals("iOS"))
            {
                await Navigation.PushAsync(lP, true);
            }
            else if (Device.RuntimePlatform.Equals("Android"))
            {
                await Navigation.PushModalAsync(lP, true);
            }
        }

        private void MenuItem_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// After confirmation, deletes the current account, passes the state to
        /// App.CambiodeInterfaz, hides the loading dialog, and opens LoginPage modally with false.
        /// </summary>
        public async void eliminarcuenta_clicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Aviso importante", "Se borrará la información de esta cuenta, ¿desea continuar?", "Si", "Cancelar");
            if (answer)
            {
                UserDialogs.Instance.ShowLoading("Eliminando...");
                await VariablesGlobales.State.DatosGen.BorrarCuenta(VariablesGlobales.State.DatosGen.CuentaActual);
                App.CambiodeInterfaz(VariablesGlobales.State, true);
                LoginPage lPage = new LoginPage(Application.Current as ILoginManager, false);
                UserDialogs.Instance.HideLoading();
                await Navigation.PushModalAsync(lPage);
            }
        }

        /// <summary>
        /// Same row lookup as CambiarImagen_Clicked, but it leads to EliminarCuenta and its
        /// confirmation.
        /// </summary>
        public async void DMeliminarcuenta_clicked(object sender, EventArgs e)
        {
            object iItem = ((Image)sender).BindingContext;
            int iPosicionCuenta = DatosModuloCuentas.IndexOf((GeneralItem)iItem);
            if (CuentaItems != null)
                t = CuentaItems[iPosicionCuenta];
            EliminarCuenta(t, iPosicionCuenta);
        }


        private async void DesvincularCuentas()
        {
            await VariablesGlobales.State.DatosGen.DesvincularCuentas();
        }

        /// <summary>
        /// Makes cuenta the current account first, because the token and file calls that follow act
        /// on the current account. It returns false only when the account is found unlinked and is
        /// deleted; in every other case it returns true, even when no data could be loaded. When
        /// VolverABienvenida is true for a normal account, it replaces the app's main page.
        /// </summary>
        public async Task<bool> CambiaCuenta(string cuenta, string IDPersona, TipoCuenta Tipo, bool VolverABienvenida)
        {
            string sMsgTxt = "";
            bool BorrarCuenta = false;
            bool DatosCargados = false;
            string CuentaAnterior = VariablesGlobales.State.DatosGen.CuentaActual;


            VariablesGlobales.State.DatosGen.CuentaActual = cuenta;



            if (await Utils.HayInternet())
            {
                if (Tipo == TipoCuenta.Cuenta)
                {
                    // If no server token is obtained, it checks whether the account was unlinked.
                    // An unlinked account restores the previous current account and is marked for
                    // deletion. Otherwise it tries for a token once more and, if that also fails,
                    // tells the user that earlier data will be shown.
                    if (!(await VariablesGlobales.State.DatosGen.ObtenTokenServer()))
                    {
                        if (Seguridad.CuentaDesvinculada(VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].Institucion, VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].Usuario, VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].IDPersona, VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].UID))
                        {
                            VariablesGlobales.State.DatosGen.CuentaActual = CuentaAnterior;
                            BorrarCuenta = true;
                        }
                        else if (!(await VariablesGlobales.State.DatosGen.ObtenTokenServer()))
                        {
                            await DisplayAlert(AppIdioma.NoObtenerAutorizacion, AppIdioma.ConsultaDatosAnterioridad, AppIdioma.Entendido);
                        }
                    }
                    // A kept account becomes the last used one, and the general data file is saved
                    // so this choice persists.
                    if (!BorrarCuenta)
                    {
                        VariablesGlobales.State.DatosGen.CuentaTutor = null;
                        VariablesGlobales.State.DatosGen.CuentaUltima = cuenta;
                        await Utils.GuardaArchivoDatosPrincipales(VariablesGlobales.State.DatosGen);
                    }
                    else
                    {
                        // The unlinked account is removed by institution and user, the previous
                        // account is restored, and the caller is told to reload.
                        await VariablesGlobales.State.DatosGen.BorrarCuenta(VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].Institucion, VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].Usuario);

                        VariablesGlobales.State.DatosGen.CuentaActual = CuentaAnterior;
                        UserDialogs.Instance.Toast("La cuenta fue desvinculada");
                        return false;
                    }
                }
                // A valid token is needed to request the account data. Asociados requests use role
                // "50" in place of the token's role.
                if (await VariablesGlobales.State.DatosGen.ValidaTokenServer(""))
                {
                    string iRol = VariablesGlobales.State.DatosGen.TokenServer.Payload.role;
                    if (Tipo == TipoCuenta.Asociados)
                        iRol = "50";
                    Dictionary<string, object> parameters = await DatosCuentaHelper.ObtenParametrosCrearCuenta(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, IDPersona, iRol, false);
                    RecipienteGenerico<ResourceAPI.Entidades.DatosCuentaVPT> DatosCuentaServidorRecursos = await ServidorRecursos.ObtenDatosCuenta(VariablesGlobales.State.DatosGen.TokenServer, parameters);

                    // On success the data becomes current and is saved under this account's name,
                    // so it can be loaded later without a network.
                    if (DatosCuentaServidorRecursos.SinError)
                    {
                        VariablesGlobales.State.DatosActuales = DatosCuentaServidorRecursos.Data;
                        DatosCargados = true;
                        await Utils.GuardaArchivoDatosCuenta(DatosCuentaServidorRecursos.Data, cuenta);
                    }
                    else
                    {
                        sMsgTxt = DatosCuentaServidorRecursos.Mensaje;
                    }
                }
            }

            // Without a network, or when the server call fails, the data saved on the device is
            // used.
            if (!DatosCargados)
            {
                VariablesGlobales.State.DatosActuales = await Utils.CargaArchivoDatosCuenta(cuenta);
                // A null result is treated like missing data.
                if (VariablesGlobales.State.DatosActuales?.Persona == null)
                {
                    if (string.IsNullOrEmpty(sMsgTxt))
                        sMsgTxt = "No se pudieron cargar los datos de la cuenta actual.";
                }
            }
            // The photo is fetched only for normal accounts that have loaded data. It runs on the
            // main thread, and any exception it throws is discarded.
            if (VariablesGlobales.State.DatosActuales != null && VariablesGlobales.State.DatosActuales.Persona != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Tipo.Equals(TipoCuenta.Cuenta))
                        {
                            Utils.ObtenFoto(cuenta);
                        }
                    }
                    catch { }
                });
            }
            else
            {
                // With no usable data, the user sees sMsgTxt, which is either the server message
                // or the default text set above.
                if (Tipo.Equals(TipoCuenta.Cuenta))
                {
                    UserDialogs.Instance.ShowLoading(AppIdioma.Cargando);
                }
                await DisplayAlert(AppIdioma.Atencion, sMsgTxt, AppIdioma.Entendido);
            }
            if (Tipo == TipoCuenta.Cuenta)
            {
                if (VolverABienvenida)
                {
                    // Replacing MainPage drops the current navigation stack and starts again from
                    // InicioPage.
                    Application.Current.MainPage = new InicioPage();

                    if (!Device.RuntimePlatform.Equals("UWP") && VariablesGlobales.State.DatosActuales?.Persona != null)
                    {
                        var msgTxt = AppIdioma.CambioA;
                        // This is skipped when DatosActuales or its Persona is null.
                        UserDialogs.Instance.Toast(msgTxt + " " + VariablesGlobales.State.DatosActuales.Persona.Nombre + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoPaterno + " " + VariablesGlobales.State.DatosActuales.Persona.ApellidoMaterno);
                    }
                    // The account is marked to be remembered, and the stored previous page is
                    // cleared so navigation starts fresh.
                    VariablesGlobales.State.DatosGen.CuentasRegistradas[cuenta].Recordar = true;
                    Configuracion.PaginaAnteriorEscogida = null;
                }
            }
            // This matches the loading dialog that ModuloCuentas opened for normal accounts.
            if (Tipo.Equals(TipoCuenta.Cuenta))
                UserDialogs.Instance.HideLoading();
            return true;
        }
    }
}
