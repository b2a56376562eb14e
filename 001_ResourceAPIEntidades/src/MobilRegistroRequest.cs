/*
 * Request to register a mobile device: login credentials, push registration, device name and
 * serial number, a list of account strings, the device technology and the app name.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class MobilRegistroRequest
    {
        public Login               Login            { get; set; }
        public String              RegistroPush     { get; set; }
        public String              NombreDispositivo{ get; set; }
        public String              NumeroSerie      { get; set; }
        public List<string>        Cuentas          { get; set; }

        public Tecnologia          Tecnologia       { get; set; }
        public string              App              { get; set; }

    }

    /// <summary>
    /// Portal, user name and password; unlike LoginData, it carries no timestamp.
    /// </summary>
    public class Login
    {
        public string Portal        { get; set; }
        public string UserName      { get; set; }
        public string Password      { get; set; }
    }
}
