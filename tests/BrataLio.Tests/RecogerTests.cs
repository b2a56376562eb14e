// Pruebas de la recogida (un tutor recoge a sus hijos: Recoger, GPS y mapa) por el anfitrión (stubs/Host,
// Sesion) contra el servidor sustituto (ServidorPrueba). Puerta principal del colegio demo en
// 19.43260,-99.13320 (perímetro de ±0.0005°, geocerca de ±0.002°).
using System;
using System.IO;
using System.Linq;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using Telefono = Stubs.Anfitrion.Telefono;
using Stubs.Host;
using Xunit;

namespace BrataLio.Tests
{
    /// <summary>
    /// Every test keeps its Sesion in field s so that Dispose can press back to leave Recoger and
    /// release the GPS.
    /// </summary>
    public class RecogerTests : PruebaConDatos
    {
        Sesion s;

        public RecogerTests() => ServidorPrueba.Instancia.Reiniciar();

        /// <summary>
        /// Restores the phone stub state the tests change (denied permissions and GPS on) so later
        /// tests start from the defaults.
        /// </summary>
        public override void Dispose()
        {
            // Salir de Recoger con atrás suelta el GPS, como en el teléfono.
            s?.Ejecutar("back");
            Xamarin.Essentials.Permissions.Negados.Clear();
            Telefono.GpsActivo = true;
            base.Dispose();
        }

        /// <summary>Cada posición espera a sus manejadores (dos segundos o más): con la máquina cargada, más margen.</summary>
        Sesion Nueva() => s = new Sesion { MsMaximo = 30000 };

        /// <summary>
        /// Logs in as padre on a new Sesion stored in s and taps Recoger alumnos, returning the
        /// first Recoger screen.
        /// </summary>
        string AbreRecoger()
        {
            Nueva().Iniciar();
            Assert.StartsWith("== InicioPage > MenuPage", InicioSesionTests.Entra(s, "padre", "padre123"));
            return s.Ejecutar("tap Recoger alumnos");
        }

        /// <summary>
        /// Single throws if the server holds none or more than one delivery for that student, so
        /// every assert here also checks there is exactly one process per student.
        /// </summary>
        static ProcesoEntrega Proceso(long alumno) => Servidor.Estado.Entregas.Single(e => e.Alumno == alumno);

        /// <summary>
        /// Finds the first screen line for row n by its four-space indent and "n. " prefix; First
        /// throws if no such row is shown.
        /// </summary>
        static string Fila(string pantalla, int n) => pantalla.Split('\n').First(l => l.StartsWith("    " + n + ". "));

        [Fact]
        public void TutorQueLlegaAlPerimetro_EnCaminoYEnElArea_ConMapa_YLaEntregaDelGuardiaSeVe()
        {
            string lista = AbreRecoger();
            Assert.Contains("Ramírez Méndez Ana", Fila(lista, 0));
            Assert.EndsWith("En espera [Switch: no]", Fila(lista, 0));

            // Switching a student on does not create a server process by itself; the next GPS fix
            // sends it, and the untouched second student still has none.
            s.Ejecutar("toggle ListViewAlumnosR 0");
            // This fix is far outside the geofence: the process is stored as Iniciado with a gate
            // distance between 3700 and 3850 m.
            string lejos = s.Ejecutar("gps 19.41000 -99.16000");
            Assert.EndsWith("Iniciado [Switch: sí]", Fila(lejos, 0));
            Assert.EndsWith("En espera [Switch: no]", Fila(lejos, 1));
            Assert.Equal((short)ProcesoEntregaStatus.Iniciado, Proceso(2001).Status);
            Assert.InRange(Proceso(2001).TutorDistancia, 3700, 3850);
            Assert.DoesNotContain(Servidor.Estado.Entregas, e => e.Alumno == 2002);

            // A fix exactly on the gate lies inside the ±0.0005° perimeter, so the status becomes
            // EnPerimetro with tutor 1001.
            Assert.EndsWith("En pantalla [Switch: sí]", Fila(s.Ejecutar("gps 19.43260 -99.13320"), 0));
            Assert.Equal((short)ProcesoEntregaStatus.EnPerimetro, Proceso(2001).Status);
            Assert.Equal(1001, Proceso(2001).Tutor);

            string mapa = s.Ejecutar("tap Mapa");
            Assert.Contains("marcador Mi ubicación [auto2] 19.4326,-99.1332", mapa);
            Assert.Contains("marcador Punto de entrega [mapicon] 19.4326,-99.1332", mapa);
            // The outer polygon is the gate ±0.002°, e.g. 19.4326 + 0.002 = 19.4346, and the inner
            // one is ±0.0005°, e.g. 19.4326 + 0.0005 = 19.4331.
            Assert.Contains("polígono #FF0068FF: 19.4346,-99.1352 19.4346,-99.1312 19.4306,-99.1312 19.4306,-99.1352", mapa);
            Assert.Contains("polígono #66F2FF26: 19.4331,-99.1337 19.4331,-99.1327 19.4321,-99.1327 19.4321,-99.1337", mapa);

            // El guardia la entrega como su app: lee los que están en el perímetro y los marca entregados.
            Token guardia = ServidorPrueba.Instancia.Entrar("guardia", "guardia123");
            // The guard queries today's processes at delivery point 1 with ProcesoStatus filter 1,
            // marks each one Entregado with Entrgo 3001 and saves them back, which must answer
            // 200.
            var enPuerta = BioSafeServerUtils.GetProcesoEntrega(guardia, new() { { "Portal", "demo" }, { "Fecha", DateTime.Now }, { "PuntoEntrega", "1" }, { "ProcesoStatus", new[] { 1 } } }).Data;
            enPuerta.ForEach(p => { p.Status = (short)ProcesoEntregaStatus.Entregado; p.Entrgo = 3001; });
            Assert.Equal(200, BioSafeServerUtils.AddUpdateProcesoEntrega(guardia, enPuerta).StatusCode);

            s.Ejecutar("tap Alumnos");
            // The next fix, slightly off the gate, must show the row as Entregado with no error
            // even though the guard changed it on the server.
            string entregada = s.Ejecutar("gps 19.43262 -99.13322");
            Assert.EndsWith("Entregado", Fila(entregada, 0));
            Assert.Equal((short)ProcesoEntregaStatus.Entregado, Proceso(2001).Status);
            Assert.DoesNotContain("[Error]", entregada);

            // Al volver a abrir la opción, getalumnosentregados la da por entregada.
            s.Ejecutar("back");
            // Leaving Recoger and reopening it through Preferencias and the menu reloads the list
            // from scratch, and it must still read Entregado.
            s.Ejecutar("tap Preferencias");
            s.Ejecutar("tap menú");
            Assert.EndsWith("Entregado", Fila(s.Ejecutar("tap Recoger alumnos"), 0));
        }

        [Fact]
        public void Recoger_GeocercaPerimetroYBordeDecidenElEstado_AlSalirVuelveEnCamino_YElInterruptorCancela()
        {
            AbreRecoger();
            s.Ejecutar("toggle ListViewAlumnosR 1");

            // Dentro de la geocerca pero fuera del perímetro de la puerta: en camino, con su distancia.
            Assert.EndsWith("Iniciado [Switch: sí]", Fila(s.Ejecutar("gps 19.43100 -99.13500"), 1));
            Assert.Equal((short)ProcesoEntregaStatus.Iniciado, Proceso(2002).Status);
            // At 19.431,-99.135 the fix is 0.0016° and 0.0018° from the gate, inside the ±0.002°
            // geofence but outside the perimeter; the distance is 255 to 262 m, and the position
            // is stored as latitude space longitude with trailing zeros dropped.
            Assert.InRange(Proceso(2002).TutorDistancia, 255, 262);
            Assert.Equal("19.431 -99.135", Proceso(2002).TutorPosicion);

            // Sobre el lado del perímetro aún no cuenta como dentro.
            s.Ejecutar("gps 19.43310 -99.13320");
            // 19.4331 is exactly 0.0005° north of the gate, on the perimeter's edge, which still
            // counts as outside.
            Assert.Equal((short)ProcesoEntregaStatus.Iniciado, Proceso(2002).Status);

            // This fix is 0.0004° north and 0.0002° east of the gate, strictly inside the
            // perimeter, at 40 to 50 m.
            s.Ejecutar("gps 19.43300 -99.13300");
            Assert.Equal((short)ProcesoEntregaStatus.EnPerimetro, Proceso(2002).Status);
            Assert.InRange(Proceso(2002).TutorDistancia, 40, 50);

            // Moving to 0.0014° north leaves the perimeter again, and the status drops back to
            // Iniciado.
            Assert.EndsWith("Iniciado [Switch: sí]", Fila(s.Ejecutar("gps 19.43400 -99.13320"), 1));
            Assert.Equal((short)ProcesoEntregaStatus.Iniciado, Proceso(2002).Status);

            // Switching the student off cancels the process on the server.
            Assert.EndsWith("Cancelado [Switch: no]", Fila(s.Ejecutar("toggle ListViewAlumnosR 1"), 1));
            Assert.Equal((short)ProcesoEntregaStatus.Cancelado, Proceso(2002).Status);
        }

        [Fact]
        public void Recoger_SinPermisoDeUbicacionLoPide_ConGpsApagadoAbreSusAjustes_FueraDeHorarioLoDice()
        {
            Nueva().Iniciar();
            InicioSesionTests.Entra(s, "padre", "padre123");
            // With LocationAlways denied in the stub, opening Recoger first explains the location
            // use with no Más tarde choice, then shows the permission prompt; Permitir clears the
            // denial.
            Xamarin.Essentials.Permissions.Negados.Add("LocationAlways");
            string aviso = s.Ejecutar("tap Recoger alumnos");
            Assert.Contains("Uso de la ubicación.", aviso);
            Assert.DoesNotContain("Más tarde", aviso);
            Assert.Contains("[Alerta] ¿Permitir a BrataLio el permiso LocationAlways? {Permitir | Denegar}", s.Ejecutar("tap Aceptar"));
            Assert.StartsWith("== InicioPage > Recoger", s.Ejecutar("answer Permitir"));
            Assert.Empty(Xamarin.Essentials.Permissions.Negados);

            Telefono.GpsActivo = false;
            // With GPS off, switching a student on asks to open the location settings: Cancelar
            // cancels that student and Aceptar opens the settings action.
            Assert.Contains("{Aceptar | Cancelar}", s.Ejecutar("toggle ListViewAlumnosR 0"));
            Assert.EndsWith("Cancelado [Switch: no]", Fila(s.Ejecutar("answer Cancelar"), 0));
            s.Ejecutar("toggle ListViewAlumnosR 0");
            Assert.Contains("[Abre] android.settings.LOCATION_SOURCE_SETTINGS", s.Ejecutar("answer Aceptar"));
            s.Ejecutar("back");

            // El horario de operación del servidor (ConfiguracionBSE) deja fuera la hora actual.
            var c = Servidor.Estado.D.ConfiguracionBSE;
            // The window starts one hour and two hours from now, built from today's date plus a
            // time of day, so the current time falls outside it.
            c.OperacionInicio = DateTime.Today + DateTime.Now.AddHours(1).TimeOfDay;
            c.OperacionFin = DateTime.Today + DateTime.Now.AddHours(2).TimeOfDay;
            // s is cleared so that AbreRecoger's new Sesion replaces it, and a separate data
            // folder makes this start log in again.
            s = null;
            Environment.SetEnvironmentVariable("BRATALIO_DATOS", Path.Combine(carpeta, "fuera"));
            string fuera = AbreRecoger();
            Assert.StartsWith("== InicioPage > Bienvenida", fuera);
            // The alert prints both ends of the window as HH:mm.
            Assert.Contains($"[Alerta] Atención: Esta opción está disponible dentro del horario de operación de Bratalio {c.OperacionInicio:HH:mm} hrs a {c.OperacionFin:HH:mm} hrs {{Entendido}}", fuera);
        }
    }
}
