using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Notificaciones
{
    /// <summary>
    /// Parameters to look up one person within a portal.
    /// </summary>
    public class NotificacionesInternasPersonaParametros
    {
        /// <summary>
        /// Portal en donde se obtendrán los datos
        /// </summary>
        public String portal { get; set; }
        /// <summary>
        /// Persona para quien se hará la consulta
        /// </summary>
        public long? persona { get; set; }
    }

    public class NotificacionesInternasParametros
    {
        /// <summary>
        /// Portal en donde se obtendrán los datos
        /// </summary>
        public string portal { get; set; }
        /// <summary>
        /// (Opcional) Persona destinataria de las notificaciones, si el valor es null se tomaran en cuenta todas las notificaciones 
        /// del portal
        /// </summary>
        public long? persona { get; set; }
        /// <summary>
        /// (Opcional) Nombre de los eventos de los que se quieren los resultados
        /// </summary>
        public List<string> eventos { get; set; }
        /// <summary>
        /// (Opcional) Bandera de importancia de la notificación
        /// </summary>
        public List<bool?> importante { get; set; }
        /// <summary>
        /// (Opcional) Bandera de acuse de recibo de las notificaciones
        /// </summary>
        public List<bool?> acuse { get; set; }
        /// <summary>
        /// (Opcional) Filtrar por rango de fechas, desde esta fecha
        /// </summary>
        public DateTime deFecha { get; set; }
        /// <summary>
        /// (Opcional) Filtrar por rango de fechas, hasta esta fecha
        /// </summary>
        public DateTime aFecha { get; set; }
        /// <summary>
        /// (Opcional) Filtrar por el status de la notificación para la persona 
        /// </summary>
        public List<short?> Status { get; set; }
        /// <summary>
        /// (OPcional) Tamaño de la lista de notificaciones
        /// (Requiere que los valores 'persona', 'eventos', 'importante', 'acuse', 'deFecha', 'aFecha', 'Status' se omitan de la petición)        /// (ADVERTENCIA: La respuesta a esta petición variara en base al portal y a los perfiles con los que se esta consultando)
        /// 1 (Cualquier número entero mayor a cero) - Limite de resultados que se regresará        
        /// </summary>
        public int omitir { get; set; }
        /// <summary>
        /// (Opcional) Cantidad de notificaciones a regresar 
        /// (Requiere que los valores 'persona', 'eventos', 'importante', 'acuse', 'deFecha', 'aFecha', 'Status' se omitan de la petición)        /// (ADVERTENCIA: La respuesta a esta petición variara en base al portal y a los perfiles con los que se esta consultando)
        /// 1 (Cualquier número entero mayor a cero) - Limite de resultados que se regresará        
        /// </summary>
        public int tomar { get; set; }
    }

    /// <summary>
    /// A notification as received by one person, with that person's own Status and fechaStatus.
    /// </summary>
    public class NotificacionInternaRecibida
    {
        public string id { get; set; }
        public long? autor { get; set; }
        public string autorNombre { get; set; }
        public string evento { get; set; }
        public DateTime? fecha { get; set; }
        public string titulo { get; set; }
        public string cuerpo { get; set; }
        public bool? importante { get; set; }
        public bool? acuse { get; set; }
        public short? Status { get; set; }
        public DateTime? fechaStatus { get; set; }
        public List<ArchivoAdjunto> adjuntos { get; set; }
    }

    /// <summary>
    /// One page of received notifications. Total counts every match, not only those in this page.
    /// </summary>
    public class NotificacionesInternasRecibidas 
    {
        public List<NotificacionInternaRecibida> notificaciones { get; set; }
        public int total { get; set; }
    }


    public class NotificacionInternaEnviada
    {
        public string id { get; set; }
        public string evento { get; set; }
        public DateTime? fecha { get; set; }
        public string titulo { get; set; }
        public string cuerpo { get; set; }
        public bool? importante { get; set; }
        public bool? acuse { get; set; }

        public List<ArchivoAdjunto> adjuntos { get; set; }
        /// <summary>
        /// A plain field, not a property, although Newtonsoft.Json still serializes it because it
        /// is public.
        /// </summary>
        public List<NotificacionInternaDestinatario> destinatarios;
        public NotificacionInternaDestinatarioInfo destinatariosInfo { get; set; }

    }

    /// <summary>
    /// One page of sent notifications, with the overall count in total.
    /// </summary>
    public class NotificacionesInternasEnviadas
    {
        public List<NotificacionInternaEnviada> notificaciones { get; set; }
        public int total { get; set; }
    }

    /// <summary>
    /// Recipient counts for a sent notification, split into not seen, seen and acknowledged.
    /// </summary>
    public class NotificacionInternaDestinatarioInfo
    {
        public int Total;
        public int NoVisto;
        public int Visto;
        public int Acuso;
    }

    /// <summary>
    /// Read state of one recipient of an internal notification.
    /// </summary>
    public class NotificacionInternaDestinatario
    {
        public long? persona { get; set; }
        public short? Status { get; set; }
        public DateTime? fechaStatus { get; set; }
        
    }

    /// <summary>
    /// Id and display name of a person, used when listing notifications.
    /// </summary>
    public  class NotificacionPersonaDatos
    {
        public long? id { get; set; }
        public string nombre { get; set; }
    }

    public class NotificacionInternaParametros
    {
        /// <summary>
        /// Identificador de la notificación
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// Portal donde se consultará la información de la notificación
        /// </summary>
        public string portal { get; set; }
        /// <summary>
        /// Persona destinatario de la notificación,  (si el valor es no nulo, solo se regresaran la información de la notificación, 
        /// cuando la persona es igual al autor de la notificación o este en la lista de destinatarios de la notificación) 
        /// </summary>
        public long? persona { get; set; }
    }

    /// <summary>
    /// Parametros para consultar información de los destinatarios en una notificación, este endpoint aplica tanto para notificaciones enviadas y recibidas
    /// </summary>
    public class NotificacionInternaDestinatariosParametros
    {
        /// <summary>
        /// Portal donde se consultará la información de los adjuntos de la notificación
        /// </summary>
        public string portal { get; set; }
        /// <summary>
        /// Identificador de la notificación a la cual pertenecen los adjuntos 
        /// </summary>
        public string idNotificacion { get; set; }
        /// <summary>
        /// Filtrar por rango de elementos de la lista de destinatarios, desde el elemento indicado en el valor
        /// (ADVERTENCIA: Este campo es requerido, usar 0 cuando sea necesario tomar desde el primer elemento)
        /// </summary>
        public int delDestinatario { get; set; }
        /// <summary>
        /// Filtrar por rango de elementos de la lista de destinatarios, al elemento indicado en el valor
        /// (Para no especificar un límite superior, usar 0)
        /// </summary>
        public int alDestinatario { get; set; }

    }

    /// <summary>
    /// Identifies one attachment through its own id, the portal and the notification it belongs to.
    /// </summary>
    public class NotificacionAdjuntoParametros
    {
        /// <summary>
        /// Identificador del archivo adjunto
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// Portal donde se consultará la información del adjunto
        /// </summary>
        public string portal { get; set; }
        /// <summary>
        /// Identificador de la notificación a la cual pertenece el archivo adjunto
        /// </summary>
        public string idNotificacion { get; set; }
    }

}
