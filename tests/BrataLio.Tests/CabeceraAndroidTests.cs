// Pruebas de la cabecera Android (003): MainActivity arrancada por el sustituto del anfitrión
// Android (stubs/Android), como la arranca el teléfono.
using System;
using System.IO;
using System.Text;
using BrataLio.Droid;
using BrataLio.ViewModel;
using Stubs.Anfitrion;
using Xamarin.Forms;
using Xunit;

namespace BrataLio.Tests
{
    public class CabeceraAndroidTests : PruebaConDatos
    {
        static MainActivity Arranca()
        {
            // The wait below only succeeds once a different Application exists, so one left over
            // from an earlier test cannot satisfy it.
            var antes = Application.Current;
            var actividad = new MainActivity();
            actividad.PerformCreate(null);
            actividad.PerformResume();
            Assert.True(Telefono.BombeaHasta(() => Application.Current != antes && Application.Current.MainPage is UI.LoginPage),
                "no se mostró la página de inicio de sesión");
            return actividad;
        }

        [Fact]
        public void PrimerArranque_IniciaFormsYMuestraLogin()
        {
            var actividad = Arranca();

            Assert.Same(actividad, Forms.Context);
            Assert.Equal(Device.Android, Device.RuntimePlatform);
            Assert.IsType<MainActivity>(DependencyService.Get<Core.Interfaces.ICloseApplication>());
        }

        [Fact]
        public void Termometro_TramaBuenaDaTemperaturaYModoEquivocadoAvisa()
        {
            var actividad = Arranca();
            string leida = null, deNuevo = null;
            var oyente = new object();
            MessagingCenter.Subscribe<string>(oyente, "TemperaturaLeida", t => leida = t);
            MessagingCenter.Subscribe<string>(oyente, "IntentarDeNuevo", t => deNuevo = t);
            try
            {
                // Bombea lets the thermometer selection be handled before any frame is fed in.
                MessagingCenter.Send(new TermometroModel { Tipo = TermometroModel.T_K3_1 }, "TermometroSeleccionado");
                Telefono.Bombea();

                actividad.OnNewData(Encoding.UTF8.GetBytes("T Object: 36.625 C, weak low"));
                Assert.True(Telefono.BombeaHasta(() => leida != null));
                // The frame's 36.625 is expected back as 36.6, formatted with the current culture
                // through float.ToString.
                Assert.Equal(36.6f.ToString(), leida);

                leida = null;
                actividad.OnNewData(Encoding.UTF8.GetBytes(" cfg.mode = 0, surface"));
                Assert.True(Telefono.BombeaHasta(() => leida != null));
                // A frame reporting the wrong K3 mode still sends TemperaturaLeida, but with an
                // empty string, and raises a native dialog instead.
                Assert.Equal("", leida);
                Assert.Equal("Por favor cambie el modo de lectura del K3 a Body", Telefono.DialogoNativo?.Mensaje);
                // The dialog is dismissed before the next step so it does not stay open.
                Telefono.DialogoNativo.Pulsa();

                // Sin puerto abierto la orden de lectura no se escribe: se pide intentar de nuevo.
                MessagingCenter.Send(new Button(), "TDLeer");
                Assert.True(Telefono.BombeaHasta(() => deNuevo != null));
            }
            finally
            {
                // Unsubscribing in finally stops these handlers from catching messages in later
                // tests, even when an assertion fails.
                MessagingCenter.Unsubscribe<string>(oyente, "TemperaturaLeida");
                MessagingCenter.Unsubscribe<string>(oyente, "IntentarDeNuevo");
            }
        }
    }
}
