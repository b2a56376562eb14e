/*
 * Declares a contract with one parameterless void method, Cerrar, for implementers.
 */
namespace BrataLio.Core.Interfaces
{
    public interface CerrarApp
    {
        void Cerrar();
    }
}
