/*
 * Attachment record tied to a message by its integer Mensaje id, with a date, a file name and a
 * size in bytes.
 */
using System;

namespace ResourceAPI.Entidades
{
    public class Mobil_Adjunto
    {
        public String   Id { get; set; }
        public int      Mensaje { get; set; }
        public DateTime Fecha { get; set; }
        public String   Adjunto_FileName { get; set; }
        public Int32    Bytes { get; set; }
    }
}
