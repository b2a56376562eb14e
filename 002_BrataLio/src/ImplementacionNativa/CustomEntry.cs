/*
 * Subclasses Xamarin.Forms Entry with an empty constructor, adding no members beyond the base.
 */
using Xamarin.Forms;

namespace BrataLio.ImplementacionNativa
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}
