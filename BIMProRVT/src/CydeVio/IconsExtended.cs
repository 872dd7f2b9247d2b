/*
 * Supplies the font family string and the glyph strings that the UI uses for extra icons.
 */
using BradeLia.Common.Products;

namespace CydeVio
{
    public class IconsExtended
    {
        public static string Font
        {
            get
            {
                // A WPF pack URI to a font embedded in the product's resources assembly, followed
                // by Segoe MDL2 Assets as a fallback family for glyphs that font lacks.
                return $"pack://application:,,,/{BradeLiaProducts.ApplicationProduct.ResourcesAssemblyName};component/Fonts/#FluentSystemIcons-Regular, Segoe MDL2 Assets";
            }
        }

        public static string Glasses
        {
            get
            {
                return "\uEA9C".ToString();
            }
        }

        public static string Intersect
        {
            get
            {
                return "\uEA9D".ToString();
            }
        }

        public static string Union
        {
            get
            {
                return "\uEAA3".ToString();
            }
        }
    }
}
