using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Notificaciones
{
    /// <summary>
    /// Clase Directa para enviar notificaciones
    /// </summary>
    public class NotificacionDirecta
    {
        public String portal;
        public String medio;
        public String titulo;
        public String cuerpo;
        public String direccion;
        public List<ArchivoAdjunto> adjuntos;
    }
    /// <summary>
    /// Clase Mensaje para enviar notificaciones
    /// </summary>
    public class NotificacionMensaje
    {
        public String portal;
        public String evento;
        public long autor;
        public String autorNombre;
        public Boolean privado;
        public Boolean importante;
        public Boolean acuse;
        public List<ArchivoAdjunto> adjuntos;
        /// <summary>
        /// Each medium carries its own content per language, matched against the recipient's
        /// idioma.
        /// </summary>
        public List<NotificacionMensajeMedio> medios;
        public List<NotificacionMensajeDestinatario> destinatarios;
    }
    /// <summary>
    /// Mensaje a un Medio en un Mensaje
    /// </summary>
    public class NotificacionMensajeMedio
    {
        public String medio;
        public List<NotificacionMensajeMedioContenido> contenido;
    }
    /// <summary>
    /// Contenido de un Medio de Mensaje
    /// </summary>
    public class NotificacionMensajeMedioContenido
    {
        public String idioma;
        public String titulo;
        public String cuerpo;
    }
    /// <summary>
    /// Destinatario de la Notificación
    /// </summary>
    public class NotificacionDestinatario
    {
        public long persona;
        /// <summary>
        /// Nullable, so a recipient may have no audience set.
        /// </summary>
        public byte? audiencia;
    }
    /// <summary>
    /// Destinatario de un Mensaje
    /// </summary>
    public class NotificacionMensajeDestinatario : NotificacionDestinatario
    {
        public String idioma;
        /// <summary>
        /// Per-recipient addresses, one per medium, keyed by the medio string.
        /// </summary>
        public List<NotificacionMensajeDestinatarioMedio> direccionMedios;
    }
    /// <summary>
    /// Destinatario en un Medio del Mensaje
    /// </summary>
    public class NotificacionMensajeDestinatarioMedio
    {
        public String medio;
        public String direccion;
    }

    /// <summary>
    /// Clase Modelo a enviar como mensaje o correo
    /// </summary>
    public class MensajeModelo
    {
        /// <summary>
        /// Both start empty so a model built with no tags still has non-null text where the
        /// arguments were non-null.
        /// </summary>
        public String titulo = "";
        public String cuerpo = "";
        /// <summary>
        /// Emplantilla el modelo
        /// </summary>
        public MensajeModelo(String asunto, String cuerpo, Dictionary<String, String> etiquetas)
        {
            titulo = asunto;
            this.cuerpo = cuerpo;
            // Keys are copied into a new list before the loop, so the dictionary is only read
            // while replacing. A null dictionary throws here. Tags are applied one after another
            // to both title and body, so a value that contains a later tag is replaced again.
            foreach (String etiq in new List<String>(etiquetas.Keys))
            {
                // Replace is ordinal and replaces every occurrence; with {"@n" -> "Ana"}, "Hola
                // @n, @n" becomes "Hola Ana, Ana". A null asunto or cuerpo throws on the first
                // tag.
                titulo = this.titulo.Replace(etiq, etiquetas[etiq]);
                this.cuerpo = this.cuerpo.Replace(etiq, etiquetas[etiq]);
            }
        }

    }

}
