/*
 * Chat message with an optional author and date, linked to a conversation by its integer Id. Like
 * Mobil_Conversacion, it is its own comparer keyed only on Id, for sorting and for hashed sets.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class Mobil_Mensaje : IComparable<Mobil_Mensaje>, IEqualityComparer<Mobil_Mensaje>
    {
        public int                  Id { get; set; }
        public Int64?               Autor { get; set; }
        public int                  Conversacion { get; set; }
        public String               Cuerpo { get; set; }
        public DateTime?            Fecha { get; set; }
        public List<Mobil_Adjunto>  Adjuntos { get; set; }

        /// <summary>
        /// A null argument sorts first; otherwise the order is ascending by Id.
        /// </summary>
        public int CompareTo(Mobil_Mensaje obj)
        {
            if (obj == null)
                return 1;
            return this.Id.CompareTo(obj.Id);
        }

        /// <summary>
        /// Returns false when either side is null, even when both are.
        /// </summary>
        public bool Equals(Mobil_Mensaje  x, Mobil_Mensaje y)
        {
            if (x == null || y == null)
                return false;
            return x.Id.CompareTo(y.Id) == 0;
        }

        /// <summary>
        /// Hash is by Id, so it agrees with Equals.
        /// </summary>
        public int GetHashCode(Mobil_Mensaje obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
