/*
 * Declares one parameterless void method, ShowMainPage, for implementers to supply.
 */
namespace BrataLio.Core.Interfaces
{
    public interface ILoginManager
    {
        void ShowMainPage();
    }
}
