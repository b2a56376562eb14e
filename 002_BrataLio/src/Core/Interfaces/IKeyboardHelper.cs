/*
 * Declares one parameterless void method, HideKeyboard, for implementers to supply.
 */
namespace BrataLio.Core.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
