/*
 * Supplies WPF pack URIs for icon and text fonts in the resources assembly named by the
 * application product, plus glyph code points used as icon text. Glyphs in Icons are meant to be
 * shown with Icons.Font, and those in IconsExtended with IconsExtended.Font. Every member is a
 * static getter that builds or returns its string on each read, so no state is kept.
 */
using BradeLia.Common.Products;

namespace CydeVio
{
    public class Icons
    {
        /// <summary>
        /// The part after # names the font family inside the resources assembly, and the family
        /// after the comma is the fallback WPF uses for glyphs the first font lacks.
        /// </summary>
        public static string Font => $"pack://application:,,,/{BradeLiaProducts.ApplicationProduct.ResourcesAssemblyName};component/Fonts/#Segoe Fluent Icons, Segoe MDL2 Assets";
        /// <summary>
        /// This is kept apart from SFProFontName so the two can be passed as a base URI and a
        /// relative family name, the pair WPF's FontFamily(Uri, string) constructor accepts.
        /// </summary>
        public static string SFProFontPath => $"pack://application:,,,/{BradeLiaProducts.ApplicationProduct.ResourcesAssemblyName};component/";
        public static string SFProFontName => "./Fonts/#SF Pro";

        public static string ResetView => "";//resetViewIcon.png
        public static string ShowInModel => "\uE890"; //hightlighteyeicon.png
        public static string Filter => "\uE71C"; //filtericon.png
        public static string ClearSelection => "\uE8E6"; //cancelicon.png
        public static string CollapseAll => "\uF166"; //collapseallicon.png
        public static string Rename => "\uE8AC"; //editicon.png
        public static string SelectAll => "\uEADF"; //hamburgericon.png
        public static string DashedArrowCircle => "\uE9F3";
        public static string Search => "\uE721"; //SearchIcon.png
        public static string CheckMark => "\uE73E"; //CheckMarkIcon.png
        public static string Warning => "\uE7BA"; //WarningIcon.png
        public static string CompleteSolidCheckMark => "\uEC61";
        public static string StatusErrorFull => "\uEB90";
        public static string Add => "\uE948"; //AddIcon.png
        public static string StopButtonCircle => "\uE91F"; //StopButtonCircle.png
        public static string StopButtonRect => "\uE73B"; //StopButtonRect.png
        public static string Uploading => "\uE895"; //uploadingicon.png
        /// <summary>
        /// Success returns the same code point as CompleteSolidCheckMark, and Canceled the same as
        /// StatusErrorFull, so each pair shows the same glyph.
        /// </summary>
        public static string Success => "\uEC61"; //successicon.png
        public static string Repload => "\uE72C"; //retryicon.png
        public static string Canceled => "\uEB90"; //canceledicon.png
        public static string Failed => "\uE814"; //retryicon.png
        public static string InfoSolid => "\uF167"; //infosoliditicon.png
        public static string Delete => "\uE74D"; //deleteicon.png
    }

    public class IconsExtended
    {
        /// <summary>
        /// These code points belong to the FluentSystemIcons-Regular font, so they need this Font
        /// rather than Icons.Font to show as intended.
        /// </summary>
        public static string Font => $"pack://application:,,,/{BradeLiaProducts.ApplicationProduct.ResourcesAssemblyName};component/Fonts/#FluentSystemIcons-Regular, Segoe MDL2 Assets";
        public static string Glasses => "\uEA9C";
        public static string Intersect => "\uEA9D";
        public static string Union => "\uEAA3";
    }
}
