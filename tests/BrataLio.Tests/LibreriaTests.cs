/*
 * Checks three library rules that the jobs rely on. First, a token is built by hand from base64url
 * JSON segments and parsed back into header, payload and signature, with its expiry compared to
 * the current time. Second, a configuration lookup returns an empty string when the key is
 * missing. Third, a server call to an unreachable address comes back as a result with status 400,
 * no data and a non-empty message rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using ResourceAPI.Entidades;
using ResourceAPI.Entidades.Utils;
using Xunit;

namespace BrataLio.Tests
{
    /// <summary>
    /// Reglas de la biblioteca (001) en las que descansan los trabajos: el token, las variables de
    /// configuración y el manejo de estados de los *ServerUtils.
    /// </summary>
    public class LibreriaTests
    {
        /// <summary>
        /// Produces unpadded base64url: the object is serialised to JSON and UTF-8 encoded,
        /// trailing '=' are dropped, and '+' and '/' are swapped for '-' and '_'.
        /// </summary>
        static string Segmento(object o) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o))).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>
        /// Joins header, payload and signature with dots; exp is in Unix seconds and the third part
        /// is the plain text firma, so only parsing and expiry are tested, never the signature
        /// itself.
        /// </summary>
        static string TokenCon(long exp) =>
            Segmento(new { typ = "JWT", alg = "HS256" }) + "." + Segmento(new { sub = "7", colegio = "demo", urlresources = "http://x/?a>b", exp }) + ".firma";

        [Fact]
        public void Token_LeeEncabezadoYCargaYVenceConExp()
        {
            long ahora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var vigente = new Token(TokenCon(ahora + 600));
            Assert.Equal("HS256", vigente.Header.alg);
            Assert.Equal("demo", vigente.Payload.colegio);
            Assert.Equal("http://x/?a>b", vigente.Payload.urlresources);
            Assert.Equal("firma", vigente.Signature);
            // An exp 600 seconds ahead is valid and one 5 seconds in the past is not; a string
            // with only two dot-separated parts must throw when parsed.
            Assert.True(vigente.esValido());
            Assert.False(new Token(TokenCon(ahora - 5)).esValido());
            Assert.ThrowsAny<Exception>(() => new Token("solo.dos"));
        }

        [Fact]
        public void VariablesConfiguracion_DevuelveVacioSiFaltaLaClave()
        {
            var v = new VariablesConfiguracion { Variables = new Dictionary<string, string> { { "Color", "Azul" } } };
            Assert.Equal("Azul", v.ObtenVariable("Color"));
            Assert.Equal("", v.ObtenVariable("Otra"));
            // A fresh instance whose dictionary was never assigned here must also answer with an
            // empty string.
            Assert.Equal("", new VariablesConfiguracion().ObtenVariable("Color"));
        }

        [Fact]
        public void ServerUtils_ServidorInalcanzableTerminaEn400()
        {
            var token = new Token(TokenCon(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600)) { };
            // Port 1 on loopback is pointed at so the request cannot succeed; the failure must be
            // folded into a 400 result.
            token.Payload.urlresources = "http://127.0.0.1:1";
            var r = BioSafeServerUtils.GetDatosCuentaBSE(token, new Dictionary<string, object>());
            Assert.Equal(400, r.StatusCode);
            Assert.Null(r.Data);
            Assert.False(string.IsNullOrEmpty(r.Message));
        }
    }
}
