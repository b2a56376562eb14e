// Prueba de las notificaciones push por el anfitrión (stubs/Host, Sesion): el token que
// Firebase da a los servicios de 003 llega al registro del dispositivo, y un mensaje de Firebase pasa
// por MyFirebaseMessagingService hasta la notificación que abre MainActivity.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Stubs.Anfitrion;
using Stubs.Host;
using Xunit;

namespace BrataLio.Tests
{
    /// <summary>
    /// Each test resets the test server; the push token and notifications are read from the phone
    /// stub, Telefono.
    /// </summary>
    public class NotificacionesTests : PruebaConDatos
    {
        public NotificacionesTests() => ServidorPrueba.Instancia.Reiniciar();

        /// <summary>
        /// Builds the payload the host's push command expects: the notification fields are
        /// serialised to JSON, UTF-8 encoded and base64-wrapped under MobilPushData, and the screen
        /// left after delivery is returned.
        /// </summary>
        static string Push(Sesion s, int tipoModulo, string titulo, string mensaje, object parametros)
        {
            string datos = JsonConvert.SerializeObject(new { Titulo = titulo, Mensaje = mensaje, TipoModulo = tipoModulo, Parametros = parametros });
            return s.Ejecutar("push " + JsonConvert.SerializeObject(new { MobilPushData = Convert.ToBase64String(Encoding.UTF8.GetBytes(datos)) }));
        }

        [Fact]
        public void ElTokenVaEnElRegistro_UnMensajeDaLaNotificacionYTocarlaAbreLaApp()
        {
            var s = new Sesion();
            s.Iniciar();
            Assert.StartsWith("== InicioPage > MenuPage", InicioSesionTests.Entra(s, "padre", "padre123"));
            // The stub's push token must be non-empty, and that same value must reach the service
            // configuration and the single server registration record, which shows that login
            // completed the device registration.
            Assert.False(string.IsNullOrEmpty(Telefono.TokenFirebase));
            Assert.Equal(Telefono.TokenFirebase, BrataLio.Service.Configuracion.Token);
            Assert.Equal(Telefono.TokenFirebase, Assert.Single(Servidor.Estado.Registros.Values).Cuenta.RegistroPush);

            // The new notification is indexed by the count taken before the push, so the test
            // holds whatever is already in the list.
            int n = Telefono.Notificaciones.Count;
            string pantalla = Push(s, 10, "Temperatura alta", "Ana registró 38.2 °C al ingresar.", new { Persona = "2001", Nombre = "Ana Ramírez Méndez", Temperatura = "38.2" });
            Assert.Contains($"[Notificación {n}] Temperatura alta: Ana registró 38.2 °C al ingresar.", pantalla);
            var notificacion = Telefono.Notificaciones[n];
            Assert.Equal("com.velvaren.biosafeescolar.Broadcast", notificacion.Canal);
            Assert.True(Telefono.Canales.ContainsKey(notificacion.Canal));
            // Tapping the notification brings the running MainActivity back to the front and
            // passes the push parameters along, with Persona delivered as IdPersona.
            Assert.Contains("[Inicia] MainActivity (ya arriba: vuelve al frente) IdPersona=2001, Nombre=Ana Ramírez Méndez, Temperatura=38.2, TipoModulo=10",
                s.Ejecutar("notification " + n));

            // Un aviso de cuestionario abre la app sin temperatura.
            Assert.Contains("Cuestionario pendiente: Conteste el cuestionario de Luis.",
                Push(s, 6, "Cuestionario pendiente", "Conteste el cuestionario de Luis.", new { Persona = "2002", Nombre = "Luis Ramírez Méndez" }));
            // With no Temperatura in the parameters, the launch extras leave it out.
            Assert.Contains("IdPersona=2002, Nombre=Luis Ramírez Méndez, TipoModulo=6", s.Ejecutar("notification " + (n + 1)));
        }
    }
}
