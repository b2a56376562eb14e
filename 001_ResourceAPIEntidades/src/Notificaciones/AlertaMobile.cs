/*
 * Groups a push payload with its target app, plantel and recipient list for one mobile alert.
 */
using System.Collections.Generic;

namespace ResourceAPI.Entidades.Notificaciones
{
    public class AlertaMobile
    {
        public string app;
        public string plantel;
        public MobilPushData data;
        public List<string> destinatarios;
    }
}
