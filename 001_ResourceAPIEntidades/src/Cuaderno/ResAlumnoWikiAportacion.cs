/*
 * Student contributions to a forum and a wiki, plus a wrapper pairing a wiki contribution list
 * with a separately held latest contribution.
 */
using System;
using System.Collections.Generic;

using ResourceAPI.Entidades.RedSocial;

namespace ResourceAPI.Entidades.Cuaderno
{
    public class AlumnoAportacionForo
    {
        public Int32 Id;
        public String Titulo;
        public String Descripcion;
        public long Autor;
        public DateTime Fecha;
        public byte Estado;
    }
    public class AlumnoAportacionWiki
    {
        public Int32 Id;
        public String Contenido;
        public long Autor;
        public String NombreAutor;
        public DateTime Fecha;
    }
    public class AlumnoAportacionesWiki
    {
        public List<AlumnoAportacionWiki> Aportaciones;
        /// <summary>
        /// Nothing here ties this to the list above, so whoever fills the object must keep both
        /// consistent.
        /// </summary>
        public AlumnoAportacionWiki UltimaAportacion;
    }
}
