/*
 * Response shapes for an online-payment link request, where either a URL or an Error with
 * optionally nested inner errors comes back.
 */
using System.Collections.Generic;
using ResourceAPI.Entidades.Reporteador;

namespace ResourceAPI.Entidades.Administracion
{
    public class ServiceURLPagoEnLinea
    {
        public string URLPagoEnLinea { get; set; }
        /// <summary>
        /// Stays null unless the producer fills it, so a null Error alongside a URL is the ordinary
        /// case.
        /// </summary>
        public Error Error { get; set; }
    }

    public class Error
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string Target { get; set; }
        public Innererror Innererror { get; set; }
    }

    public class Innererror
    {
        public string code { get; set; }
        public string minLength { get; set; }
        public string maxLength { get; set; }
        public List<string> characterTypes { get; set; }
        public string minDistinctCharacterTypes { get; set; }
        /// <summary>
        /// Each Innererror can hold another of the same type, so the chain can nest to any depth
        /// and ends where this is null.
        /// </summary>
        public Innererror innererror { get; set; }
    }
}
