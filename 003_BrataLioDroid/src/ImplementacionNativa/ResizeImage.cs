/*
 * Android implementation of IResizeImage that works on encoded image bytes. One method reads only
 * the image's dimensions. The other decodes the full bitmap, scales it so its longer side matches
 * the requested bound while keeping the aspect ratio, and re-encodes it as JPEG at quality 100.
 * The native bitmaps are recycled and disposed in a finally block after encoding.
 */
using System.IO;
using Android.Graphics;
using BrataLio.Core.Interfaces;

namespace BrataLio.Droid.ImplementacionNativa
{
    public class ResizeImage : IResizeImage
    {

        public Xamarin.Forms.Size ObtenerDimensiones(byte[] bytes)
        {
            // InJustDecodeBounds makes the decoder read only the header to fill OutWidth and
            // OutHeight, without allocating pixels.
            using (BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true })
            {
                BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);

                return new Xamarin.Forms.Size(options.OutWidth, options.OutHeight);
            }
        }
        byte[] IResizeImage.ResizeImage(byte[] imageData, float width, float height)
        {
            // Estamos creando Bitmap desde los bytes

            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);

            float newHeight = 0;
            float newWidth = 0;

            int originalHeight = originalImage.Height;
            int originalWidth = originalImage.Width;

            // calcylar la Altura y Ancho proporcional a la imagen original

            if (originalHeight > originalWidth)
            {
                // Portrait images fix the height, so 3000x4000 with a height of 1000 gives a ratio
                // of 4 and a width of 750.
                newHeight = height;
                float ratio = originalHeight / height;
                newWidth = originalWidth / ratio;
            }
            else
            {
                // Landscape and square images take this branch, so 4000x3000 with a width of 1000
                // gives a ratio of 4 and a height of 750.
                newWidth = width;
                float ratio = originalWidth / width;
                newHeight = originalHeight / ratio;
            }

            // The casts truncate fractional sizes toward zero.
            Bitmap resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)newWidth, (int)newHeight, false);


            //Codificar bitmap  a bytes   

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {

                    resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                    return ms.ToArray();
                }
            }
            finally
            {
                // The original is released separately only when the scaled bitmap is a different
                // object, so the same bitmap is never recycled twice.
                if (!resizedImage.Equals(originalImage))
                {
                    originalImage.Recycle();
                    originalImage.Dispose();
                }
                resizedImage.Recycle();
                resizedImage.Dispose();
            }



        }
    }
}
