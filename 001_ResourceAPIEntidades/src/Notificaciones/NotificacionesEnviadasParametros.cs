using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Notificaciones
{
    public class NotificacionesEnviadasParametros
    {
        /// <summary>
        /// Portal para el cual se quieren consultar las notificaciones
        /// </summary>
        public string portal { get; set; }
        /// <summary>
        /// (Opcional) Filtro con los eventos para los cuales se consultaran las notificaciones
        /// </summary>
        public List<string> eventos { get; set; }
        /// <summary>
        /// (Opcional) Filtro con los medios para los cuales se consultaran las notificaciones
        /// </summary>
        public List<string> medios { get; set; }
        /// <summary>
        /// (Opcional) Filtro de las notificaciones desde esta fecha (incluyente)
        /// </summary>
        public DateTime deFecha { get; set; }
        /// <summary>
        /// (Opcional) Filtro de las notificaciones hasta esta fecha (incluyente)
        /// </summary>
        public DateTime aFecha { get; set; }
        /// <summary>
        /// (Opcional) Filtro por status de las notificaciones
        /// </summary>
        public List<short?> Status { get; set; }
    }

    /// <summary>
    /// A sent notification with its per-channel results. Status and Message are tracked at three
    /// levels: the notification, each channel and each recipient.
    /// </summary>
    public class NotificacionEnviada
    {
        public string id { get; set; }
        public string portal { get; set; }
        public long? autor { get; set; }
        public string evento { get; set; }
        public DateTime? fecha { get; set; }
        public bool? importante { get; set; }
        public bool? acuse { get; set; }
        public short? Status { get; set; }
        public string Message { get; set; }
        public List<ArchivoAdjunto> adjuntos { get; set; }

        public List<NotificacionEnviadaMedio> medios { get; set; }
    }

    /// <summary>
    /// Delivery through one channel, with its own title, body and recipient list.
    /// </summary>
    public class NotificacionEnviadaMedio
    {
        public string medio { get; set; }
        public string titulo { get; set; }
        public string cuerpo { get; set; }
        public short? Status { get; set; }
        public string Message { get; set; }

        public List<NotificacionEnviadaDestinatario> destinatarios { get; set; }
    }

    /// <summary>
    /// One recipient on one channel. The persona, audiencia and direccion fields identify the
    /// target.
    /// </summary>
    public class NotificacionEnviadaDestinatario
    {

        public long? persona { get; set; }
        public byte? audiencia { get; set; }
        public string direccion { get; set; }
        public DateTime? fechaEnvio { get; set; }
        public short? Status { get; set; }
        public DateTime? fechaStatus { get; set; }
        public string Message { get; set; }
    }
}
