/*
 * A popup page that runs a two-factor check. On creation it clears the "2FA" secure-storage entry,
 * asks the server for a value through AplicaTofaDec and stores it under that key. On submit, the
 * stored value and the typed code go to ValidarCodigoTfa; a true result closes the popup and makes
 * InicioPage the main page. Other handlers filter the input, switch to the recovery popup, or drop
 * the current account and return to LoginPage.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using BrataLio.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DobleFactor: Rg.Plugins.Popup.Pages.PopupPage
    {
        public DobleFactor()
        {
            this.InitializeComponent();
            // LlenarInformacion is async void and not awaited, so the page can show and accept a
            // submit before the server value is stored, in which case the submit reads the empty
            // string.
            LlenarInformacion();
        }

        private async void LlenarInformacion()
        {
            btnIngresa2FA.Background = Color.FromHex("#0282C1");

            // Clearing first means a failed request leaves an empty value rather than one from an
            // earlier session.
            await SecureStorage.SetAsync("2FA", string.Empty);
            // On this first call both code arguments are null; .Result blocks until the parameter
            // task completes.
            Dictionary<string, object> param = DatosCuentaHelper.ObtenParamsValidarTFA(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                                                                                                       VariablesGlobales.State.DatosActuales.Persona.Id, null, null).Result;

            RecipienteGenerico<string> tfa = await ServidorRecursos.AplicaTofaDec(VariablesGlobales.State.DatosGen.TokenServer, param);
            if (tfa.SinError)
            {
                await SecureStorage.SetAsync("2FA", tfa.Data);
            }
        }

        async void btnIngresa2FA_Clicked(System.Object sender, System.EventArgs e)
        {
            lblError.IsVisible = false;

            // An empty entry does nothing and leaves the error label hidden.
            if (!string.IsNullOrEmpty(entryCodigo2FA.Text))
            {
                btnIngresa2FA.IsEnabled = false;
                entryCodigo2FA.IsEnabled = false;
                actInd_dfn.IsVisible = true;

                await Task.Delay(300);
                string institucion = VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio;
                string usuario = VariablesGlobales.State.DatosActuales.Persona.Id;

                string codigo2FALocal = await SecureStorage.GetAsync("2FA");
                Dictionary<string, object> param = DatosCuentaHelper.ObtenParamsValidarTFA(institucion, usuario, codigo2FALocal, entryCodigo2FA.Text).Result;

                RecipienteGenerico<bool> r = await ServidorRecursos.ValidarCodigoTfa(VariablesGlobales.State.DatosGen.TokenServer, param);

                // SinError false means the request itself failed, so the controls come back
                // without the error label; SinError true with Data false means a wrong code and
                // shows lblError.
                if (r.SinError)
                {
                    if (r.Data)
                    {
                        await PopupNavigation.Instance.PopAsync();
                        Application.Current.MainPage = new InicioPage();
                    }
                    else
                    {
                        btnIngresa2FA.IsEnabled = true;
                        entryCodigo2FA.IsEnabled = true;
                        actInd_dfn.IsVisible = false;
                        lblError.IsVisible = true;
                    }
                }
                else
                {
                    btnIngresa2FA.IsEnabled = true;
                    entryCodigo2FA.IsEnabled = true;
                    actInd_dfn.IsVisible = false;
                }
            }
        }

        async void AbrirCodigoRecuperación(System.Object sender, System.EventArgs e)
        {
            // The current popup is popped first, so only the recovery popup stays on the stack.
            await PopupNavigation.Instance.PopAsync();


            DobleFactorRecuperacion popupPage = new DobleFactorRecuperacion();
            await PopupNavigation.Instance.PushAsync(popupPage);
        }

        void entryCodigo2FA_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {

            Entry entry = sender as Entry;
            string text = e.NewTextValue;

            // Text with any ASCII letter, or with a ".", is reverted to its old value. For example
            // "12a" and "1.2" are undone, while "12-" is kept.
            Regex r = new Regex("[a-zA-Z]");
            if (!string.IsNullOrEmpty(text))
            {
                if (!r.IsMatch(text))
                {
                    if (text.Contains("."))
                    {
                        entry.Text = e.OldTextValue;
                        return;
                    }
                }
                else
                {
                    entry.Text = e.OldTextValue;
                }
            }
        }

        async void CierraPopup(System.Object sender, System.EventArgs e)
        {
            await SecureStorage.SetAsync("2FA", string.Empty);

            if (VariablesGlobales.State.DatosGen != null && VariablesGlobales.State.DatosGen.CuentaActual != null)
            {
                string cuentaSalida = VariablesGlobales.State.DatosGen.CuentaActual;
                VariablesGlobales.State.DatosGen.CuentasRegistradas.Remove(cuentaSalida);

                // Each remembered account overwrites the previous choice, so the last one in
                // enumeration order becomes current. If none is remembered, CuentaActual still
                // holds the removed key.
                foreach (KeyValuePair<string, Cuenta> cuenta in VariablesGlobales.State.DatosGen.CuentasRegistradas)
                {
                    if (cuenta.Value.Recordar)
                    {
                        VariablesGlobales.State.DatosGen.CuentaActual = cuenta.Value.Institucion + "-" + cuenta.Value.Usuario;
                        VariablesGlobales.State.DatosGen.CuentaUltima = cuenta.Value.Institucion + "-" + cuenta.Value.Usuario;
                    }
                }

                // Saves the changed account data before returning to login.
                Utils.GuardaArchivoDatosPrincipalesSync(VariablesGlobales.State.DatosGen);
            }

            await PopupNavigation.Instance.PopAsync();
            // The "as" cast gives LoginPage null if the application does not implement
            // ILoginManager.
            Application.Current.MainPage = new LoginPage(Application.Current as Core.Interfaces.ILoginManager, false);
        }

    }
}
