/*
 * Declares Llamar, which takes a number as a string and returns bool.
 */
namespace BrataLio.Core.Interfaces
{
    public interface IMarcadorTel
    {
        bool Llamar(string numero);
    }
}
