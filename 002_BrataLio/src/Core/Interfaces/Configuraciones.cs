/*
 * Declares a contract pairing a bool-returning PedirPermiso with a void AbrirConfiguracion.
 */
namespace BrataLio.Core.Interfaces
{
    public interface Configuraciones
    {
        bool PedirPermiso();
        void AbrirConfiguracion();
    }
}
