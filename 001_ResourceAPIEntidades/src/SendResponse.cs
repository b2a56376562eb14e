/*
 * Reply that carries raw text Data next to the base message and status code.
 */
using System;

namespace ResourceAPI.Entidades
{
    public class SendResponse : ResponseBase
    {
        public String Data { get; set; }
    }
}
