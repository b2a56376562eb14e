/*
 * Markup extension for XAML that loads its Source as an embedded resource from the assembly
 * containing ImageResource; a null Source yields null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrataLio.Service
{
    [ContentProperty(nameof(Source))]
    public class ImageResource : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }
            return ImageSource.FromResource(Source, typeof(ImageResource));
        }
    }
}
