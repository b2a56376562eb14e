/*
 * Holds process-wide static state shared between Android screens: a view, a person id, a flag, the
 * selected button and menu, and the chat home's conversation lists, one per category. Each value
 * starts as null, false or zero and keeps whatever was last assigned until it is overwritten.
 */
using Android.Views;
using ResourceAPI.Entidades;
using System.Collections.Generic;

namespace BrataLio.Droid
{
    public static class VariablesGlobalesAndroid
    {
        public static View _viewGlobales { get; set; }
        public static string _idPersonaGlobal { get; set; }
        public static bool _VieneDatosGlobal { get; set; }
        public static int botonseleccionado { get; set; }
        public static IMenu menuMaster { get; set; }

        #region Variables ChatHome
        public static List<Mobil_Conversacion> ConversacionRecientes { get; set; }
        public static List<Mobil_Conversacion> ConversacionGrupos { get; set; }
        public static List<Mobil_Conversacion> ConversacionTemas { get; set; }
        public static List<Mobil_Conversacion> ConversacionChats { get; set; }
        public static List<Mobil_Conversacion> ConversacionNotificacion { get; set; }
        #endregion
    }
}
