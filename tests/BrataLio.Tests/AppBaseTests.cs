/*
 * Checks the app's base rules: the account file round trip, which saved account the automatic
 * login picks, float parameters, roles, the hours of operation and the school geofence. Some tests
 * change the BRATALIO_SERVIDOR environment variable or the static Configuracion.ConfiguracionBSE.
 * Dispose restores both after each test, and the collection turns off parallel runs so no other
 * test sees them half-changed. The automatic-login test runs a local HttpListener as the server
 * and records each request the app sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrataLio.Core;
using BrataLio.Service;
using Geolocalizacion;
using Newtonsoft.Json;
using ResourceAPI.Entidades;
using Xunit;

namespace BrataLio.Tests
{
    /// <summary>Estas pruebas cambian variables de entorno y estado estático: corren solas.</summary>
    [CollectionDefinition("AppBase", DisableParallelization = true)]
    public class AppBaseColeccion { }

    /// <summary>
    /// Reglas de la base de la app (002): el archivo de cuentas, la elección de cuenta del inicio
    /// automático, los roles, el horario de operación y la geocerca del colegio.
    /// </summary>
    [Collection("AppBase")]
    public class AppBaseTests : PruebaConDatos
    {
        /// <summary>
        /// Read when the test class is built, so Dispose can put back whatever server address was
        /// set before a test pointed it at its local listener.
        /// </summary>
        readonly string servidorAntes = Environment.GetEnvironmentVariable("BRATALIO_SERVIDOR");

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("BRATALIO_SERVIDOR", servidorAntes);
            // Clearing the static configuration keeps hours set by
            // VerificarHorario_FueraDelHorarioConfiguradoBloquea from reaching later tests.
            Configuracion.ConfiguracionBSE = null;
            base.Dispose();
        }

        /// <summary>
        /// Encodes an object as one unpadded base64url segment of a JWT. The JSON is turned into
        /// UTF-8 base64, any trailing '=' is removed, and '+' and '/' become '-' and '_'.
        /// </summary>
        static string Segmento(object o) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o))).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        static Cuenta CuentaDe(string usuario, bool recordar, params string[] roles)
        {
            // The validator is built from "clave", so Ingresar later accepts exactly that
            // password. Each role id gets its display name from Utils.ObtenNombreRol, because
            // TieneRol matches roles by description.
            var c = new Cuenta { Institucion = "demo", Usuario = usuario, UID = "uid-" + usuario, IDPersona = "7", Recordar = recordar, Validador = Seguridad.GeneraValidadorCuenta("demo", usuario, "clave"), Roles = new List<TipoUsuario>() };
            foreach (string r in roles) c.Roles.Add(new TipoUsuario { Id = r, Descripcion = Utils.ObtenNombreRol(r) });
            return c;
        }

        [Fact]
        public async Task ArchivoDeCuentas_SeGuardaYSeLeeIgual()
        {
            // Before anything is saved, loading the file gives a result with an empty account
            // collection.
            Assert.Empty((await Utils.CargaArchivoDatosPrincipales()).CuentasRegistradas);

            // The token expires 600 seconds from now, so it is still valid when read back. The
            // signature segment is just "f"; only the payload is read back (its colegio).
            long exp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600;
            var datos = new DatosAplicacion
            {
                AppID = "app-1",
                CuentaActual = "demo-ana",
                CuentaUltima = "demo-ana",
                CuentasRegistradas = new Dictionary<string, Cuenta> { { "demo-ana", CuentaDe("ana", true, "70") } },
                TokenServer = new Token(Segmento(new { typ = "JWT" }) + "." + Segmento(new { colegio = "demo", exp }) + ".f")
            };
            Assert.True(await Utils.GuardaArchivoDatosPrincipales(datos));

            DatosAplicacion leidos = await Utils.CargaArchivoDatosPrincipales();
            Assert.Equal("app-1", leidos.AppID);
            Assert.Equal("demo-ana", leidos.CuentaActual);
            Cuenta ana = leidos.CuentasRegistradas["demo-ana"];
            Assert.True(ana.Recordar);
            Assert.Equal("Padre de familia", ana.Roles[0].Descripcion);
            Assert.Equal("demo", leidos.TokenServer.Payload.colegio);
            // Logging in against the reloaded account checks that the validator survived the round
            // trip: the right password is accepted and any other gives DatosIncorrectos.
            Assert.Equal(ResLogin.IngresoCorrecto, leidos.Ingresar("demo", "ana", "clave", out _));
            Assert.Equal(ResLogin.DatosIncorrectos, leidos.Ingresar("demo", "ana", "otra", out _));
        }

        [Fact]
        public async Task Autologin_EligeLaUltimaRecordadaYSiNoLaPrimeraRecordada()
        {
            var consultados = new List<string>();
            using (var servidor = new HttpListener())
            {
                // Random.Next excludes its upper bound, so the port falls between 20000 and 59999.
                int puerto = new Random().Next(20000, 60000);
                servidor.Prefixes.Add($"http://127.0.0.1:{puerto}/");
                servidor.Start();
                Environment.SetEnvironmentVariable("BRATALIO_SERVIDOR", $"http://127.0.0.1:{puerto}");
                // Answers every request with StatusCode 200 and records its path plus the
                // RegistroMobil field of its JSON body. GetContext throws once servidor.Stop runs,
                // and that ends the loop.
                var atiende = Task.Run(() =>
                {
                    while (servidor.IsListening)
                    {
                        HttpListenerContext ctx;
                        try { ctx = servidor.GetContext(); } catch { return; }
                        string cuerpo = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        // The list is written here and read by the test thread at the end, so
                        // access is locked.
                        lock (consultados) consultados.Add(ctx.Request.Url.AbsolutePath + " " + JsonConvert.DeserializeObject<Dictionary<string, string>>(cuerpo)["RegistroMobil"]);
                        byte[] r = Encoding.UTF8.GetBytes("{\"StatusCode\":200,\"Message\":\"ok\"}");
                        ctx.Response.ContentType = "application/json";
                        ctx.Response.OutputStream.Write(r, 0, r.Length);
                        ctx.Response.Close();
                    }
                });

                // ana is not remembered. beto is both the last account used and remembered, so he
                // is the expected choice.
                var datos = new DatosAplicacion
                {
                    CuentaUltima = "demo-beto",
                    CuentasRegistradas = new Dictionary<string, Cuenta> { { "demo-ana", CuentaDe("ana", false) }, { "demo-beto", CuentaDe("beto", true) }, { "demo-caro", CuentaDe("caro", true) } }
                };
                var r1 = await Autenticacion.Autologin(datos);
                Assert.True(r1.Item1);
                Assert.Equal("beto", r1.Item2.Usuario);

                // The last account now points at ana, who is not remembered. The choice falls back
                // to the first remembered account in insertion order, which is beto and not caro.
                datos.CuentaUltima = "demo-ana";
                var r2 = await Autenticacion.Autologin(datos);
                Assert.Equal("beto", r2.Item2.Usuario);

                // With no remembered account left, Autologin returns false and null. It sends no
                // request, so only two validations are recorded.
                datos.CuentasRegistradas["demo-beto"].Recordar = false;
                datos.CuentasRegistradas["demo-caro"].Recordar = false;
                var r3 = await Autenticacion.Autologin(datos);
                Assert.False(r3.Item1);
                Assert.Null(r3.Item2);
                servidor.Stop();
            }
            Assert.Equal(new[] { "/AuthorizationServer/api/mobilregistro/validar uid-beto", "/AuthorizationServer/api/mobilregistro/validar uid-beto" }, consultados);
        }

        [Fact]
        public void Parametros_UnFloatGuardadoComoDoubleSeLeeConvertido()
        {
            var p = new DicParametros();
            // The value is stored as the double 37.5 and read back as a float. 37.5 is exact in
            // both types, so the values compare equal.
            p.GuardaParametro("Umbral", 37.5);
            Assert.Equal(37.5f, p.ObtenParametroFloat("Umbral", 0f));
        }

        [Fact]
        public async Task Roles_SeLeenDeLaCuentaActualPorDescripcion()
        {
            // Role id "30" must give "Guardia de entrega". Only the current account counts, so
            // beto's role "20" is never checked.
            var datos = new DatosAplicacion { CuentaActual = "demo-ana", CuentasRegistradas = new Dictionary<string, Cuenta> { { "demo-ana", CuentaDe("ana", true, "30", "70") }, { "demo-beto", CuentaDe("beto", true, "20") } } };
            Assert.True(await Utils.TieneRol("Guardia de entrega", datos));
            Assert.False(await Utils.TieneRol("Docente", datos));
            datos.CuentaActual = null;
            Assert.False(await Utils.TieneRol("Guardia de entrega", datos));
        }

        [Fact]
        public void VerificarHorario_FueraDelHorarioConfiguradoBloquea()
        {
            // El horario es una hora del día (de 00:00:00 a 23:59:59 es todo el día); la fecha guardada no cuenta.
            DateTime hoy = DateTime.Today, ayer = hoy.AddDays(-1);
            // Only the time of day is used: yesterday's 00:00:00 to 23:59:59 covers the whole day.
            // A false result means the current time is inside the window.
            Configuracion.ConfiguracionBSE = new ConfiguracionBSE { OperacionInicio = ayer, OperacionFin = ayer.AddSeconds(86399) };
            Assert.False(App.VerificarHorario(out string texto));
            Assert.EndsWith("00:00 hrs a 23:59 hrs", texto);

            // The window now opens at 23:59:59, so almost any current time lies outside it, and
            // the result is true.
            Configuracion.ConfiguracionBSE.OperacionInicio = hoy.AddSeconds(86399);
            Assert.True(App.VerificarHorario(out _));
            // Start and end are both 00:00, an empty window, so the current time is outside and
            // the result is true.
            Configuracion.ConfiguracionBSE = new ConfiguracionBSE { OperacionInicio = hoy, OperacionFin = hoy };
            Assert.True(App.VerificarHorario(out _));

            // Sin horario configurado (año 1) rige 06:30 a 21:30.
            Configuracion.ConfiguracionBSE = new ConfiguracionBSE();
            // The expected value is worked out from the clock, so the assertion holds at any hour
            // the test runs.
            Assert.Equal(DateTime.Now < hoy.AddHours(6.5) || DateTime.Now > hoy.AddHours(21.5), App.VerificarHorario(out texto));
            Assert.EndsWith("06:30 hrs a 21:30 hrs", texto);
        }

        [Fact]
        public void Geocerca_DiceSiElTutorEstaDentroFueraOEnElBorde()
        {
            var geo = new Utilerias();
            var puntos = new List<GeoPunto>();
            // The four corners form a square of 0.01° on each side. The third string has spaces
            // around its numbers, which the parser must trim.
            foreach (string p in new[] { "19.4300,-99.1400", "19.4300,-99.1300", " 19.4400 , -99.1300", "19.4400,-99.1400" })
                puntos.Add(geo.CadenaGeoPunto(p));
            Assert.True(geo.GeoPoligonoEsValido(puntos));
            var perimetro = new GeoPoligono(puntos);

            Assert.Equal(GeoPuntoEstado.DENTRO, perimetro.puntoEnPolygono(geo.CadenaGeoPunto("19.4350,-99.1350")));
            // Latitude 19.445 lies north of the top edge at 19.44.
            Assert.Equal(GeoPuntoEstado.FUERA, perimetro.puntoEnPolygono(new GeoPunto(19.4450, -99.1350)));
            Assert.Equal(GeoPuntoEstado.FUERA, perimetro.puntoEnPolygono(new GeoPunto(19.4350, -99.1450)));
            // The midpoint of the bottom edge and a corner both count as BORDE, not DENTRO.
            Assert.Equal(GeoPuntoEstado.BORDE, perimetro.puntoEnPolygono(new GeoPunto(19.4300, -99.1350)));
            Assert.Equal(GeoPuntoEstado.BORDE, perimetro.puntoEnPolygono(new GeoPunto(19.4400, -99.1400)));

            // Two points cannot form a polygon: it is reported invalid, and point tests on it
            // return ERROR.
            var dos = puntos.GetRange(0, 2);
            Assert.False(geo.GeoPoligonoEsValido(dos));
            Assert.Equal(GeoPuntoEstado.ERROR, new GeoPoligono(dos).puntoEnPolygono(new GeoPunto(19.4350, -99.1350)));
            // A string with no comma gives null, while a value that is not a number throws
            // FormatException.
            Assert.Null(geo.CadenaGeoPunto("19.43"));
            Assert.Throws<FormatException>(() => geo.CadenaGeoPunto("19.43,abc"));

            // Un grado de latitud son ~111.2 km; 0.001° de longitud a 19.43° son ~105 m.
            Assert.InRange(geo.CalculaDistancia(19.0, -99.0, 20.0, -99.0), 111190, 111200);
            // Worked figure: 111195 m × 0.001 × cos 19.43° (about 0.943) comes to about 104.9 m.
            Assert.InRange(geo.CalculaDistancia(19.4300, -99.1400, 19.4300, -99.1390), 104, 106);
            Assert.Equal(0, geo.CalculaDistancia(19.43, -99.14, 19.43, -99.14));
        }
    }
}
