/*
 * Push notification payload: title, sender, message, portal, a numeric module type, recipients,
 * and free-form named parameters with object values.
 */
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Notificaciones
{
    public class MobilPushData
    {
        public string Titulo;
        public string Emisor;
        public string Mensaje;
        public string Portal;
        public int TipoModulo;
        public List<string> Destinatarios;
        public Dictionary<string, object> Parametros;
    }
}
