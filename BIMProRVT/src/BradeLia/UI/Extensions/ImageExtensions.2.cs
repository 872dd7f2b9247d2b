using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace BradeLia.UI.Extensions
{
  internal static class ImageExtensions
  {
    /// <summary>
    /// Convert a byte array to a BitmapImage.
    /// </summary>
    /// <param name="bytes">The byte array to convert to a BitmapImage.</param>
    /// <returns>BitmapImage</returns>
    public static BitmapImage AsBitmapImage(this byte[] bytes)
    {
      // The bitmap decoded from the bytes is re-encoded as PNG so WPF can read it from a stream.
      var bitMap = bytes.AsBitmap();

      using var memoryStream = new MemoryStream();

      bitMap.Save(memoryStream, ImageFormat.Png);
      // Rewind after writing, or BitmapImage would read from the end of the stream and get no
      // data.
      memoryStream.Position = 0;
      var bitmapImage = new BitmapImage();
      bitmapImage.BeginInit();
      bitmapImage.StreamSource = memoryStream;
      // OnLoad reads the whole stream during EndInit, so the image still works after the using
      // block disposes the stream.
      bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
      bitmapImage.EndInit();
      // Freezing makes the image read-only so it can be used from threads other than the one that
      // created it.
      bitmapImage.Freeze();
      return bitmapImage;
    }

    /// <summary>
    /// Convert a byte array to a BitMap
    /// </summary>
    /// <param name="bytes">The byte array to convert to a BitMap.</param>
    /// <returns>BitMap</returns>
    public static System.Drawing.Bitmap AsBitmap(this byte[] bytes)
    {
      // The stream is left open for the bitmap's lifetime, since GDI+ may read from it later.
      System.Drawing.Bitmap bitMap = null;

      var memoryStream = new MemoryStream(bytes);

      bitMap = new System.Drawing.Bitmap(memoryStream);

      return bitMap;
    }

    /// <summary>
    /// Convert a BitmapSource to a Bitmap.
    /// </summary>
    /// <param name="bitmapSource">The BitmapSource to convert to a Bitmap.</param>
    /// <returns>Bitmap</returns>
    public static System.Drawing.Bitmap AsBitmap(this BitmapSource bitmapSource)
    {
      if (bitmapSource.Format != System.Windows.Media.PixelFormats.Pbgra32)
        bitmapSource = new FormatConvertedBitmap(bitmapSource, System.Windows.Media.PixelFormats.Pbgra32, null, 0);
      var width = bitmapSource.PixelWidth;
      var height = bitmapSource.PixelHeight;
      // Bytes per pixel rounds up to whole bytes, e.g. 32 bpp gives (32+7)/8 = 4, so a 100-pixel
      // row has a stride of 400.
      var stride = width * ((bitmapSource.Format.BitsPerPixel + 7) / 8);
      // The pixels are copied into a Bitmap that owns its memory, so this buffer is freed here.
      IntPtr ptr = Marshal.AllocHGlobal(height * stride);
      bitmapSource.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), ptr, height * stride, stride);
      // The pixel format is always 32bpp premultiplied ARGB, whatever the source format is.
      var bitMap = new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppPArgb);
      try
      {
        using var source = new System.Drawing.Bitmap(width, height, stride, PixelFormat.Format32bppPArgb, ptr);
        using var graphics = Graphics.FromImage(bitMap);
        graphics.CompositingMode = CompositingMode.SourceCopy;
        graphics.DrawImageUnscaled(source, 0, 0);
      }
      finally
      {
        Marshal.FreeHGlobal(ptr);
      }
      return bitMap;
    }

    /// <summary>
    /// Convert a Bitmap to a byte array.
    /// </summary>
    /// <param name="bitmap">The Bitmap to convert.</param>
    /// <returns>byte[]</returns>
    public static byte[] AsBytes(this System.Drawing.Bitmap bitmap)
    {
      ImageConverter converter = new ImageConverter();
      return (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
    }

    /// <summary>
    /// Convert a byte array to a base64 encoded string.
    /// </summary>
    /// <param name="bytes">The byte array to convert.</param>
    /// <returns>string</returns>
    public static string AsBase64(this byte[] bytes)
    {
      return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Convert the base64 encoded string to a byte array.
    /// </summary>
    /// <param name="base64String">The string to convert to a byte array.</param>
    /// <returns>byte[]</returns>
    public static byte[] AsBytes(this string base64String)
    {
      // An empty array is returned when the input cannot be decoded.
      byte[] bytes = new byte[0];

      try
      {
        bytes = Convert.FromBase64String(base64String);
      }
      catch (FormatException ex)
      {
        // Invalid Base64 is logged here rather than thrown.
        Logging.Log.Instance.Error(ex);
      }
      catch (Exception ex)
      {
        // Any other failure, such as null input, is also logged and yields an empty array.
        Logging.Log.Instance.Error(ex);
      }
      return bytes;
    }
  }
}
