// Archivo nuevo: BrataLio.Core.Utils, las utilerías que la app llama (faltaban en el árbol), escritas
// a partir de sus llamadas: archivos de cuentas y fotos en la carpeta de datos de la app, cadenas y
// listas, roles, conversiones a GeneralItem, permisos y la configuración BSE.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrataLio.Service;
using Newtonsoft.Json;
using Plugin.Connectivity;
using ResourceAPI.Entidades;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrataLio.Core
{
    public static class Utils
    {
        const string ArchivoDatosPrincipales = "DatosAplicacion.json";
        const string ArchivoDatosCuenta = "DatosCuenta.json";

        #region Archivos
        /// <summary>
        /// Carpeta de datos de la app: BRATALIO_DATOS si está puesta, si no "BrataLio" en los datos
        /// locales del usuario (la misma regla que las piezas sustitutas de los plugins).
        /// </summary>
        static string CarpetaDatos(string carpeta = null, string subcarpeta = null)
        {
            string c = Environment.GetEnvironmentVariable("BRATALIO_DATOS");
            if (string.IsNullOrEmpty(c))
                c = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BrataLio");
            return Path.Combine(c, carpeta ?? "", subcarpeta ?? "");
        }

        /// <summary>Ruta completa del archivo si existe; null si no.</summary>
        public static string ObtenRutaArchivoSync(string archivo, string carpeta)
        {
            string ruta = Path.Combine(CarpetaDatos(carpeta), archivo);
            return File.Exists(ruta) ? ruta : null;
        }

        public static async Task<bool> ExisteArchivo(string archivo, string carpeta) => ObtenRutaArchivoSync(archivo, carpeta) != null;

        /// <summary>Escribe Archivo.Data (base64) en carpeta[/subcarpeta]/Nombre; sin datos no escribe nada.</summary>
        public static void GuardarArchivoBinarioSync(Archivo archivo, string carpeta, string subcarpeta = null)
        {
            if (archivo == null || !NotNullorEmpty(archivo.Data))
                return;
            string destino = CarpetaDatos(carpeta, subcarpeta);
            Directory.CreateDirectory(destino);
            File.WriteAllBytes(Path.Combine(destino, archivo.Nombre), Convert.FromBase64String(archivo.Data));
        }

        public static Task GuardarArchivoBinario(Archivo archivo, string carpeta, string subcarpeta = null) =>
            Task.Run(() => GuardarArchivoBinarioSync(archivo, carpeta, subcarpeta));

        /// <summary>Descarga un archivo; null si no se pudo.</summary>
        public static async Task<byte[]> ObtenBytesDeArchivo(string url)
        {
            try
            {
                using (var cliente = new HttpClient())
                    return await cliente.GetByteArrayAsync(url);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Foto guardada de una persona del colegio ({colegio}/Personas/{id}.jpg); null si no hay.</summary>
        public static async Task<string> ObtenFoto(int id, string colegio) => ObtenRutaArchivoSync(id + ".jpg", Path.Combine(colegio ?? "", "Personas"));

        /// <summary>Guarda como Foto.jpg de la cuenta la foto de la persona de los datos actuales.</summary>
        public static void ObtenFoto(string cuenta)
        {
            var persona = VariablesGlobales.State?.DatosActuales?.Persona;
            if (persona != null && NotNullorEmpty(persona.Foto))
                GuardarArchivoBinarioSync(new Archivo() { Nombre = "Foto.jpg", Data = persona.Foto }, cuenta);
        }

        /// <summary>Guarda las cuentas (DatosAplicacion) como JSON; false si no hay datos.</summary>
        public static bool GuardaArchivoDatosPrincipalesSync(DatosAplicacion datos)
        {
            if (datos == null)
                return false;
            GuardaJson(datos, null, ArchivoDatosPrincipales);
            return true;
        }

        public static Task<bool> GuardaArchivoDatosPrincipales(DatosAplicacion datos) => Task.Run(() => GuardaArchivoDatosPrincipalesSync(datos));

        /// <summary>Lee las cuentas; sin archivo, unos datos vacíos con la lista de cuentas vacía (el login crea la primera).</summary>
        public static DatosAplicacion CargaArchivoDatosPrincipalesSync() => CargaJson<DatosAplicacion>(null, ArchivoDatosPrincipales) ?? new DatosAplicacion { CuentasRegistradas = new Dictionary<string, Cuenta>() };

        public static Task<DatosAplicacion> CargaArchivoDatosPrincipales() => Task.Run(() => CargaArchivoDatosPrincipalesSync());

        /// <summary>Guarda los datos descargados de una cuenta en su carpeta.</summary>
        public static void GuardaArchivoDatosCuentaSync(DatosCuentaVPT datos, string cuenta) => GuardaJson(datos, cuenta, ArchivoDatosCuenta);

        public static Task GuardaArchivoDatosCuenta(DatosCuentaVPT datos, string cuenta) => Task.Run(() => GuardaArchivoDatosCuentaSync(datos, cuenta));

        /// <summary>Datos guardados de una cuenta; null si no hay.</summary>
        public static Task<DatosCuentaVPT> CargaArchivoDatosCuenta(string cuenta) => Task.Run(() => CargaJson<DatosCuentaVPT>(cuenta, ArchivoDatosCuenta));

        /// <summary>Borra la carpeta de la cuenta y las de sus personas ("{cuenta}-{id}").</summary>
        public static async Task BorraDatosCuenta(string cuenta)
        {
            if (!NotNullorEmpty(cuenta) || !Directory.Exists(CarpetaDatos()))
                return;
            foreach (string dir in Directory.GetDirectories(CarpetaDatos()))
            {
                string nombre = Path.GetFileName(dir);
                if (nombre == cuenta || nombre.StartsWith(cuenta + "-"))
                    Directory.Delete(dir, true);
            }
        }

        static void GuardaJson(object datos, string carpeta, string archivo)
        {
            Directory.CreateDirectory(CarpetaDatos(carpeta));
            File.WriteAllText(Path.Combine(CarpetaDatos(carpeta), archivo), JsonConvert.SerializeObject(datos));
        }

        static T CargaJson<T>(string carpeta, string archivo) where T : class
        {
            string ruta = ObtenRutaArchivoSync(archivo, carpeta);
            return ruta == null ? null : JsonConvert.DeserializeObject<T>(File.ReadAllText(ruta));
        }
        #endregion

        #region Cadenas y listas
        public static bool NotNullorEmpty(string s) => !string.IsNullOrEmpty(s);

        /// <summary>Primera letra de cada palabra en mayúscula ("ana ruiz" -> "Ana Ruiz").</summary>
        public static string Core_UppercaseWords(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            char[] c = s.ToCharArray();
            for (int i = 0; i < c.Length; i++)
                if (i == 0 || char.IsWhiteSpace(c[i - 1]))
                    c[i] = char.ToUpper(c[i]);
            return new string(c);
        }

        public static async Task<bool> ListNotNullorEmpty<T>(List<T> lista) => lista != null && lista.Count > 0;

        public static async Task<bool> ObservableCollectionNotNullorEmpty<T>(ObservableCollection<T> lista) => lista != null && lista.Count > 0;

        public static async Task<bool> DictionaryNotNullorEmpty<TLlave, TValor>(Dictionary<TLlave, TValor> dic) => dic != null && dic.Count > 0;
        #endregion

        #region Roles
        /// <summary>True si la cuenta actual tiene el rol (por su Descripcion, p. ej. "Guardia de entrega").</summary>
        public static async Task<bool> TieneRol(string rol, DatosAplicacion datos)
        {
            if (datos?.CuentasRegistradas == null || datos.CuentaActual == null || !datos.CuentasRegistradas.TryGetValue(datos.CuentaActual, out Cuenta cuenta))
                return false;
            return cuenta.Roles != null && cuenta.Roles.Any(r => r.Descripcion == rol);
        }

        /// <summary>Nombre del rol por su Id de TipoUsuario (Cuestionario del tutor ya da el nombre: queda igual); "" si no se conoce.</summary>
        public static string ObtenNombreRol(string tipoUsuario)
        {
            switch (tipoUsuario)
            {
                case "10": return "Directivo";
                case "20": return "Docente";
                case "30": return "Guardia de entrega";
                case "50": return "Alumno";
                case "70": return "Padre de familia";
                case "100": return "Visitante";
                default: return tipoUsuario != null && !tipoUsuario.All(char.IsDigit) ? tipoUsuario : "";
            }
        }
        #endregion

        #region Conversiones a GeneralItem
        /// <summary>
        /// Personas del tutor (Texto1 nombre, Texto3 Id, Texto5 rol): pone en Texto2 la ruta de la foto
        /// de cada una (la de la cuenta para la persona de la cuenta), o "usuario.png".
        /// </summary>
        public static ObservableCollection<GeneralItem> ConvertListaToGeneralItem(ObservableCollection<GeneralItem> lista)
        {
            var res = new ObservableCollection<GeneralItem>();
            string cuenta = VariablesGlobales.State?.DatosGen?.CuentaActual;
            foreach (GeneralItem item in lista ?? new ObservableCollection<GeneralItem>())
            {
                string ruta = ObtenRutaArchivoSync("Foto.jpg", cuenta + "-" + item.Texto3);
                if (ruta == null && item.Texto3 == VariablesGlobales.State?.DatosActuales?.Persona?.Id)
                    ruta = ObtenRutaArchivoSync("Foto.jpg", cuenta);
                item.Texto2 = ruta ?? "usuario.png";
                res.Add(item);
            }
            return res;
        }

        /// <summary>Lo mismo para Mis datos.</summary>
        public static ObservableCollection<GeneralItem> ConvertListaMDToGeneralItem(ObservableCollection<GeneralItem> lista) => ConvertListaToGeneralItem(lista);

        /// <summary>Resultados de búsqueda: Texto1 "Paterno Materno Nombre", Texto3 Id (mismo orden que la lista).</summary>
        public static ObservableCollection<GeneralItem> ConvertListPersonasToObservableCollection(List<ResourceAPI.Entidades.Persona> personas)
        {
            var res = new ObservableCollection<GeneralItem>();
            foreach (var p in personas ?? new List<ResourceAPI.Entidades.Persona>())
                res.Add(new GeneralItem(Core_UppercaseWords((p.ApellidoPaterno + " " + p.ApellidoMaterno + " " + p.Nombre).ToLower()), "", p.Id));
            return res;
        }

        /// <summary>
        /// Alumnos por entregar (Salida de grupo): Texto1 Id del alumno, Texto2 nombre, Texto3 puerta
        /// de entrega, Texto4 el índice en la lista (la imagen de la fila lo lleva).
        /// </summary>
        public static ObservableCollection<GeneralItem> ConvertListAlumnosPEToObservableCollection(List<ProcesoEntrega> lista, List<Puerta> puertas)
        {
            var res = new ObservableCollection<GeneralItem>();
            for (int i = 0; i < (lista?.Count ?? 0); i++)
            {
                ProcesoEntrega pe = lista[i];
                string puerta = puertas?.FirstOrDefault(p => p.ID == Convert.ToString(pe.PuntoEntrega))?.Descripcion ?? "";
                res.Add(new GeneralItem(pe.Alumno.ToString(), Core_UppercaseWords((pe.AlumnoNombre ?? "").ToLower()), puerta, i.ToString(CultureInfo.InvariantCulture)));
            }
            return res;
        }

        /// <summary>
        /// Cuentas (Mis cuentas): Texto1 nombre, Texto2 colegio, Texto3 foto de la cuenta (o
        /// "cuentasusuario.png"), Texto4 la cuenta, Texto5 Id de la persona; mismo orden que la lista.
        /// </summary>
        internal static ObservableCollection<GeneralItem> CuentasAGeneralItem(List<CuentaItem> cuentas)
        {
            var res = new ObservableCollection<GeneralItem>();
            foreach (CuentaItem c in cuentas ?? new List<CuentaItem>())
                res.Add(new GeneralItem(c.Nombre, c.Colegio, ObtenRutaArchivoSync("Foto.jpg", c.Cuenta) ?? "cuentasusuario.png", c.Cuenta, c.IDPersona));
            return res;
        }
        #endregion

        #region Pantalla y recursos
        /// <summary>Muestra cada lista si tiene elementos, o su etiqueta de aviso si no.</summary>
        public static void MostrarComponentes(ListView lista1, Label aviso1, int cuantos1, ListView lista2, Label aviso2, int cuantos2)
        {
            lista1.IsVisible = cuantos1 > 0;
            aviso1.IsVisible = cuantos1 == 0;
            lista2.IsVisible = cuantos2 > 0;
            aviso2.IsVisible = cuantos2 == 0;
        }

        /// <summary>Recurso de la aplicación (App.xaml) por su clave; null si no existe.</summary>
        public static object GetResourceValue(string clave) =>
            Xamarin.Forms.Application.Current != null && Xamarin.Forms.Application.Current.Resources.TryGetValue(clave, out object valor) ? valor : null;
        #endregion

        #region Servicios
        public static async Task<bool> HayInternet() => CrossConnectivity.Current.IsConnected;

        /// <summary>Trae del servidor la configuración BSE del colegio de la cuenta a Configuracion.ConfiguracionBSE.</summary>
        public static async Task CargarConfiguracionBSE()
        {
            try
            {
                Token token = VariablesGlobales.State.DatosGen.TokenServer;
                var parametros = new Dictionary<string, object>() { { "Colegio", token.Payload.colegio } };
                RecipienteGenerico<ConfiguracionBSE> res = await ServidorRecursos.ObtenConfiguracionBSE(token, parametros);
                if (res.SinError)
                    Configuracion.ConfiguracionBSE = res.Data;
            }
            catch
            {
                // Sin token o sin red la configuración anterior se queda.
            }
        }

        /// <summary>Pide el permiso de cámara; con Avisar, dice si no se concedió.</summary>
        public static async Task SolicitarPermisoCamara(bool Avisar)
        {
            if (await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted && Avisar)
                UserDialogs.Instance.Toast("Se necesita el permiso de la cámara.");
        }

        public static async Task SolicitarPermisoAlmacenamiento() => await Permissions.RequestAsync<Permissions.StorageWrite>();
        #endregion
    }

    /// <summary>Las utilerías que también se llaman como métodos de extensión.</summary>
    public static class UtilsExtensiones
    {
        public static string Core_UppercaseWords(this string s) => Utils.Core_UppercaseWords(s);

        public static Task<bool> ListNotNullorEmpty<T>(this List<T> lista) => Utils.ListNotNullorEmpty(lista);

        public static ObservableCollection<GeneralItem> ConvertListaToGeneralItem(this ObservableCollection<GeneralItem> lista) => Utils.ConvertListaToGeneralItem(lista);

        /// <summary>El módulo no cambia las filas (solo hay lista de cuentas).</summary>
        public static ObservableCollection<GeneralItem> ConvertListCuentaItemsToObservableCollection(this List<CuentaItem> cuentas, TipoModulo modulo, MyAppForm estado) => Utils.CuentasAGeneralItem(cuentas);
    }
}
