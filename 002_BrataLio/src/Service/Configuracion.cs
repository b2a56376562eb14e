/*
 * Exposes app preferences as static properties stored through the Plugin.Settings store, so values
 * survive restarts and every caller sees the same value. Each getter reads its key and falls back
 * to a default when nothing is stored, and each setter writes straight back with AddOrUpdateValue.
 * NavigationService reads and writes PaginaAnteriorEscogida to decide whether a page must be
 * pushed again. ConfiguracionBSE is the exception: an ordinary static property held only in
 * memory.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using ResourceAPI.Entidades;

namespace BrataLio.Service
{
    public class Configuracion
    {
        #region Setting Constants
        /// <summary>
        /// Key strings are the stored identity of each value; renaming one makes existing installs
        /// fall back to the default because the old entry is no longer read.
        /// </summary>
        private const string TokenKey = "token_key";
        private const string PuertasKey = "puerta_key";
        private const string NombrePuertasKey = "name_puerta_key";
        private const string posPuertasKey = "pos_puerta_key";
        private const string PaginaAnteriorKey = "paginaAnterior_key";
        //---- keys para idioma
        private const string DisplayLanguageKey = "display_language_key";
        private const string DisplayRegionKey = "display_region_key";
        private const string SelectionLanguageKey = "selection_language_key";
        private const string TipoTermometroKey = "TipoTermometro_key";
        private const string TDManualKey = "TDManual_Key";
        private const string TDSensorKey = "TDSensor_key";

        #endregion

        #region Setting Values
        private static readonly string TokenDefault = "";
        /// <summary>
        /// Stored as display text rather than a number, so QRsegundos returns this exact string
        /// until it is changed.
        /// </summary>
        private static readonly string QrSegundosDefault = "2 segundos";
        /// <summary>
        /// Also the default for NombrePuertaEscogida, so both door getters return null until a
        /// value has been saved.
        /// </summary>
        private static readonly string PuertasDefault = null;
        private static readonly string PaginaAnteriorDefault = null;
        private static readonly int posPuertasDefault = 0;
        private static readonly string DisplayLanguageDefault =  null;
        /// <summary>
        /// Region falls back to "MX" while the display language default is null, so a fresh install
        /// has a region but no language.
        /// </summary>
        private static readonly string DisplayRegionDefault = "MX";
        private static readonly int SelectionLanguageDefault = 0;
        private static readonly int TipoTermometroDefault = 0;
        private static readonly bool TDManualDefault = false;
        private static readonly bool TDSensorDefault = false;
        #endregion

        #region Parametros de acceso a Web Service

        public static string Token
        {
            get => AppSettings.GetValueOrDefault(TokenKey, TokenDefault);
            set => AppSettings.AddOrUpdateValue(TokenKey, value);
        }

        public static bool TDManual
        {
            get => AppSettings.GetValueOrDefault(TDManualKey, TDManualDefault);
            set => AppSettings.AddOrUpdateValue(TDManualKey, value);
        }

        public static bool TDSensor
        {
            get => AppSettings.GetValueOrDefault(TDSensorKey, TDSensorDefault);
            set => AppSettings.AddOrUpdateValue(TDSensorKey, value);
        }

        #endregion

        #region Configuraciones Generales De La App
        public static bool RecPorNombre
        {
            // This and the other general settings use inline key literals instead of the constants
            // above, so reads and writes must repeat the same literal.
            get => AppSettings.GetValueOrDefault("RecNombre_Key", false);
            set => AppSettings.AddOrUpdateValue("RecNombre_Key", value);
        }

        public static int Camara
        {
            get => AppSettings.GetValueOrDefault("CamaraK", 0);
            set => AppSettings.AddOrUpdateValue("CamaraK", value);
        }

        public static string QRsegundos
        {
            get => AppSettings.GetValueOrDefault("qrSegundos", QrSegundosDefault);
            set => AppSettings.AddOrUpdateValue("qrSegundos", value);
        }

        public static bool ReadHardQr
        {
            get => AppSettings.GetValueOrDefault("RecReadHardQr_Key", false);
            set => AppSettings.AddOrUpdateValue("RecReadHardQr_Key", value);
        }
        #endregion


        #region Puerta Escogida que es temporal
        /// <summary>
        /// Resolved on every access, so each property goes to the current settings instance rather
        /// than a cached one.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;


        public static string PuertaEscogidaID
        {
            get => AppSettings.GetValueOrDefault(PuertasKey, PuertasDefault);
            set => AppSettings.AddOrUpdateValue(PuertasKey, value);
        }
        public static string NombrePuertaEscogida
        {
            get => AppSettings.GetValueOrDefault(NombrePuertasKey, PuertasDefault);
            set => AppSettings.AddOrUpdateValue(NombrePuertasKey, value);
        }
        public static int  PosPuertaEscogida
        {
            // Returns 0 until set, so an unset position reads the same as the first position.
            get => AppSettings.GetValueOrDefault(posPuertasKey, posPuertasDefault);
            set => AppSettings.AddOrUpdateValue(posPuertasKey, value);
        }
        #endregion


        #region Idioma
        public static string DisplayLanguage
        {
            get => AppSettings.GetValueOrDefault(DisplayLanguageKey, DisplayLanguageDefault);
            set => AppSettings.AddOrUpdateValue(DisplayLanguageKey, value);
        }

        public static string DisplayRegion
        {
            get => AppSettings.GetValueOrDefault(DisplayRegionKey, DisplayRegionDefault);
            set => AppSettings.AddOrUpdateValue(DisplayRegionKey, value);
        }

        public static int SelectionLanguage
        {
            get => AppSettings.GetValueOrDefault(SelectionLanguageKey, SelectionLanguageDefault);
            set => AppSettings.AddOrUpdateValue(SelectionLanguageKey, value);
        }
        #endregion

        #region PaginaAnterior
        public static string PaginaAnteriorEscogida
        {
            // NavigationService compares this with the requested page name; on platforms other
            // than Android a match skips pushing the same page again.
            get => AppSettings.GetValueOrDefault(PaginaAnteriorKey, PaginaAnteriorDefault);
            set => AppSettings.AddOrUpdateValue(PaginaAnteriorKey, value);
        }
        #endregion

        #region TipoTermometro
        public static int TipoTermometro
        {
            get => AppSettings.GetValueOrDefault(TipoTermometroKey, TipoTermometroDefault);
            set => AppSettings.AddOrUpdateValue(TipoTermometroKey, value);
        }
        /// <summary>
        /// Not backed by settings: it is null on each launch until something assigns it.
        /// </summary>
        public static ConfiguracionBSE ConfiguracionBSE { get; set; }
        #endregion
    }
}
