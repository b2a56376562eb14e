// Stands in for the Ascetic cropper (Ascetic.UI.ImageCropperView and its mask painters). Choosing
// the crop on screen is the person's part; here the crop is the largest centred area with the
// mask's proportions (MaskWidth:MaskHeight), which GetImageAsJpegAsync cuts from the photo and
// encodes as JPEG (StbImageSharp / StbImageWriteSharp).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;
using Xamarin.Forms;

namespace Ascetic.UI
{
    public enum EsquinasMascara { AllCorners }

    public abstract class MaskPainter
    {
        public double MaskWidth { get; set; } = 1;
        public double MaskHeight { get; set; } = 1;
    }

    public class CircleMaskPainter : MaskPainter { }

    public class RectangleMaskPainter : MaskPainter
    {
        public double CornerRadius { get; set; }
        public EsquinasMascara Corners { get; set; }
    }

    public class ImageCropperView : View
    {
        public static readonly BindableProperty PhotoSourceProperty =
            BindableProperty.Create(nameof(PhotoSource), typeof(ImageSource), typeof(ImageCropperView));

        public ImageSource PhotoSource { get => (ImageSource)GetValue(PhotoSourceProperty); set => SetValue(PhotoSourceProperty, value); }
        /// <summary>
        /// The border and dash settings are only stored here; the real view draws them around the
        /// crop mask.
        /// </summary>
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public bool IsDashed { get; set; }
        public double DashPatternStroke { get; set; }
        public double DashPatternSpace { get; set; }
        public MaskPainter MaskPainter { get; set; }

        public async Task<Stream> GetImageAsJpegAsync(int quality)
        {
            byte[] bytes;
            if (PhotoSource is FileImageSource archivo)
                bytes = File.ReadAllBytes(archivo.File);
            else if (PhotoSource is StreamImageSource flujo)
                using (var s = await flujo.Stream(CancellationToken.None))
                using (var m = new MemoryStream())
                {
                    await s.CopyToAsync(m);
                    bytes = m.ToArray();
                }
            else
                throw new NotSupportedException("PhotoSource debe ser un archivo o un flujo.");

            var img = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlue);
            double proporcion = MaskPainter == null ? (double)img.Width / img.Height : MaskPainter.MaskWidth / MaskPainter.MaskHeight;
            int ancho = Math.Min(img.Width, (int)Math.Round(img.Height * proporcion));
            int alto = Math.Min(img.Height, (int)Math.Round(ancho / proporcion));
            int x0 = (img.Width - ancho) / 2, y0 = (img.Height - alto) / 2;
            var recorte = new byte[ancho * alto * 3];
            for (int y = 0; y < alto; y++)
                Buffer.BlockCopy(img.Data, ((y0 + y) * img.Width + x0) * 3, recorte, y * ancho * 3, ancho * 3);

            var salida = new MemoryStream();
            new ImageWriter().WriteJpg(recorte, ancho, alto, StbImageWriteSharp.ColorComponents.RedGreenBlue, salida, quality);
            salida.Position = 0;
            return salida;
        }
    }
}
