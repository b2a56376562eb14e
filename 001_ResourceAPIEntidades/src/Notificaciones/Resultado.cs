/*
 * A status flag with a message, and a generic subclass that adds a typed payload; both fields are
 * set only through the constructors.
 */
using System;

namespace ResourceAPI.Entidades.Notificaciones
{
    public class Resultado
    {
        public Boolean Status;
        public String Message;
        public Resultado(Boolean status,String message)
        {
            this.Status = status;
            this.Message = message;
        }
    }
    public class ResultadoData<T>:Resultado
    {
        public T Data { get; set; }
        /// <summary>
        /// Passes status and message to the base constructor, then stores the payload, which may be
        /// null.
        /// </summary>
        public ResultadoData(Boolean status, String message, T data) : base(status, message)
        {
            this.Data = data;
        }
    }
}
