/*
 * Device registration reply that adds a registration id, the person and the roles to the base
 * message and status code.
 */
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class MobilRegistroResponse : ResponseBase
    {
        public string                 IdMobilRegistro;
        public Persona                Persona;
        public List<TipoUsuario>      Roles { get; set; }
    }
}
