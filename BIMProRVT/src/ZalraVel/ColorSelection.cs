/*
 * Holds one colour choice for an identifier: the colour, whether it applies to lines and surfaces,
 * transparency and selection state.
 */
using System.Drawing;

namespace ZalraVel
{
	public class ColorSelection
	{
		public string Identifier { get; set; }
		public Color ColorValue { get; set; }
		public bool ColorLines { get; set; }
		public bool ColorSurface { get; set; }
		public int Transparency { get; set; }
		public bool IsSelected { get; set; }
	}
}
