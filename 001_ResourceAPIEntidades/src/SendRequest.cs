/*
 * Description of an outgoing request; every field starts as an empty string rather than null.
 */
using System;

namespace ResourceAPI.Entidades
{
    public class SendRequest
    {
        public String Url = "";
        public String Method = "";
        public String ContentType = "";
        public String Accept = "";
        public String AccessToken = "";
        public String Data = "";
    }
}
