/*
 * Holds one colour choice keyed by Identifier: red, green and blue values, flags for colouring
 * lines or surfaces and halftone, a surface transparency percentage, and a selection flag.
 */
using BradeLia.Common.Interfaces;
using System.ComponentModel.Design;

namespace EvteRex.DataModels.Colors
{
	public class ColorSelectionSetting : IColorSetting
	{
		public bool IsSelected { get; set; }
		public string Identifier { get; set; }
		public int R { get; set; }
		public int G { get; set; }
		public int B { get; set; }
		public bool ColorLines { get; set; }
		public bool ColorSurfaces { get; set; }
		public bool Halftone { get; set; }
		public int SurfaceTransparencyPercent { get; set; }

	}
}
