/*
 * Plain mutable implementation of IColorSetting: three integer components, line, surface and
 * halftone flags, and a transparency percent, with no range checks on any setter.
 */
namespace BradeLia.Common.Interfaces
{
#pragma warning disable 1591

  internal class ColorSetting : IColorSetting
  {
    public int R { get; set; }

    public int G { get; set; }

    public int B { get; set; }

    public bool ColorLines { get; set; }

    public bool ColorSurfaces { get; set; }

    public bool Halftone { get; set; }

    public int SurfaceTransparencyPercent { get; set; }
  }

#pragma warning restore 1591
}
