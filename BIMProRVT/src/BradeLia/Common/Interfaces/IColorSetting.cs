/*
 * Colour override settings: RGB as ints, line and surface switches, halftone, and surface
 * transparency as a percent; no ranges are enforced here.
 */
namespace BradeLia.Common.Interfaces
{
    public interface IColorSetting
    {
        int R { get; set; }
        int G { get; set; }
        int B { get; set; }
        bool ColorLines { get; set; }
        bool ColorSurfaces { get; set; }
        bool Halftone { get; set; }
        int SurfaceTransparencyPercent { get; set; }
    }
}
