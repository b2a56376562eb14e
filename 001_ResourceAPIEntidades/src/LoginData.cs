/*
 * Login data: portal, user name, password and the date-time it was recorded.
 */
using System;

namespace ResourceAPI.Entidades
{
    public class LoginData
    {
        public String Portal { get; set; }
        public String Usuario { get; set; }
        public String Password { get; set; }
        public DateTime FechaHoraRegistro { get; set; }
    }
}
