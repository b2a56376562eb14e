/*
 * Configuration held as a name-to-value dictionary, with a lookup that falls back to empty text.
 */
using System;
using System.Collections.Generic;

namespace ResourceAPI.Entidades
{
    public class VariablesConfiguracion
    {
        public Dictionary<String, String> Variables;

        /// <summary>
        /// Returns "" when Variables is null or lacks the name, the same result as a stored empty
        /// value; a null name makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public String ObtenVariable(String variable)
        {
            if (this.Variables != null && this.Variables.ContainsKey(variable))
            {
                return this.Variables[variable];
            }
            return "";
        }

    }
}
