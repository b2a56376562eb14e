/*
 * Push message payload held in public fields: title, sender, body, portal, an integer module type,
 * a list of recipients and free-form parameters keyed by name.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class MobilPushData
    {
        public string       Titulo;
        public string       Emisor;
        public string       Mensaje;
        public string       Portal;
        public int          TipoModulo;
        public List<String> Destinatarios;
        public Dictionary<string, object> Parametros;
    }

}
