/*
 * Base reply with a message and an integer status code, each a plain get/set wrapper over a
 * private field; when unset, Message is null and StatusCode is 0. ResponseGenerico<T> adds a typed
 * Data payload.
 */
using System;

namespace ResourceAPI.Entidades
{
    public class ResponseGenerico<T> : ResponseBase
    {
        public T Data { get; set; }
    }


    public class ResponseBase
    {
        String message;
        int statuscode;

        public ResponseBase()
        {
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public int StatusCode
        {
            get { return statuscode; }
            set { statuscode = value; }
        }
    }
}
