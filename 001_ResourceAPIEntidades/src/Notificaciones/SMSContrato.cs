/*
 * Describes SMS credit for a portal: counts consumed, available and contracted, plus its
 * contracts, each with an optional date, quantity and notes. Every count here is nullable.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Notificaciones
{
    public class SMSContrato
    {
        public DateTime? fecha { get; set; }
        public int? cantidad { get; set; }
        public string observaciones { get; set; }
    }

    public class SMSPortalSaldo
    {
        public string portal { get; set; }
        public int? consumidos { get; set; }
        public int? disponibles { get; set; }
        public int? contratados { get; set; }
        public List<SMSContrato> contratos { get; set; }
    }
}
