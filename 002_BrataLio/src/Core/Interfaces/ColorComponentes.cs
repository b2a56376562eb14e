/*
 * Declares one void method taking a MyAppForm and a bool flag.
 */
namespace BrataLio.Core.Interfaces
{
    public interface ColorComponentes
    {
        void CambiarColorComponentes(MyAppForm State, bool DeLogin);
    }
}
