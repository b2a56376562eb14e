/*
 * Declares one parameterless void method, INotificacion, for implementers to supply.
 */
namespace BrataLio.Core.Interfaces
{
    public interface INotificationManager
    {
        void INotificacion();
    }
}
