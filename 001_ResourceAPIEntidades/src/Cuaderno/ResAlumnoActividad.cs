/*
 * A student's delivery for a group activity: state, delivery date, message, points, feedback, a
 * notify flag, and the attached files.
 */
using System;
using System.Collections.Generic;

using ResourceAPI.Entidades.Notificaciones;
using ResourceAPI.Entidades.RedSocial;

namespace ResourceAPI.Entidades.Cuaderno
{
    public class ResAlumnoActividad
    {
        public Int32 Grupo;
        public String Actividad;
        public String Matricula;
        /// <summary>
        /// Nullable, so a missing state is distinct from state 0.
        /// </summary>
        public Nullable<byte> Estado;
        public Boolean Entregada;
        public Nullable<DateTime> FechaEntrega;
        public String Mensaje;
        public Double Puntos;
        public Nullable<DateTime> FechaRetroali;
        public String Retroalimentacion;
        public Boolean NotificarAlumno;

        /// <summary>
        /// Null until assigned; each attachment's own Retroalimentacion flag marks whether it
        /// belongs to the feedback rather than the delivery.
        /// </summary>
        public List<ResAlumnoActividadAdjunto> Adjuntos;
    }
    public class ResAlumnoActividadAdjunto
    {
        public Int32 Id;
        public String IdRecurso;
        public Byte Tipo;
        public String Archivo;
        /// <summary>
        /// Int32 limits a recorded file size to about 2 GB.
        /// </summary>
        public Int32 Bytes;
        public String Extension;
        public Boolean Retroalimentacion;
        public String Data;
    }
}
