/*
 * Conversation record with its last message, messages, members and attachments. It also serves as
 * its own sorter and equality comparer, keyed only on Id. Any instance can be passed where an
 * IEqualityComparer is wanted, for example to Distinct or a HashSet, because Equals and
 * GetHashCode read only their arguments. Two conversations with Id 5 and different names count as
 * equal.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class Mobil_Conversacion : IComparable<Mobil_Conversacion>, IEqualityComparer<Mobil_Conversacion>
    {
        public Int32                    Id {get;set;}
        public String                   Nombre { get; set; }
        public String                   Guid { get; set; }
        public Int64                    Autor { get; set; }
        public Int64                    Persona { get; set; }
        public Boolean?                 ChatParticipantes { get; set; }
        public Boolean                  esModerador { get; set; }
        public Int32                    Grupo { get; set; }
        public Int32                    Icono { get; set; }
        public Int32                    NoLeidos { get; set; }
        public Byte                     TipoParticipantes { get; set; }
        public DateTime                 UltimaActividad { get; set; }
        public Mobil_Mensaje            UltimoMensaje { get; set; }
        public List<Mobil_Mensaje>      Mensajes { get; set; }
        public List<Mobil_Miembro>      Miembros { get; set; }
        public List<Mobil_Adjunto>      Adjuntos { get; set; }

        /// <summary>
        /// A null argument sorts before this instance; otherwise the order is ascending by Id.
        /// </summary>
        public int CompareTo(Mobil_Conversacion obj)
        {
            if (obj == null)
                return 1;
            return this.Id.CompareTo(obj.Id);
        }

        /// <summary>
        /// Returns false when either side is null, including when both are.
        /// </summary>
        public bool Equals(Mobil_Conversacion x, Mobil_Conversacion y)
        {
            if (x == null || y == null)
                return false;
            return x.Id.CompareTo(y.Id) == 0;
        }

        /// <summary>
        /// Hash is by Id, so instances with the same Id hash alike, matching Equals.
        /// </summary>
        public int GetHashCode(Mobil_Conversacion obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
