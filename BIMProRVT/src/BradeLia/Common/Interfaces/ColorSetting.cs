/*
 * Settable IColorSetting data: RGB ints, line, surface and halftone flags, and a transparency
 * percent, all stored as assigned with no range checks.
 */
namespace BradeLia.Common.Interfaces
{
    internal class ColorSetting
        : IColorSetting
    {
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public bool ColorLines { get; set; }
        public bool ColorSurfaces { get; set; }
        public bool Halftone { get; set; }
        public int SurfaceTransparencyPercent { get; set; }
    }

}
