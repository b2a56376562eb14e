/*
 * Shows a popup where the user enters a two-factor recovery code instead of the normal
 * second-factor code. The entered code is compared with the value stored under "2FA" in
 * SecureStorage. On a match and user confirmation, the server is asked to disable the second
 * factor, and the app moves to InicioPage. Other handlers either go back to the DobleFactor popup,
 * or abandon login. Abandoning clears the stored code, drops the current account from the saved
 * account data, and returns to LoginPage.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using BrataLio.Core;
using BrataLio.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DobleFactorRecuperacion : Rg.Plugins.Popup.Pages.PopupPage
    {
        public DobleFactorRecuperacion()
        {
            InitializeComponent();

            LlenarInformacion();
        }

        private void LlenarInformacion()
        {
            bntIngresaRec.Background = Color.FromHex("#0282C1");
        }

        private async void bntIngresaRec_Clicked(object sender, EventArgs e)
        {
            // Hides any error from a previous attempt so each submission starts with no message
            // shown.
            lblError.IsVisible = false;

            // An empty entry does nothing at all; no error label or alert appears.
            if (!string.IsNullOrEmpty(entryCodigoRec.Text))
            {
                // Input is locked while the checks and the server call are awaited; every branch
                // that stays on this popup unlocks it again.
                bntIngresaRec.IsEnabled = false;
                entryCodigoRec.IsEnabled = false;

                // Trimming lets a code pasted with surrounding spaces still match, since the
                // comparison below is exact and case-sensitive.
                string codigo = entryCodigoRec.Text.Trim();
                string codRecuperacion = await SecureStorage.GetAsync("2FA");

                if (codigo == codRecuperacion)
                {
                    string msje = "Su autenticación con Doble Factor será desactivada al utilizar el código de recuperación. Es necesario activarla nuevamente desde la plataforma si desea continuar usando esta funcionalidad.";

                    // DisplayAlert returns true only when "Continuar" is chosen; "Cancelar" falls
                    // to the else branch and unlocks the form.
                    if (await App.LoginContext.DisplayAlert("", msje, "Continuar", "Cancelar"))
                    {
                        actInd_dfr.IsVisible = true;
                        // The short pause gives the activity indicator time to appear before the
                        // request work starts.
                        await Task.Delay(300);

                        // Request parameters come from the colegio in the server token payload and
                        // the current person's Id; .Result waits for the task synchronously.
                        var parametrosSolicitud = DatosCuentaHelper.ObtenParamsValidarTFA(
                                VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio,
                                VariablesGlobales.State.DatosActuales.Persona.Id).Result;


                        var resultado = await ServidorRecursos.DesactivarDobleFactor(VariablesGlobales.State.DatosGen.TokenServer, parametrosSolicitud);

                        if (resultado.SinError)
                        {
                            // The popup is popped before MainPage is replaced, so it does not stay
                            // on the popup stack above the new page.
                            await PopupNavigation.Instance.PopAsync(true);

                            Application.Current.MainPage = new InicioPage();
                        }
                        else
                        {
                            actInd_dfr.IsVisible = false;
                            bntIngresaRec.IsEnabled = true;
                            entryCodigoRec.IsEnabled = true;

                            // Falls back to a fixed message when the server reports an error
                            // without text.
                            string msj = string.IsNullOrEmpty(resultado.Mensaje) ? "Código incorrecto" : resultado.Mensaje;
                            await App.LoginContext.DisplayAlert("Atención", msj, "Entendido");
                        }
                    }
                    else
                    {
                        actInd_dfr.IsVisible = false;
                        bntIngresaRec.IsEnabled = true;
                        entryCodigoRec.IsEnabled = true;
                    }
                }
                else
                {
                    // A wrong code is reported through lblError rather than an alert.
                    actInd_dfr.IsVisible = false;
                    bntIngresaRec.IsEnabled = true;
                    entryCodigoRec.IsEnabled = true;

                    lblError.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Swaps this popup for a fresh DobleFactor popup; the tap handler below does the same for
        /// gesture events.
        /// </summary>
        async void RegresaCodigo2FA(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);

            DobleFactor df = new DobleFactor();
            await PopupNavigation.Instance.PushAsync(df, true);
        }

        async void Tap_RegresaCodigo2FA(Object sender, TappedEventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);

            DobleFactor df = new DobleFactor();
            await PopupNavigation.Instance.PushAsync(df, true);
        }

        /// <summary>
        /// Abandons the login: the stored recovery code is overwritten, the current account is
        /// dropped, and the app returns to LoginPage.
        /// </summary>
        async void CierraPopup(object sender, TappedEventArgs e)
        {
            await SecureStorage.SetAsync("2FA", string.Empty);

            if (VariablesGlobales.State.DatosGen != null && VariablesGlobales.State.DatosGen.CuentaActual != null)
            {
                var cuentaActual = VariablesGlobales.State.DatosGen.CuentaActual;

                // CuentasRegistradas is keyed by the same string held in CuentaActual.
                VariablesGlobales.State.DatosGen.CuentasRegistradas.Remove(cuentaActual);

                // Each remembered account overwrites both fields, so the last one in enumeration
                // order wins. For example, Institucion "X" and Usuario "u" give "X-u". If no
                // account remains with Recordar set, CuentaActual keeps the removed key.
                foreach (var cuenta in VariablesGlobales.State.DatosGen.CuentasRegistradas)
                {
                    if (cuenta.Value.Recordar)
                    {
                        VariablesGlobales.State.DatosGen.CuentaActual = cuenta.Value.Institucion + "-" + cuenta.Value.Usuario;
                        VariablesGlobales.State.DatosGen.CuentaUltima = cuenta.Value.Institucion + "-" + cuenta.Value.Usuario;
                    }
                }

                // The updated account data is written out before navigating away.
                Utils.GuardaArchivoDatosPrincipalesSync(VariablesGlobales.State.DatosGen);
            }

            await PopupNavigation.Instance.PopAsync(true);

            Application.Current.MainPage = new LoginPage(Application.Current as ILoginManager, false);
        }

        /// <summary>
        /// Same steps as the tapped overload, for sources that raise plain EventArgs.
        /// </summary>
        async void CierraPopup(object sender, EventArgs e)
        {
            await SecureStorage.SetAsync("2FA", string.Empty);

            if (VariablesGlobales.State.DatosGen != null && VariablesGlobales.State.DatosGen.CuentaActual != null)
            {
                var cuentaActual = VariablesGlobales.State.DatosGen.CuentaActual;

                VariablesGlobales.State.DatosGen.CuentasRegistradas.Remove(cuentaActual);

                foreach (var cuenta in VariablesGlobales.State.DatosGen.CuentasRegistradas)
                {
                    if (cuenta.Value.Recordar)
                    {
                        VariablesGlobales.State.DatosGen.CuentaActual = cuenta.Value.Institucion + "-" + cuenta.Value.Usuario;
                        VariablesGlobales.State.DatosGen.CuentaUltima = cuenta.Value.Institucion + "-" + cuenta.Value.Usuario;
                    }
                }

                Utils.GuardaArchivoDatosPrincipalesSync(VariablesGlobales.State.DatosGen);
            }

            await PopupNavigation.Instance.PopAsync(true);

            Application.Current.MainPage = new LoginPage(Application.Current as ILoginManager, false);
        }
    }
}
