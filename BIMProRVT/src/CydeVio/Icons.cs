/*
 * Supplies icon font locations and single-character glyph strings for the UI. Font and
 * SFProFontPath build pack URIs from the resources assembly name that
 * BradeLiaProducts.ApplicationProduct reports. SFProFontName is a relative reference meant to be
 * resolved against SFProFontPath. Each glyph property returns one character from the Unicode
 * private use area, which shows as an icon only when drawn in the Font family. Every property is
 * computed on each read, and the class holds no state.
 */
using BradeLia.Common.Products;
using System.Drawing.Text;
using System.Runtime.CompilerServices;

namespace CydeVio
{
    /// <summary>
    /// Glyph strings for icon fonts. Each one only renders in the Font family given here.
    /// </summary>
    public class Icons
    {

        /// <summary>
        /// Because this is rebuilt on every read, the URI always follows the ResourcesAssemblyName
        /// that the current product reports. The text after # lists font families in order,
        /// separated by a comma.
        /// </summary>
        public static string Font
        {
            get
            {
                // The pack URI points into the resources assembly. Segoe MDL2 Assets is the
                // fallback when the embedded font is missing.
                return $"pack://application:,,,/{BradeLiaProducts.ApplicationProduct.ResourcesAssemblyName};component/Fonts/#Segoe Fluent Icons, Segoe MDL2 Assets";
            }
        }

        public static string SFProFontPath
        {
            get
            {

                return $"pack://application:,,,/{BradeLiaProducts.ApplicationProduct.ResourcesAssemblyName};component/";
            }
        }

        public static string SFProFontName
        {
            get
            {

                // Relative font path, resolved against SFProFontPath.
                return "./Fonts/#SF Pro";
            }
        }

        /// <summary>
        /// From here on, each property returns a one-character string. Private use code points have
        /// no standard meaning, so the glyph only shows as intended when the element's font is set
        /// to Font.
        /// </summary>
        public static string ResetView
        {
            get
            {
                return "\uec02".ToString();
            }
        }

        public static string ShowInModel
        {
            get
            {
                return "\ue890".ToString();
            }
        }

        public static string Filter
        {
            get
            {
                return "\ue71c".ToString();
            }
        }

        public static string ClearSelection
        {
            get
            {
                return "\ue8e6".ToString();
            }
        }

        public static string CollapseAll
        {
            get
            {
                return "\uf166".ToString();
            }
        }

        public static string Rename
        {
            get
            {
                return "\ue8ac".ToString();
            }
        }

        public static string SelectAll
        {
            get
            {
                return "\ueadf".ToString();
            }
        }

        public static string DashedArrowCircle
        {
            get
            {
                return "\ue9f3".ToString();
            }
        }

        public static string Search
        {
            get
            {
                return "\ue721".ToString();
            }
        }

        public static string CheckMark
        {
            get
            {
                return "\ue73e".ToString();
            }
        }

        public static string Warning
        {
            get
            {
                return "\ue7ba".ToString();
            }
        }

        public static string CompleteSolidCheckMark
        {
            get
            {
                // Same glyph as Success.
                return "\uec61".ToString();
            }
        }

        public static string StatusErrorFull
        {
            get
            {
                // Same glyph as Canceled.
                return "\ueb90".ToString();
            }
        }

        public static string Add
        {
            get
            {
                return "\ue948".ToString();
            }
        }

        /// <summary>
        /// The two stop glyphs use different code points, and nothing here links them, so callers
        /// choose the circle or rectangle shape by property name.
        /// </summary>
        public static string StopButtonCircle
        {
            get
            {
                return "\ue91f".ToString();
            }
        }

        public static string StopButtonRect
        {
            get
            {
                return "\ue73b".ToString();
            }
        }

        public static string Uploading
        {
            get
            {
                return "\ue895".ToString();
            }
        }

        public static string Success
        {
            get
            {
                return "\uec61".ToString();
            }
        }

        public static string Repload
        {
            get
            {
                return "\ue72c".ToString();
            }
        }

        public static string Canceled
        {
            get
            {
                return "\ueb90".ToString();
            }
        }

        /// <summary>
        /// Failed uses a different code point from Canceled and StatusErrorFull, so a failed state
        /// and a cancelled state are drawn differently.
        /// </summary>
        public static string Failed
        {
            get
            {
                return "\ue814".ToString();
            }
        }

        public static string InfoSolid
        {
            get
            {
                return "\uf167".ToString();
            }
        }

        public static string Delete
        {
            get
            {
                return "\ue74d".ToString();
            }
        }
    }
}
