// Pruebas de recibir personas en un punto de control (con cuestionario y termómetro USB) y de
// enrolar a una persona externa con foto y alumnos ligados, por el anfitrión
// (Sesion) como guardia, contra el servidor sustituto.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using Stubs.Host;
using Xunit;
using static Servidor.Estado;

namespace BrataLio.Tests
{
    /// <summary>
    /// Each test resets the substitute server and drives a guard Sesion through a module. Three
    /// tests cover receiving people (gate popup, questionnaire, thermometer frames); one covers
    /// enrolling an external person. Results are checked on screen and in Ingresos, Cuestionarios
    /// and Personas, read under Cerrojo.
    /// </summary>
    public class IngresoEnrolamientoTests : PruebaConDatos
    {
        public IngresoEnrolamientoTests() => ServidorPrueba.Instancia.Reiniciar();

        static Sesion Guardia(string modulo)
        {
            // A new session on the login page; the module name must be present in the menu before
            // it is tapped.
            var s = new Sesion();
            s.Iniciar();
            Assert.Contains(modulo, InicioSesionTests.Entra(s, "guardia", "guardia123"));
            s.Ejecutar("tap " + modulo);
            return s;
        }

        /// <summary>
        /// Elige puerta y termómetro en el popup PuntoControl, que la primera vez tras entrar se abre
        /// solo (el login borra la puerta).
        /// </summary>
        static string PuntoControl(Sesion s, int puerta, int termometro, bool porNombre = false)
        {
            // The popup must already be on screen. If the gate had been kept from an earlier
            // login, the picks below would hit the wrong page.
            Assert.StartsWith("== PuntoControl ==", s.Ejecutar("show"));
            // Gate and thermometer are chosen by list index: gate 0 is Puerta principal and gate 1
            // is Puerta norte, as later assertions show.
            s.Ejecutar("pick PPuntoControl " + puerta);
            s.Ejecutar("pick PTermometro " + termometro);
            // With the name switch on, people are found by searching instead of scanning.
            if (porNombre) s.Ejecutar("toggle swRecNombre");
            return s.Ejecutar("tap Aceptar");
        }

        static string Cuestionario(Sesion s)
        {
            Assert.Contains("TestCovid \"Cuestionario preingreso\"", s.Ejecutar("show"));
            s.Ejecutar("toggle No#1");
            s.Ejecutar("toggle No#2");
            s.Ejecutar("toggle Sí#3");
            return s.Ejecutar("tap Continuar");
        }

        /// <summary>
        /// The text is encoded as UTF-8 and sent as hex, like the bytes a serial thermometer
        /// delivers.
        /// </summary>
        static string Termometro(Sesion s, string texto) => s.Ejecutar("thermo " + Convert.ToHexString(Encoding.UTF8.GetBytes(texto)));

        /// <summary>Repite "show" hasta que la pantalla cumpla (las alertas se cierran solas tras unos segundos).</summary>
        internal static string Hasta(Sesion s, Func<string, bool> listo, int ms = 10000)
        {
            var reloj = Stopwatch.StartNew();
            string p;
            while (!listo(p = s.Ejecutar("show")) && reloj.ElapsedMilliseconds < ms) Thread.Sleep(100);
            return p;
        }

        /// <summary>
        /// ToList copies the matches inside the lock, so later assertions do not enumerate Ingresos
        /// while the server may change it.
        /// </summary>
        static List<PersonaIngreso> IngresosDe(long persona) { lock (Cerrojo) return Ingresos.Where(i => i.Persona == persona).ToList(); }

        [Fact]
        public void QRCuestionarioYTermometroRegistranElIngresoQueSaleEnSuHistorial()
        {
            var s = Guardia("Recibir personas");
            // Gate 0 with thermometer 0; after Aceptar the page shows the chosen gate.
            Assert.Contains("Label miPuntoControl: Puerta principal", PuntoControl(s, 0, 0));
            Assert.Contains("[Espera escaneo]", s.Ejecutar("tap btnEscanear"));
            // Here the scan is given as serialized DatosPersonaJSON rather than the
            // comma-separated form; both lead to the questionnaire.
            string qr = JsonConvert.SerializeObject(new DatosPersonaJSON { Portal = "demo", Id = "2001", ApPaterno = "Ramírez", ApMaterno = "Méndez", Nombre = "Ana", Matricula = "", ClavePersonal = "", CodigoDeValidacion = "79F81C2D" });
            s.Ejecutar("scan " + qr);
            Assert.Contains("TomaTemperatura", Cuestionario(s));
            lock (Cerrojo) Assert.True(Cuestionarios.Single(c => c.Persona == 2001).Valido);

            // The reading 36.625 is shown as 36.6 °C and stored as 36.6f. It is within range, so
            // the person is admitted.
            string alerta = Termometro(s, "T Object: 36.625 C, weak low");
            Assert.StartsWith("== AlertaTemperatura ==", alerta);
            Assert.Contains("Temperatura: 36.6 °C", alerta);
            Assert.Contains("Temperatura normal: puede ingresar.", alerta);
            var ingreso = IngresosDe(2001).Single();
            Assert.True(ingreso.Admitido);
            // The ingress records gate 1, the rounded temperature and the logged-in guard 3001.
            Assert.Equal((1L, 36.6f, 3001L), (ingreso.PuntoControl, ingreso.Temperatura.Value, ingreso.Guardia.Value));

            // Pasada la alerta vuelve al escáner; el tutor ve el ingreso en el historial de Ana.
            Assert.Contains("[Espera escaneo]", Hasta(s, p => p.Contains("[Espera escaneo]")));
            // A separate login as the tutor confirms the ingress is visible from the server, not
            // only on the guard's screen.
            var historial = BioSafeServerUtils.GetHistorialIngreso(ServidorPrueba.Instancia.Entrar("padre", "padre123"), new Dictionary<string, object> { ["Persona"] = "2001" });
            Assert.Contains(historial.Data, i => i.Admitido == true && i.Temperatura == 36.6f && i.PuntoControlDescripcion == "Puerta principal");
        }

        [Fact]
        public void ThermoDockConSensorYFiebrePorNombre_ElSiguienteIntentoSeDeniega()
        {
            var s = Guardia("Recibir personas");
            // ThermoDock pide configurarse: Configurar tapa el popup, enciende el sensor y la lectura
            // manual (TomaTemperatura muestra btnLeer) e inicializa el puerto.
            Assert.Contains("[Alerta] Atención: Favor de configurar ThermoDoc.", PuntoControl(s, 1, 3, porNombre: true));
            Assert.Contains("Configurar \"Configurar ThermoDock\"", s.Ejecutar("answer Entendido"));
            // These two switches turn on the proximity sensor and manual reading that the rest of
            // the test relies on. btnProbar initializes the port.
            s.Ejecutar("toggle swUsarProximidad");
            s.Ejecutar("toggle swActivarManual");
            s.Ejecutar("tap btnProbar");
            Assert.StartsWith("== PuntoControl ==", s.Ejecutar("tap btnGuardar"));
            Assert.Contains("Label miPuntoControl: Puerta norte", s.Ejecutar("tap Aceptar"));

            s.Ejecutar("tap btnBuscar");
            s.Ejecutar("type BuscaPersona rosa");
            Assert.Contains("0. Soto Vega Rosa", s.Ejecutar("enter BuscaPersona"));
            s.Ejecutar("pick lvBPersonas 0");
            Assert.Contains("Button btnLeer: Tomar temperatura", Cuestionario(s));
            // El botón y el sensor piden la lectura al ThermoDock por su puerto.
            int escritas = Stubs.Anfitrion.Telefono.EscriturasUsb.Count;
            Assert.DoesNotContain("reinicializó", s.Ejecutar("tap btnLeer"));
            s.Ejecutar("sensor 0");
            // At least one of the new USB writes must be exactly this request frame, taken as
            // given.
            Assert.Contains(Stubs.Anfitrion.Telefono.EscriturasUsb.Skip(escritas), e => Convert.ToHexString(e) == "F00400010003F4EA");
            // Una trama corta no se lee; la completa que sigue sí.
            Assert.DoesNotContain("[Error]", s.Ejecutar("thermo 00 01 7E"));
            Assert.Empty(IngresosDe(1003));
            // A complete frame gives 38.2 °C, which is high. The ingress is saved with Admitido
            // false at gate 2.
            string alerta = s.Ejecutar("thermo 00 00 00 00 00 00 00 01 7E");
            Assert.Contains("Temperatura: 38.2 °C", alerta);
            Assert.Contains("Temperatura alta: no puede ingresar.", alerta);
            var ingreso = IngresosDe(1003).Single();
            Assert.Equal((false, 2L), (ingreso.Admitido, ingreso.PuntoControl));

            // Vuelve a la búsqueda; ya rechazada hoy, obtenflujo la deniega.
            Assert.Contains("BuscarPersonas", Hasta(s, p => p.Contains("BuscarPersonas")));
            s.Ejecutar("type BuscaPersona rosa");
            s.Ejecutar("enter BuscaPersona");
            // The earlier rejection today makes the server deny at once. Assert.Single proves no
            // second ingress was written.
            Assert.StartsWith("== AlertaDenegado ==", s.Ejecutar("pick lvBPersonas 0"));
            Assert.Single(IngresosDe(1003));
            Assert.Contains("BuscarPersonas", Hasta(s, p => !p.Contains("AlertaDenegado")));
        }

        [Fact]
        public void Termometro_TramaMalaAvisaSinRegistrar_LaBuenaEnTrozosRegistra()
        {
            var s = Guardia("Recibir personas");
            PuntoControl(s, 0, 2);  // K3 modelo 3: puerto Com.Hoho, tramas juntadas en OnNewData
            // Al volver a "Recibir personas" se elige otra vez el termómetro guardado, sin el selector.
            s.Ejecutar("tap menú");
            s.Ejecutar("pick ListViewMenu Mis datos");
            s.Ejecutar("tap menú");
            Assert.StartsWith("== InicioPage > RecibirPersonas", s.Ejecutar("pick ListViewMenu Recibir personas"));
            s.Ejecutar("tap btnEscanear");
            s.Ejecutar("scan demo,1003,Soto,Vega,Rosa,,,BDC2B112");
            Cuestionario(s);

            // A frame reporting another reading mode raises an error dialog plus a manual-entry
            // alert, and nothing is recorded.
            string mala = Termometro(s, " cfg.mode = 0, surface");
            Assert.Contains("[Diálogo] Error: Por favor cambie el modo de lectura del K3 a Body", mala);
            Assert.Contains("[Alerta] Ingresa temperatura para continuar", mala);
            Assert.Empty(IngresosDe(1003));

            // Mientras se ve el aviso la página no toma otra lectura.
            Assert.DoesNotContain("[Alerta]", Hasta(s, p => !p.Contains("[Alerta]")));
            Assert.DoesNotContain("[Diálogo]", s.Ejecutar("answer Entendido"));
            // Una temperatura escrita que no es número cuenta como fuera de rango y la página sigue tomando lecturas.
            s.Ejecutar("type eTemperatura abc");
            string letras = s.Ejecutar("tap btnRegistrar");
            Assert.Contains("[Alerta] Lectura fuera de rango", letras);
            Assert.DoesNotContain("[Error]", letras);
            Assert.DoesNotContain("[Alerta]", Hasta(s, p => !p.Contains("[Alerta]")));
            // The reading arrives in two chunks that are joined: "T Object: 37." plus "125 C, weak
            // low" gives 37.125, stored as 37.1.
            Termometro(s, "T Object: 37.");
            Assert.StartsWith("== AlertaTemperatura ==", Termometro(s, "125 C, weak low"));
            Assert.Equal(37.1f, IngresosDe(1003).Single().Temperatura);
            Assert.Contains("[Espera escaneo]", Hasta(s, p => p.Contains("[Espera escaneo]")));
        }

        /// <summary>Un PNG de 800×1000 de prueba, como la foto que da la cámara.</summary>
        string Foto()
        {
            Directory.CreateDirectory(carpeta);
            string ruta = Path.Combine(carpeta, "foto.png");
            var rgb = new byte[800 * 1000 * 3];
            // Each row is 800 pixels × 3 bytes = 2400 bytes, so row r gets the byte value r mod
            // 256, a vertical gradient. The image is therefore not uniform.
            for (int i = 0; i < rgb.Length; i++) rgb[i] = (byte)(i / 2400);
            using (var f = File.Create(ruta)) new StbImageWriteSharp.ImageWriter().WritePng(rgb, 800, 1000, StbImageWriteSharp.ColorComponents.RedGreenBlue, f);
            return ruta;
        }

        static (int, int) Medidas(string base64)
        {
            // Decodes the stored base64 image only to read its width and height.
            var img = StbImageSharp.ImageResult.FromMemory(Convert.FromBase64String(base64));
            return (img.Width, img.Height);
        }

        [Fact]
        public void EnrolaConFotoYAlumnoLigado_RevisaCamposYLuegoLaHallaComoHomonimo()
        {
            var s = Guardia("Enrolamiento");
            // Confirming with empty fields must flag both surnames and the name.
            string vacio = s.Ejecutar("tap Confirmar");
            foreach (var error in new[] { "lblApePatError", "lblApeMatError", "lblNombreError" }) Assert.Contains(error, vacio);

            s.Ejecutar("pick PTipoUsuario Otros autorizados");
            s.Ejecutar("type eAPaterno gómez");
            s.Ejecutar("type eAMaterno ruiz");
            s.Ejecutar("type eNombre elena");
            // Entering the name runs the duplicate check; no match yet, so registration may
            // continue.
            Assert.Contains("[Alerta] : Puede continuar registro de esta persona", s.Ejecutar("enter eNombre"));
            s.Ejecutar("answer Entendido");

            // Photo flow: take a photo, crop it on FotoNormal, then FotoMicro, then back to the
            // registration page.
            Assert.Contains("[Opciones] Foto de perfil", s.Ejecutar("tap FotoNormal"));
            s.Ejecutar("answer Tomar foto");
            Assert.Contains("FotoNormal \"Recortar foto\"", s.Ejecutar("photo " + Foto()));
            Assert.Contains("FotoMicro", s.Ejecutar("tap btnGuardarFN"));
            Assert.Contains("RegistrarExternos", s.Ejecutar("tap btnGuardarFM"));

            // A 5-digit phone and an incomplete address must both be flagged, and nothing is
            // saved.
            s.Ejecutar("type eTelefono 55123");
            s.Ejecutar("type eCorreoElectronico elena@");
            string malos = s.Ejecutar("tap Aceptar");
            Assert.Contains("[Alerta] Atención: Favor de verificar los datos", malos);
            Assert.Contains("lblTelError", malos);
            Assert.Contains("lblCorreoError", malos);
            s.Ejecutar("answer Entendido");

            // Links Ana as an associated student via the person search.
            s.Ejecutar("tap imgAgregar");
            s.Ejecutar("type BuscaPersona ana");
            Assert.Contains("0. Ramírez Méndez Ana", s.Ejecutar("enter BuscaPersona"));
            s.Ejecutar("pick lvBPersonas 0");
            Assert.Contains("Label: Ramírez Méndez Ana", s.Ejecutar("tap Guardar"));
            s.Ejecutar("type eTelefono 5512345678");
            s.Ejecutar("type eCorreoElectronico elena@example.com");
            // A successful save clears the form, so the name field is empty again.
            Assert.Contains("[Alerta] Se guardó registro exitosamente", s.Ejecutar("tap Aceptar"));
            Assert.Contains("Entry eNombre: \"\"", s.Ejecutar("answer Entendido"));

            Persona nueva;
            // Single also proves the save created exactly one Elena.
            lock (Cerrojo) nueva = D.Personas.Single(p => p.Nombre == "Elena");
            // The surnames typed in lower case are stored capitalized, along with the role, phone
            // and email the test expects.
            Assert.Equal(("Gómez", "Ruiz", "70", "5512345678", "elena@example.com"),
                (nueva.ApellidoPaterno, nueva.ApellidoMaterno, nueva.Roles.Single(), nueva.Telefonos.Single().Numero, nueva.CuentasWeb.Single().Cuenta));
            var ligado = nueva.Asociados.Single();
            Assert.Equal((2001L, true, true), (ligado.Persona, ligado.EsTutor, ligado.AutorizadoRecogerlo));
            // La cámara dio 800×1000: IResizeImage la deja en 480×640 y la micro en 128×128 como máximo.
            var (ancho, alto) = Medidas(nueva.Foto);
            Assert.True(ancho <= 480 && alto <= 640 && (ancho == 480 || alto == 640), $"foto {ancho}x{alto}");
            var (anchoMicro, altoMicro) = Medidas(nueva.FotoMicro);
            // The micro image must fit in 128×128 with one side at 128. A proportional fit would
            // give about 102×128.
            Assert.True(anchoMicro <= 128 && altoMicro <= 128 && (anchoMicro == 128 || altoMicro == 128), $"micro {anchoMicro}x{altoMicro}");

            // Ya registrada, busquedapersonas la halla y la revisión de duplicados avisa.
            s.Ejecutar("type eAPaterno Gómez");
            s.Ejecutar("type eAMaterno Ruiz");
            s.Ejecutar("type eNombre Elena");
            // The same name now matches the saved person, so the homonym question appears.
            // Answering No clears the form.
            Assert.Contains("[Alerta] Atención: Ya existe una persona registrada con este nombre. ¿Desea registrarla como homónimo? {Sí | No}", s.Ejecutar("enter eNombre"));
            Assert.Contains("Entry eAPaterno: \"\"", s.Ejecutar("answer No"));
        }
    }
}
