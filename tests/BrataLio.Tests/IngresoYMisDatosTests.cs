// Pruebas del cuestionario preingreso, el historial de entrada y mis datos (y QR) por el anfitrión
// (stubs/Host, Sesion), contra el servidor sustituto (ServidorPrueba).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using Stubs.Host;
using Xunit;

namespace BrataLio.Tests
{
    /// <summary>
    /// Each test resets the substitute server and logs in as parent, student or guard. It then
    /// covers the preingress questionnaire, the entry history, and the personal data page with its
    /// QR and email sending.
    /// </summary>
    public class IngresoYMisDatosTests : PruebaConDatos
    {
        public IngresoYMisDatosTests() => ServidorPrueba.Instancia.Reiniciar();

        static Sesion Entra(string usuario, string clave)
        {
            // InicioSesionTests.Entra fills the login page. The assertion ensures the menu was
            // reached before the test continues.
            var s = new Sesion();
            s.Iniciar();
            Assert.StartsWith("== InicioPage > MenuPage", InicioSesionTests.Entra(s, usuario, clave));
            return s;
        }

        /// <summary>Un ingreso de hoy registrado por el guardia con la llamada de 001.</summary>
        static void RegistraIngreso(long persona, bool admitido)
        {
            // The ingress is saved through the server call a guard makes, so it is the same data
            // the app will later read. Data true confirms it was stored.
            var guardia = ServidorPrueba.Instancia.Entrar("guardia", "guardia123");
            var ingreso = new PersonaIngreso { Persona = persona, PuntoControl = 1, Temperatura = 36.5f, Admitido = admitido, Fecha = DateTime.Now, Hora = DateTime.Now, Guardia = 3001 };
            Assert.True(ResoursesServerUtils.GetGuardaPersonaIngreso(guardia, new Dictionary<string, object>
            {
                ["Colegio"] = "demo", ["RegistroDeIngreso"] = ingreso, ["DescripcionPuntoControl"] = "Puerta principal",
            }).Data);
        }

        [Fact]
        public void TutorEligeAlumnoFaltaUnaRespuestaLuegoContestaYEntra()
        {
            var s = Entra("padre", "padre123");
            // In the tutor's list, index 1 is Ana and index 2 is Luis; the picks below rely on
            // that order.
            Assert.Contains("2. Ramírez Méndez Luis · Alumno", s.Ejecutar("tap Cuestionario preingreso"));
            string cuestionario = s.Ejecutar("pick lvPersonasTutor 1");
            Assert.Contains("Label Nombre: Ramírez Méndez Ana", cuestionario);
            Assert.Contains("Label Rol: Alumno", cuestionario);
            Assert.Contains("¿Ha tenido tos o dolor de garganta?", cuestionario);

            s.Ejecutar("toggle No#1");
            s.Ejecutar("toggle No#2");
            // With only two answers the form is rejected, and nothing reaches the server.
            Assert.Contains("[Alerta] Favor de contestar todas las preguntas", s.Ejecutar("tap Enviar datos"));
            Assert.Empty(Servidor.Estado.Cuestionarios);
            s.Ejecutar("answer Entendido");

            s.Ejecutar("toggle Sí#3");
            Assert.Contains("[Alerta] Admitido Acceso permitido.", s.Ejecutar("tap Enviar datos"));
            var guardado = Assert.Single(Servidor.Estado.Cuestionarios);
            // The stored questionnaire is Ana's, valid, and records tutor 1001 as the one who
            // applied it.
            Assert.Equal((2001L, true, 1001L), (guardado.Persona, guardado.Valido.Value, guardado.AplicoCuestionario));
            Assert.Contains("Lista lvPersonasTutor", s.Ejecutar("answer Entendido"));

            // Ya contestado hoy: no se vuelve a pedir.
            Assert.Contains("[Alerta] Atención: Cuestionario contestado. Puede pasar al colegio.", s.Ejecutar("pick lvPersonasTutor 1"));
        }

        [Fact]
        public void UnaRespuestaDistintaNiegaElPaseYSinCuestionarioPendienteVaABienvenida()
        {
            var s = Entra("padre", "padre123");
            s.Ejecutar("tap Cuestionario preingreso");
            s.Ejecutar("pick lvPersonasTutor 2");
            s.Ejecutar("toggle No#1");
            // The answers No, Sí, Sí differ from the valid set, so access is denied and Valido is
            // stored false.
            s.Ejecutar("toggle Sí#2");
            s.Ejecutar("toggle Sí#3");
            Assert.Contains("[Alerta] Atención Acceso no permitido.", s.Ejecutar("tap Enviar datos"));
            Assert.False(Assert.Single(Servidor.Estado.Cuestionarios).Valido);
            s.Ejecutar("answer Entendido");
            // Picking Luis again after the denial opens AlertaDenegado rather than the form.
            string denegado = s.Ejecutar("pick lvPersonasTutor 2");
            Assert.StartsWith("== AlertaDenegado ==", denegado);
            Assert.Contains("Ramírez Méndez Luis", denegado);
            Assert.Contains("No le corresponde asistir hoy.", denegado);
            Assert.StartsWith("== InicioPage > Cuestionario", s.Ejecutar("back"));

            // Un alumno que ya entró hoy no tiene cuestionario pendiente.
            RegistraIngreso(2001, true);
            string bienvenida = Entra("alumno", "alumno123").Ejecutar("tap Cuestionario preingreso");
            Assert.StartsWith("== InicioPage > Bienvenida", bienvenida);
            Assert.Contains("[Alerta] Atención: No se requiere cuestionario. Puede pasar al colegio.", bienvenida);
        }

        [Fact]
        public void HistorialDelAlumnoMuestraElIngresoRegistrado()
        {
            RegistraIngreso(2001, true);
            var s = Entra("padre", "padre123");
            Assert.Contains("1. Ramírez Méndez Ana · Alumno", s.Ejecutar("tap Historial de entrada"));
            string historial = s.Ejecutar("pick lvPersonasTutor 1");
            Assert.Contains("Label Nombre: Ramírez Méndez Ana", historial);
            // The history row starts with today's date in dd/MM/yyyy, since RegistraIngreso used
            // DateTime.Now.
            Assert.Contains($"0. {DateTime.Now:dd/MM/yyyy} · ", historial);
            Assert.Contains("Puerta principal · Temperatura: · 36.5 °C · Estado: · Admitido", historial);
            Assert.DoesNotContain("No hay historial", historial);
        }

        [Fact]
        public void DatosDelAlumnoConFotoYQR_EnviarQRPorCorreo()
        {
            var s = Entra("padre", "padre123");
            string lista = s.Ejecutar("tap Mis datos");
            Assert.Contains("0. Ramírez Soto Jorge", lista);
            Assert.Contains("2. Ramírez Méndez Luis", lista);
            // Desde la lista, los QR del tutor y de sus alumnos van al correo del tutor, que los pide.
            Assert.Contains("[Alerta] : Los códigos QR se han enviado al correo del tutor. {Entendido}", s.Ejecutar("tap Enviar a correo"));
            s.Ejecutar("answer Entendido");

            string datos = s.Ejecutar("pick lvPersonasTutor 1");
            Assert.Contains("Label Nombre: Ana Ramírez Méndez", datos);
            Assert.Contains("Foto imgPersona: demo-padre-2001/Foto.jpg", datos);
            // The expected code is the first 8 characters of the uppercase hex SHA-256 of
            // "portal,id" in UTF-8. The assertion rebuilds it instead of hard-coding it.
            string codigo = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("demo,2001")))[..8];
            Assert.Contains("QR: demo,2001,Ramírez,Méndez,Ana,A-2001,," + codigo, datos);
            Assert.Contains("Nació: 14/05/2018", datos);

            // El de Ana, tutelada, va al correo de su tutor; Ana sola no tiene correo al cual enviarlo.
            var consola = Console.Out;
            var escrito = new StringWriter();
            // The email substitute reports on the console, so output is captured. The finally
            // restores it even if the assertion fails.
            Console.SetOut(escrito);
            try { Assert.Contains("[Alerta] : El código QR se ha enviado al correo. {Entendido}", s.Ejecutar("tap Enviar a correo")); }
            finally { Console.SetOut(consola); }
            Assert.Contains("[correo] código QR de Ramírez Méndez Ana enviado a jorge.ramirez@demo.example", escrito.ToString());
            // Called as the student with Tutoreado false, the request has no email to send to, and
            // returns 400 with that message.
            var sinCorreo = BioSafeServerUtils.GetEnviarQR(ServidorPrueba.Instancia.Entrar("alumno", "alumno123"),
                new Dictionary<string, object> { ["Colegio"] = "demo", ["Personas"] = new[] { "2001" }, ["Tutoreado"] = false });
            Assert.Equal((400, "No hay correo al cual enviar el código QR de Ramírez Méndez Ana."), (sinCorreo.StatusCode, sinCorreo.Message));

            // Si el servidor ya no liga a Ana con su tutor, su detalle quita la carga y muestra el mensaje del servidor.
            s.Ejecutar("answer Entendido");
            Assert.Contains("Lista lvPersonasTutor", s.Ejecutar("tap ←"));
            // Removing the association on the server makes the next detail load fail. The page
            // must show the server's message, with no error and no loading indicator left.
            lock (Servidor.Estado.Cerrojo) Servidor.Estado.Persona("1001").Asociados.RemoveAll(a => a.Persona == 2001);
            string sinPermiso = s.Ejecutar("pick lvPersonasTutor 1");
            Assert.Contains("[Alerta] Error: No tiene permiso para consultar a esta persona. {Entendido}", sinPermiso);
            Assert.DoesNotContain("[Error]", sinPermiso);
            Assert.DoesNotContain("[Cargando]", sinPermiso);
        }
    }
}
