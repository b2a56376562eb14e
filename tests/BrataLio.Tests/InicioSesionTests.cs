// Pruebas del arranque con sesión recordada y del inicio de sesión por el anfitrión
// (stubs/Host, Sesion): MainActivity junta App y LoginPage sobre el sustituto de Android, contra el
// servidor sustituto (ServidorPrueba).
using System;
using System.IO;
using Stubs.Host;
using Xunit;

namespace BrataLio.Tests
{
    public class InicioSesionTests : PruebaConDatos
    {
        public InicioSesionTests() => ServidorPrueba.Instancia.Reiniciar();

        /// <summary>Un arranque en una carpeta de datos nueva; la sesión empieza en el login.</summary>
        Sesion Arranca(string subcarpeta = "")
        {
            Environment.SetEnvironmentVariable("BRATALIO_DATOS", Path.Combine(carpeta, subcarpeta));
            var s = new Sesion();
            Assert.StartsWith("== LoginPage ==", s.Iniciar());
            return s;
        }

        internal static string Entra(Sesion s, string usuario, string clave, bool recordar = false)
        {
            s.Ejecutar("type eInstitucion demo");
            s.Ejecutar("type eUsuario " + usuario);
            s.Ejecutar("type eContrasena " + clave);
            if (recordar) s.Ejecutar("toggle swRecordar");
            return s.Ejecutar("tap Iniciar sesión");
        }

        [Fact]
        public void TrasEntrarRecordandoElSiguienteArranqueEntraSolo_SinConfirmarElDobleFactorNo()
        {
            Assert.StartsWith("== InicioPage > MenuPage", Entra(Arranca(), "padre", "padre123", recordar: true));

            // El servidor se reinicia (olvida lo que tenía en memoria) y la app vuelve a arrancar.
            ServidorPrueba.Instancia.Reiniciar();
            var s = new Sesion();
            string inicio = s.Iniciar();
            Assert.StartsWith("== InicioPage > MenuPage", inicio);
            Assert.Contains("Jorge Ramírez Soto", inicio);
            Assert.DoesNotContain("[Error]", inicio);

            // Se agrega madre recordándola y la app se cierra con el código de doble factor sin
            // confirmar: el siguiente arranque la quita y entra la cuenta recordada que ya estaba.
            s.Ejecutar("pick ListViewMenu Mis cuentas");
            s.Ejecutar("tap Agregar cuenta");
            Assert.StartsWith("== DobleFactor ==", Entra(s, "madre", "madre123", recordar: true));
            inicio = new Sesion().Iniciar();
            Assert.Contains("Jorge Ramírez Soto", inicio);
            Assert.DoesNotContain("demo-madre", File.ReadAllText(Path.Combine(carpeta, "DatosAplicacion.json")));
        }

        [Fact]
        public void CuentaGuardadaDesvinculadaQueNoSePuedeVolverACrearSeQuedaEnElLogin()
        {
            var s = Arranca("desvinculada");
            Entra(s, "padre", "padre123");
            s.Ejecutar("pick ListViewMenu Cerrar sesión");
            Assert.StartsWith("== LoginPage ==", s.Ejecutar("answer Cerrar sesión"));
            // En el servidor la cuenta quedó desvinculada y con otra contraseña: volver a crearla falla.
            lock (Servidor.Estado.Cerrojo)
            {
                foreach (var r in Servidor.Estado.Registros.Values) r.Cuenta.Status = 0;
                Servidor.Estado.D.Cuentas.Find(c => c.Usuario == "padre").Password = "nueva123";
            }
            Assert.Contains("[Alerta] Atención: Datos de inicio de sesión incorrectos.", Entra(s, "padre", "padre123"));
            string tras = s.Ejecutar("answer Verificar");
            // Sin seguir a descargar, guardar y mostrar la página principal.
            Assert.StartsWith("== LoginPage ==", tras);
            Assert.DoesNotContain("[Alerta]", tras);
            Assert.DoesNotContain("[Error]", tras);
        }

        [Fact]
        public void CadaRolLlegaASuMenu_ContrasenaMalaYCampoVacioSeQuedanEnLogin()
        {
            foreach (var (usuario, clave, suya, ajena) in new[]
            {
                ("guardia", "guardia123", "Entregar alumnos", "Recoger alumnos"),
                ("padre", "padre123", "Recoger alumnos", "Salida de grupo"),
                ("docente", "docente123", "Salida de grupo", "Entregar alumnos"),
            })
            {
                string menu = Entra(Arranca(usuario), usuario, clave);
                Assert.StartsWith("== InicioPage > MenuPage", menu);
                Assert.Contains(suya, menu);
                Assert.DoesNotContain(ajena, menu);
                Assert.DoesNotContain("[Error]", menu);
            }

            var s = Arranca("rechazos");
            Assert.Contains("[Alerta] Atención: Datos de inicio de sesión incorrectos. {Verificar}", Entra(s, "guardia", "otra"));
            string tras = s.Ejecutar("answer Verificar");
            Assert.StartsWith("== LoginPage ==", tras);
            Assert.Contains("Entry eContrasena: \"\"", tras);
            s.Ejecutar("answer Entendido");

            Assert.Contains("[Alerta] Atención: Favor de llenar todos los datos. {Entendido}", s.Ejecutar("tap Iniciar sesión"));
            Assert.StartsWith("== LoginPage ==", s.Ejecutar("answer Entendido"));
        }
    }
}
