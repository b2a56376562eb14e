/*
 * Declares byte-array image resizing to a float width and height, plus reading a Size.
 */
using Xamarin.Forms;

namespace BrataLio.Core.Interfaces
{
    public interface IResizeImage
    {
        byte[] ResizeImage(byte[] imageData, float width, float height);
        Size ObtenerDimensiones(byte[] bytes);
    }
}
