/*
 * Declares two parameterless void methods, UnRegisterNotification and VolverARegistrar, for
 * implementers.
 */
namespace BrataLio.Core.Interfaces
{
    public interface Notificaciones
    {
        void UnRegisterNotification();
        void VolverARegistrar();
    }
}
