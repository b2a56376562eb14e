/*
 * Holds SMTP connection settings, the sender address and a signature. The signature pairs a body
 * text with attached resources, each resource being a name plus its data held as a string.
 */
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Notificaciones
{
    public class EmailConfig
    {
        public string clientsmtp;
        public int port;
        public string user;
        public string password;
        public bool ssl;
        public string de;
        public EmailFirma firma;
    }


    public class EmailFirma
    {
        public string cuerpo { get; set; }
        public List<ArchivoAdjunto> recursos { get; set; }
    }

    public class ArchivoAdjunto
    {
        public string nombre { get; set; }
        public string data { get; set; }
    }
}
