/*
 * Declares a public class whose only member is an empty parameterless constructor.
 */
using Xamarin.Forms;

namespace BrataLio.Infrastructure
{
    public class InstanceLocator
    {
        public InstanceLocator()
        {
        }
    }
}
