/*
 * Notification catalog shapes: events with audiences and privacy, event categories with ordering,
 * and per-portal delivery-medium configuration.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Notificaciones
{
    /// <summary>
    /// Catálogo de eventos
    /// </summary>
    public class NotificacionEvento
    {
        public String id;
        public String nombre;
        /// <summary>
        /// Audience codes are bytes, matching the byte type of the nullable audience on a
        /// notification recipient.
        /// </summary>
        public List<byte> audencias;
        public bool privado;
        public Boolean status;
    }

    public class Evento
    {
        public String id;
        public String nombre;
        public String categoria;
        /// <summary>
        /// Ordering is a plain integer, and duplicate values are not prevented here.
        /// </summary>
        public int orden;
    }

    public class Categoria
    {
        public String id;
        public String nombre;
        public int orden;
    }

    public class PortalMedio
    {
        public String Portal;
        public String Medio;
        /// <summary>
        /// Nullable, so it can be true, false, or unset.
        /// </summary>
        public Boolean? ConfigDefault;
        public String Configuracion;
        public Int16 Status;
    }
}
