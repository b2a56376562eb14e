using System;

namespace ResourceAPI.Entidades.Utils
{
    /// <summary>
    /// Único lugar donde se lee la variable de entorno BRATALIO_SERVIDOR. Si existe (por ejemplo
    /// http://127.0.0.1:5080), sustituye el esquema y el host de las direcciones escritas en el
    /// código (servidor de autorización y servidor de entregas) conservando su ruta; si no, la
    /// dirección queda como está.
    /// </summary>
    public static class DireccionServidor
    {
        public static string Resolver(string direccion)
        {
            string servidor = Environment.GetEnvironmentVariable("BRATALIO_SERVIDOR");
            if (string.IsNullOrEmpty(servidor))
            {
                return direccion;
            }
            return servidor.TrimEnd('/') + new Uri(direccion).AbsolutePath;
        }
    }
}
