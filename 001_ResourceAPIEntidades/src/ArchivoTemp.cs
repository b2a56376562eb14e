/*
 * Data holder for a temporary file tied to a resource id, with its name, extension, byte count, a
 * separate text size and its temporary directory.
 */
using System;

namespace ResourceAPI.Entidades
{
    public class ArchivoTemp
    {
        public String IdRecurso             { get; set; }
        public String Nombre                { get; set; }
        public String Extension             { get; set; }
        public Int32 Bytes                  { get; set; }
        public String Tamaño                { get; set; }
        public String DirectorioTemp        { get; set; }
    }
}
