// Stands in for Plugin.Permissions (Plugin.Permissions.Abstractions): the Permission value that 002
// passes to Geolocalizacion.Permisos and CrossPermissions.Current, which 003 only takes. Members
// with Android types (PermissionsImplementation.Current.OnRequestPermissionsResult) are in stubs/Android.
namespace Plugin.Permissions.Abstractions
{
    public enum Permission { LocationAlways }
    public interface IPermissions { }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        /// <summary>Aquí no hay permisos que pedir: la máquina concede todo.</summary>
        public static Abstractions.IPermissions Current { get; } = new Permisos();
        sealed class Permisos : Abstractions.IPermissions { }
    }
}
