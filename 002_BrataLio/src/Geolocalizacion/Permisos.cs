// Archivo nuevo (faltaba): el permiso de ubicación "siempre" que piden el inicio de sesión, Recoger y
// el aviso PopUpPermisoLoc.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;

namespace Geolocalizacion
{
    public static class Permisos
    {
        /// <summary>Si el permiso no está concedido, abre el aviso que explica su uso y lo pide (PopUpPermisoLoc).</summary>
        public static async Task CheckPermissionLocationAlways()
        {
            if (await Permissions.CheckStatusAsync<Permissions.LocationAlways>() != PermissionStatus.Granted)
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BrataLio.UI.PopUpPermisoLoc());
        }

        public static async Task AskForPermissionsLocationAlways() => await Permissions.RequestAsync<Permissions.LocationAlways>();

        /// <summary>Pide el permiso dado (solo se usa LocationAlways).</summary>
        public static async void AskForPermissions(Permission permiso)
        {
            if (permiso == Permission.LocationAlways)
                await AskForPermissionsLocationAlways();
        }
    }
}
