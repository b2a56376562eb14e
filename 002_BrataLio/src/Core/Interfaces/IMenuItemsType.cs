/*
 * Declares one parameterless method, GetMenuItemsType, that returns an int.
 */
namespace BrataLio.Core.Interfaces
{
    public interface IMenuItemsType
    {
        int GetMenuItemsType();
    }
}
