using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    /// <summary>
    /// Chat member. The ordering compares Persona, but equality compares Nombre, so the two can
    /// disagree.
    /// </summary>
    public class Mobil_Miembro : IComparable<Mobil_Miembro>, IEqualityComparer<Mobil_Miembro>
    {
        public String   Nombre      { get; set; }
        public Int64    Persona     { get; set; }
        public String   Foto        { get; set; }

        /// <summary>
        /// A null argument sorts before this instance.
        /// </summary>
        public int CompareTo(Mobil_Miembro obj)
        {
            if (obj == null)
                return 1;
            return this.Persona.CompareTo(obj.Persona);
        }

        /// <summary>
        /// Compares by Nombre; if x has a null Nombre this throws, and a null argument yields
        /// false.
        /// </summary>
        public bool Equals(Mobil_Miembro x, Mobil_Miembro y)
        {
            if (x == null || y == null)
                return false;
            return x.Nombre.CompareTo(y.Nombre) == 0;
        }

        /// <summary>
        /// Hashes by Nombre with the same culture rules as Equals, so members that are equal by
        /// name get the same hash in hashed collections.
        /// </summary>
        public int GetHashCode(Mobil_Miembro obj)
        {
            return obj.Nombre == null ? 0 : StringComparer.CurrentCulture.GetHashCode(obj.Nombre);
        }
    }
}
