/*
 * Declares IniGPS, which takes an integer mode and returns a bool.
 */
namespace BrataLio.Core.Interfaces
{
    public interface IActivarGPS
    {
        bool IniGPS(int Modo);
    }
}
