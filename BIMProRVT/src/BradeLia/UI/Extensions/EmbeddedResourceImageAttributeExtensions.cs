/*
 * Turns an enum value into its preview image: it reads the value's EmbeddedResourceImageAttribute
 * and decodes the resource named there into a WPF ImageSource.
 */
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Windows.Media;

namespace BradeLia.UI.Extensions
{

    internal static class EmbeddedResourceImageAttributeExtensions
    {
        public static ImageSource GetPreviewImage<T>(this T e) where T : IConvertible =>
            e.GetAttribute<EmbeddedResourceImageAttribute, ImageSource>(x => EmbeddedResource.GetResourceByName(x.PreviewImagePath).BitmapImage);
    }
}
