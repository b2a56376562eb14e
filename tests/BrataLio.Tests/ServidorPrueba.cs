using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using Xunit;

// Las pruebas comparten el servidor y su estado en memoria: no corren en paralelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrataLio.Tests
{
    /// <summary>
    /// Base de las pruebas que arrancan la app: cada una con su carpeta de datos (BRATALIO_DATOS),
    /// que se borra al terminar.
    /// </summary>
    public abstract class PruebaConDatos : IDisposable
    {
        protected readonly string carpeta = Path.Combine(Path.GetTempPath(), "bratalio-pruebas-" + Guid.NewGuid().ToString("N"));
        readonly string datosAntes = Environment.GetEnvironmentVariable("BRATALIO_DATOS");

        protected PruebaConDatos() => Environment.SetEnvironmentVariable("BRATALIO_DATOS", carpeta);

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("BRATALIO_DATOS", datosAntes);
            if (Directory.Exists(carpeta)) Directory.Delete(carpeta, true);
        }
    }

    /// <summary>
    /// Ayuda de pruebas: arranca stubs/Servidor dentro del proceso una sola vez por corrida, en un
    /// puerto libre de 127.0.0.1, y pone BRATALIO_SERVIDOR apuntando a él (antes de que se toque
    /// BrataLioServerUtils, que lee la dirección una vez). Uso:
    ///   var s = ServidorPrueba.Instancia;   // arranca si hace falta
    ///   s.Reiniciar();                      // vuelve al estado de datos.json
    ///   Token t = s.Entrar("padre", "padre123");
    /// Las direcciones de los servidores se pasan tal como están en el código (Autorizacion);
    /// la variable las lleva a este servidor.
    /// </summary>
    public sealed class ServidorPrueba
    {
        public const string Autorizacion = "https://mobileauthorization.example/AuthorizationServer";

        static readonly Lazy<ServidorPrueba> instancia = new Lazy<ServidorPrueba>(() => new ServidorPrueba());
        public static ServidorPrueba Instancia => instancia.Value;

        public string Url { get; }

        ServidorPrueba()
        {
            WebApplication app = Servidor.Programa.Crear(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            Url = app.Urls.First().TrimEnd('/');
            Environment.SetEnvironmentVariable("BRATALIO_SERVIDOR", Url);
        }

        public void Reiniciar() => Servidor.Estado.Reiniciar();

        /// <summary>
        /// Registra el dispositivo con usuario y contraseña del portal "demo" y pide el token, como la app.
        /// </summary>
        public Token Entrar(string usuario, string password)
        {
            var registro = AuthServerUtils.MobilRegistroCrear(new MobilRegistroRequest
            {
                App = "BrataLio",
                Tecnologia = Tecnologia.Otro,
                Login = new Login { Portal = "demo", UserName = usuario, Password = password },
            }, Autorizacion);
            Assert.Equal(200, registro.StatusCode);
            var token = AuthServerUtils.Auth(registro.IdMobilRegistro, "YOUR_APP_SECRET", Autorizacion);
            Assert.Equal(200, token.StatusCode);
            return new Token(token.access_token);
        }
    }
}
