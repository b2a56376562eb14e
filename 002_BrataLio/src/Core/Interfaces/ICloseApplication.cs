/*
 * Declares one parameterless void method, closeApplication, for implementers to supply.
 */
namespace BrataLio.Core.Interfaces
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
