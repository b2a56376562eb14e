/*
 * Lets Newtonsoft.Json read and write the CLR property Persona under the JSON key IdPersona, while
 * Nombre and Rol map to themselves and any other name goes to the default resolver.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;

namespace ResourceAPI.Entidades.Utils
{
    public class CustomContractResolver : DefaultContractResolver
    {
        private Dictionary<string, string> PropertyMappings { get; set; }

        public CustomContractResolver()
        {
            this.PropertyMappings = new Dictionary<string, string>
            {
                { "Persona", "IdPersona" },
                { "Nombre", "Nombre" },
                { "Rol", "Rol" }                
            };
        }

        protected override string ResolvePropertyName(string propertyName)
        {
            string resolvedName = null;
            // The lookup is case-sensitive, so a property named persona is not remapped.
            var resolved = this.PropertyMappings.TryGetValue(propertyName, out resolvedName);
            return (resolved) ? resolvedName : base.ResolvePropertyName(propertyName);
        }
    }
}
