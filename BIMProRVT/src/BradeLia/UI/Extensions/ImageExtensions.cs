using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using BradeLia.Logging;

namespace BradeLia.UI.Extensions
{
    internal static class ImageExtensions
    {
        public static BitmapImage AsBitmapImage(this byte[] bytes)
        {
            var img = bytes.AsBitmap();
            using var stream = new MemoryStream();
            // PNG is used as the intermediate format so that transparency survives the round trip.
            img.Save(stream, ImageFormat.Png); // some images lose transparency when the format is Jpeg
            stream.Position = 0;
            var bmpImg = new BitmapImage();
            bmpImg.BeginInit();
            bmpImg.StreamSource = stream;
            // OnLoad reads the whole stream during EndInit, so the image stays usable after the
            // using block disposes the stream.
            bmpImg.CacheOption = BitmapCacheOption.OnLoad;
            bmpImg.EndInit();

            // Freezing makes the image usable from threads other than the one that created it.
            bmpImg.Freeze();
            return bmpImg;
        }

        /// <summary>
        /// The stream is left open for the lifetime of the Bitmap, since GDI+ may read from its source
        /// stream later.
        /// </summary>
        public static Bitmap AsBitmap(this byte[] bytes)
        {
            var stream = new MemoryStream(bytes);
            return new Bitmap(stream);
        }

        public static Bitmap AsBitmap(this System.Windows.Media.Imaging.BitmapSource bitmapSource)
        {
            if (bitmapSource.Format != System.Windows.Media.PixelFormats.Pbgra32)
                bitmapSource = new FormatConvertedBitmap(bitmapSource, System.Windows.Media.PixelFormats.Pbgra32, null, 0);
            int width = bitmapSource.PixelWidth;
            int height = bitmapSource.PixelHeight;
            // Bytes per pixel rounds up, so for 32 bpp and width 100 the stride is 100 * 4 = 400.
            int stride = width * ((bitmapSource.Format.BitsPerPixel + 7) / 8);
            IntPtr ptr = Marshal.AllocHGlobal(height * stride);
            bitmapSource.CopyPixels(new Int32Rect(0, 0, width, height), ptr, height * stride, stride);
            // The pixel format is fixed to 32bpp premultiplied ARGB whatever the source format is.
            // The pixels are copied into a Bitmap that owns its memory, so the unmanaged buffer is freed here.
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
            try
            {
                using (var source = new Bitmap(width, height, stride, PixelFormat.Format32bppPArgb, ptr))
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.CompositingMode = CompositingMode.SourceCopy;
                    g.DrawImageUnscaled(source, 0, 0);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bitmap;
        }
        public static byte[] AsBytes(this Bitmap bitmap)
        {
            var converter = new ImageConverter();
            return (byte[])(converter.ConvertTo(bitmap, typeof(byte[])));
        }

        public static string AsBase64(this byte[] bytes) => Convert.ToBase64String(bytes);
        
        /// <summary>
        /// Returns an empty array instead of throwing when the text is not valid Base64 or is null;
        /// the error is logged.
        /// </summary>
        public static byte[] AsBytes(this string base64String)
        {
            var nullBytes = new byte[0];
            try
            {
                return Convert.FromBase64String(base64String);
            }
            catch (FormatException e)
            {
                Log.Instance.Error(e);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }

            return nullBytes;
        }
    }
}
