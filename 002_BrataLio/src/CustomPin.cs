/*
 * Adds an identifier string and a URL string to the standard map pin.
 */
using Xamarin.Forms.Maps;

namespace BrataLio
{
    public class CustomPin : Pin
    {
        public string Id { get; set; }
        public string Url { get; set; }

        public CustomPin() : base()
        {

        }
    }
}
