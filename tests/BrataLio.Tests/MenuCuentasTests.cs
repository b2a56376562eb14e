// Pruebas por el anfitrión (stubs/Host, Sesion) contra el servidor sustituto: inicio y menú, doble
// factor, mis cuentas, preferencias, cerrar sesión, acerca de y salir.
using System;
using System.IO;
using System.Linq;
using BrataLio.Core;
using Newtonsoft.Json.Linq;
using Stubs.Host;
using Xunit;
using Estado = Servidor.Estado;
using static BrataLio.Tests.InicioSesionTests;

namespace BrataLio.Tests
{
    /// <summary>
    /// Each test resets the test server, and Arranca points the app's data folder at its own
    /// subfolder of the base class's carpeta, so saved accounts and preferences from one scenario
    /// never leak into another.
    /// </summary>
    public class MenuCuentasTests : PruebaConDatos
    {
        public MenuCuentasTests() => ServidorPrueba.Instancia.Reiniciar();

        /// <summary>Un arranque en la carpeta de datos «sub», que empieza en el login.</summary>
        Sesion Arranca(string sub)
        {
            // Set before the Sesion is created so that its start-up uses this folder, and asserted
            // to start at the login page.
            Environment.SetEnvironmentVariable("BRATALIO_DATOS", Path.Combine(carpeta, sub));
            var s = new Sesion();
            Assert.StartsWith("== LoginPage ==", s.Iniciar());
            return s;
        }

        /// <summary>Las cuentas registradas en el archivo de cuentas de la carpeta «sub».</summary>
        string[] Cuentas(string sub) =>
            JObject.Parse(File.ReadAllText(Path.Combine(carpeta, sub, "DatosAplicacion.json")))["CuentasRegistradas"].Children<JProperty>().Select(p => p.Name).ToArray();

        /// <summary>
        /// Requires that the server still holds at least one record for the user, and that every
        /// such record has account Status 0, which is how these tests recognise an unlinked
        /// account.
        /// </summary>
        static void Desvinculado(string usuario)
        {
            var registros = Estado.Registros.Values.Where(r => r.Usuario == usuario).ToList();
            Assert.NotEmpty(registros);
            Assert.All(registros, r => Assert.Equal(0, r.Cuenta.Status));
        }

        [Fact]
        public void MenuConEncabezados_CadaOpcionAbreSuPagina_FueraDeHorarioAvisa()
        {
            var s = Arranca("padre");
            string menu = Entra(s, "padre", "padre123");
            // Menu text is compared with its exact indentation and newlines, so any change to how
            // headings or item numbers are rendered breaks these asserts.
            Assert.Contains("   [Familiar]\n", menu);
            Assert.Contains("   [Mis cuentas]\n    6. Mis cuentas\n", menu);
            // Headings are not tappable entries; tapping one yields the host's nothing-to-tap
            // reply.
            Assert.StartsWith("?? no hay nada que tocar", s.Ejecutar("tap Familiar"));
            // Each pair is a menu option and the page path it must open. AcercaDe opens as its own
            // page and is closed with Cerrar, while the rest return through the menu button, so
            // every pick starts from the menu.
            foreach (var (opcion, pagina) in new[]
            {
                ("Cuestionario preingreso", "InicioPage > Cuestionario"), ("Historial de entrada", "InicioPage > HistorialEntrada"),
                ("Recoger alumnos", "InicioPage > Recoger"), ("Mis cuentas", "InicioPage > GeneralModulosPage"),
                ("Mis datos", "InicioPage > MisDatos"), ("Preferencias", "InicioPage > PreferenciasPage"), ("Acerca de", "AcercaDe"),
            })
            {
                string p = s.Ejecutar("pick ListViewMenu " + opcion);
                Assert.StartsWith("== " + pagina, p);
                Assert.DoesNotContain("[Error]", p);
                s.Ejecutar(pagina == "AcercaDe" ? "tap Cerrar" : "tap menú");
            }

            // El horario de operación del servidor ya terminó hoy: Recoger lo dice y se queda en Bienvenida.
            Estado.D.ConfiguracionBSE.OperacionInicio = new DateTime(2020, 1, 1, 0, 0, 0);
            // The operating window is a one-second span on a past date. The alert prints both ends
            // as 00:00 because it shows hours and minutes only, and Arranca with a new folder
            // forces a fresh login under this configuration.
            Estado.D.ConfiguracionBSE.OperacionFin = new DateTime(2020, 1, 1, 0, 0, 1);
            s = Arranca("fuera");
            Entra(s, "padre", "padre123");
            string fuera = s.Ejecutar("pick ListViewMenu Recoger alumnos");
            Assert.StartsWith("== InicioPage > Bienvenida", fuera);
            Assert.Contains("[Alerta] Atención: Esta opción está disponible dentro del horario de operación de Bratalio 00:00 hrs a 00:00 hrs", fuera);
        }

        [Fact]
        public void CodigoCorrectoEntra_ElDeRecuperacionApagaElDobleFactorYEntra()
        {
            // The server's own helper derives the code from the stored secret, so the test types
            // exactly what the server accepts at that moment.
            string secreto = Estado.D.Cuentas.Find(c => c.Usuario == "madre").SecretoTFA;
            var s = Arranca("madre");
            Assert.StartsWith("== DobleFactor ==", Entra(s, "madre", "madre123"));
            s.Ejecutar("type entryCodigo2FA " + Servidor.Recursos.CodigoTfa(secreto));
            string inicio = s.Ejecutar("tap Ingresar");
            Assert.StartsWith("== InicioPage > MenuPage", inicio);
            Assert.Contains("Laura Méndez Ortiz", inicio);

            // A different folder makes the second start log in from scratch, so it reaches the
            // two-factor page again.
            s = Arranca("recupera");
            Entra(s, "madre", "madre123");
            Assert.StartsWith("== DobleFactorRecuperacion ==", s.Ejecutar("tap código de recuperación"));
            // The recovery entry takes the secret itself; confirming with Continuar logs in, and
            // the server account must then have DobleFactor off.
            s.Ejecutar("type entryCodigoRec " + secreto);
            Assert.Contains("{Continuar | Cancelar}", s.Ejecutar("tap bntIngresaRec"));
            Assert.StartsWith("== InicioPage > MenuPage", s.Ejecutar("answer Continuar"));
            Assert.False(Estado.D.Cuentas.Find(c => c.Usuario == "madre").DobleFactor);
        }

        [Fact]
        public void CodigoErroneoSeRechaza_CerrarVuelveAlLoginSinLaCuenta()
        {
            string bueno = Servidor.Recursos.CodigoTfa(Estado.D.Cuentas.Find(c => c.Usuario == "madre").SecretoTFA);
            var s = Arranca("madre");
            Entra(s, "madre", "madre123");
            // Adds one to the valid six-digit code and wraps at 1000000 so it stays six digits and
            // differs from the good one, e.g. 123456 becomes 123457 and 999999 becomes 000000.
            s.Ejecutar("type entryCodigo2FA " + ((int.Parse(bueno) + 1) % 1000000).ToString("D6"));
            string malo = s.Ejecutar("tap Ingresar");
            Assert.StartsWith("== DobleFactor ==", malo);
            Assert.True(malo.Contains("Label lblError: Código inválido"), malo);
            // Leaving the two-factor page must not keep the half-authenticated account in the
            // saved accounts file.
            Assert.StartsWith("== LoginPage ==", s.Ejecutar("tap cerrar.png"));
            Assert.Empty(Cuentas("madre"));
        }

        [Fact]
        public void DosCuentas_CambiarTraeLaOtra_BorrarLaDesvinculaYLaQuitaDelArchivo()
        {
            var s = Arranca("cuentas");
            Entra(s, "padre", "padre123");
            s.Ejecutar("pick ListViewMenu Mis cuentas");
            // Adding an account reuses the login page under a different title; logging in there
            // makes the new user the current one.
            Assert.StartsWith("== LoginPage \"Agregar cuenta\"", s.Ejecutar("tap Agregar cuenta"));
            Assert.Contains("Pedro Castillo Ruiz", Entra(s, "guardia", "guardia123"));
            string lista = s.Ejecutar("pick ListViewMenu Mis cuentas");
            // The list shows the current account by its institution-user key and numbers the other
            // saved accounts from 0.
            Assert.Contains("UsuarioInstituto: demo-guardia", lista);
            Assert.Contains("0. Jorge Ramírez Soto", lista);

            // Picking row 0 switches back to the first account, whose menu includes Recoger
            // alumnos, and the global token's sub must follow that switch.
            string cambio = s.Ejecutar("pick ListViewCuentas 0");
            Assert.StartsWith("== InicioPage > MenuPage", cambio);
            Assert.Contains("Recoger alumnos", cambio);
            Assert.Equal("1001", VariablesGlobales.State.DatosGen.TokenServer.Payload.sub);

            s.Ejecutar("pick ListViewMenu Mis cuentas");
            // Deleting the other account after answering Si leaves no other account to list,
            // unlinks it on the server and removes its key from the file, leaving only the current
            // one.
            s.Ejecutar("tap eliminar.png");
            Assert.Contains("No hay cuentas guardadas.", s.Ejecutar("answer Si"));
            Desvinculado("guardia");
            Assert.Equal(new[] { "demo-padre" }, Cuentas("cuentas"));
        }

        [Fact]
        public void CambiarAUnaCuentaDesvinculadaLoAvisaYLaListaSigueMostrandoLasDemas()
        {
            var s = Arranca("desvinculada");
            Entra(s, "padre", "padre123");
            foreach (var (usuario, clave) in new[] { ("guardia", "guardia123"), ("docente", "docente123") })
            {
                s.Ejecutar("pick ListViewMenu Mis cuentas");
                s.Ejecutar("tap Agregar cuenta");
                Entra(s, usuario, clave);
            }
            Assert.Contains("1. Pedro Castillo Ruiz", s.Ejecutar("pick ListViewMenu Mis cuentas"));
            // El servidor desvincula al guardia: al elegirlo lo avisa, la lista se vuelve a cargar y
            // sigue mostrando al padre, que se puede elegir.
            lock (Estado.Cerrojo) foreach (var r in Estado.Registros.Values.Where(r => r.Usuario == "guardia")) r.Cuenta.Status = 0;
            // The row is picked by name rather than by index, so the step does not depend on row
            // order.
            string tras = s.Ejecutar("pick ListViewCuentas Pedro Castillo Ruiz");
            // After the warning the list reloads without an error and still offers the remaining
            // account, which can then be chosen.
            Assert.Contains("[Aviso] La cuenta fue desvinculada", tras);
            Assert.Contains("0. Jorge Ramírez Soto", tras);
            Assert.DoesNotContain("[Error]", tras);
            string cambio = s.Ejecutar("pick ListViewCuentas Jorge Ramírez Soto");
            Assert.StartsWith("== InicioPage > MenuPage", cambio);
            Assert.Equal("1001", VariablesGlobales.State.DatosGen.TokenServer.Payload.sub);
        }

        [Fact]
        public void BorrarLaCuentaActualLlevaAlLoginYElSiguienteArranqueNoEntra()
        {
            var s = Arranca("actual");
            // Logging in with recordar means a later start would enter on its own; after the
            // current account is deleted, a fresh Sesion must still land on the login page.
            Entra(s, "padre", "padre123", recordar: true);
            s.Ejecutar("pick ListViewMenu Mis cuentas");
            Assert.Contains("[Alerta] Aviso importante", s.Ejecutar("tap Eliminar cuenta"));
            Assert.StartsWith("== LoginPage ==", s.Ejecutar("answer Si"));
            Desvinculado("padre");
            Assert.Empty(Cuentas("actual"));
            // This Sesion uses the same BRATALIO_DATOS folder that Arranca left set.
            Assert.StartsWith("== LoginPage ==", new Sesion().Iniciar());
        }

        [Fact]
        public void CadaPreferenciaSeGuardaYSigueTrasReiniciar()
        {
            var s = Arranca("prefs");
            Entra(s, "guardia", "guardia123", recordar: true);
            s.Ejecutar("pick ListViewMenu Preferencias");
            // Four switches are toggled on and the eAlumnosVoceo and eSegundosVoceo entries are
            // typed; nothing is saved explicitly, so each change must persist by itself.
            foreach (var sw in new[] { "swModoNocturno", "swRecInstituto", "swRecUsuario", "swIngresoManual" }) s.Ejecutar("toggle " + sw);
            s.Ejecutar("type eAlumnosVoceo 3");
            s.Ejecutar("type eSegundosVoceo 8");

            // Reinicio: entra solo (inicio automático), con el tema nocturno y las preferencias guardadas.
            var r = new Sesion();
            // The new Sesion shares the data folder, and because the login used recordar it goes
            // straight to the menu.
            Assert.StartsWith("== InicioPage > MenuPage", r.Iniciar());
            // Night mode is checked through the NavPrincipal application resource, which must hold
            // the dark colour after the restart.
            Assert.Equal("#262626", Xamarin.Forms.Application.Current.Resources["NavPrincipal"]);
            string p = r.Ejecutar("pick ListViewMenu Preferencias");
            // swInicioAutomatico was never toggled in this test, but it must read on after a login
            // with recordar.
            foreach (var sw in new[] { "swModoNocturno", "swInicioAutomatico", "swIngresoManual", "swRecInstituto", "swRecUsuario" })
                Assert.Contains("Switch " + sw + ": sí", p);
            Assert.Contains("Entry eAlumnosVoceo: \"3\"", p);
            Assert.Contains("Entry eSegundosVoceo: \"8\"", p);

            // Turning automatic start off makes the next start stop at the login page, with the
            // institution and user prefilled by the switches toggled earlier.
            r.Ejecutar("toggle swInicioAutomatico");
            string login = new Sesion().Iniciar();
            Assert.StartsWith("== LoginPage ==", login);
            Assert.Contains("Entry eInstitucion: \"demo\"", login);
            Assert.Contains("Entry eUsuario: \"guardia\"", login);
        }

        [Fact]
        public void CerrarSesionPreguntaVaAlLoginYElSiguienteArranqueNoEntra()
        {
            var s = Arranca("cierra");
            Entra(s, "padre", "padre123", recordar: true);
            Assert.Contains("[Alerta] Confirme:", s.Ejecutar("pick ListViewMenu Cerrar sesión"));
            // Confirming the logout must also drop the remembered login, so a fresh start does not
            // enter.
            Assert.StartsWith("== LoginPage ==", s.Ejecutar("answer Cerrar sesión"));
            Assert.StartsWith("== LoginPage ==", new Sesion().Iniciar());
        }

        [Fact]
        public void AcercaDeAbreSusEnlacesEnElNavegador()
        {
            var s = Arranca("acerca");
            Entra(s, "padre", "padre123");
            Assert.StartsWith("== AcercaDe ==", s.Ejecutar("pick ListViewMenu Acerca de"));
            // Links are not followed; the host reports each one as an [Abre] line, so only the
            // exact address is checked.
            Assert.Contains("[Abre] http://www.empresa-ejemplo.example/avisodeprivacidad.pdf", s.Ejecutar("tap Aviso de privacidad"));
            Assert.Contains("[Abre] https://www.cliente-ejemplo.example/terminosycondiciones.pdf", s.Ejecutar("tap Términos y condiciones"));
            Assert.StartsWith("== InicioPage > Bienvenida", s.Ejecutar("tap Cerrar"));
        }

        [Fact]
        public void AtrasConElMenuAbiertoPreguntaYCierraLaApp()
        {
            var s = Arranca("salir");
            Entra(s, "padre", "padre123");
            // With the menu open right after login, back asks to exit, and Cancelar keeps the app
            // running.
            Assert.Contains("[Alerta] Salir:", s.Ejecutar("back"));
            Assert.DoesNotContain("[La app se cerró]", s.Ejecutar("answer Cancelar"));

            // En Bienvenida (menú cerrado) atrás abre el menú; otra vez, pregunta y cierra.
            s.Ejecutar("pick ListViewMenu Acerca de");
            Assert.StartsWith("== InicioPage > Bienvenida", s.Ejecutar("tap Cerrar"));
            // From Bienvenida the first back only opens the menu; the second one asks, and Aceptar
            // closes the app.
            Assert.StartsWith("== InicioPage > MenuPage", s.Ejecutar("back"));
            Assert.Contains("[Alerta] Salir:", s.Ejecutar("back"));
            Assert.Contains("[La app se cerró]", s.Ejecutar("answer Aceptar"));
        }
    }
}
