using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace ObroLix.DrawingAndProductivity.Views
{
	/// <summary>
	/// SpoolColorSetting view.
	/// </summary>
	internal class SpoolColorSettingView : INotifyPropertyChanged
	{
		/// <summary>
		/// SpoolColorSettingView: onChanged
		/// </summary>
		/// <param name="prop"></param>
		private void onChanged([CallerMemberName] string prop = "")
		{
			// The default name is the caller's, but the setters pass names explicitly so derived
			// properties refresh too.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		// Declare the event
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets the SpoolColorSetting of the view.
		/// </summary>
		internal SpoolColorSetting SpoolColorSetting { get; private set; }

		/// <summary>
		/// Gets or sets the SpoolId as string.
		/// </summary>
		public string SpoolId
		{
			get
			{
				// With no setting the row shows -1. Text that does not parse is also stored as -1.
				return (SpoolColorSetting == null) ? (-1).ToString() : SpoolColorSetting.SpoolId.ToString();
			}

			set
			{
				if (SpoolColorSetting == null)
				{
					return;
				}

				// No change is raised here, since the Spool column is read-only.
				if (int.TryParse(value, out int id))
				{
					SpoolColorSetting.SpoolId = id;
				}
				else
				{
					SpoolColorSetting.SpoolId = -1;
				}

			}
		}

		/// <summary>
		/// Gets or sets 'R' as string.
		/// </summary>
		public string R
		{
			get
			{
				return (SpoolColorSetting == null) ? "0" : SpoolColorSetting.R.ToString();
			}

			set
			{
				if (SpoolColorSetting == null)
				{
					return;
				}

				if (int.TryParse(value, out int r))
				{
					// Out-of-range input becomes 0 rather than being clamped, so "300" stores 0,
					// not 255. Text that does not parse also stores 0.
					if (r < 0 || r > 255)
					{
						r = 0;
					}
					SpoolColorSetting.R = r;
				}
				else
				{
					SpoolColorSetting.R = 0;
				}
				// HexCode and Brush are derived from R, G and B, so both must refresh whenever a
				// channel changes.
				onChanged("HexCode");
				onChanged("Brush");
				onChanged("R");
			}
		}

		/// <summary>
		/// Gets or sets 'G' as string.
		/// </summary>
		public string G
		{
			get
			{
				return (SpoolColorSetting == null) ? "0" : SpoolColorSetting.G.ToString();
			}

			set
			{
				if (SpoolColorSetting == null)
				{
					return;
				}

				if (int.TryParse(value, out int g))
				{
					if (g < 0 || g > 255)
					{
						g = 0;
					}
					SpoolColorSetting.G = g;
				}
				else
				{
					SpoolColorSetting.G = 0;
				}

				onChanged("HexCode");
				onChanged("Brush");
				onChanged("G");
			}
		}

		/// <summary>
		/// Gets or sets 'B' as string.
		/// </summary>
		public string B
		{
			get
			{
				return (SpoolColorSetting == null) ? "0" : SpoolColorSetting.B.ToString();
			}

			set
			{
				if (SpoolColorSetting == null)
				{
					return;
				}

				if (int.TryParse(value, out int b))
				{
					if (b < 0 || b > 255)
					{
						b = 0;
					}
					SpoolColorSetting.B = b;
				}
				else
				{
					SpoolColorSetting.B = 0;
				}

				onChanged("HexCode");
				onChanged("Brush");
				onChanged("B");
			}
		}

		/// <summary>
		/// Gets the color as HexCode string, read-only.
		/// </summary>
		public string HexCode
		{
			// Color.Name of a colour built from components is its ARGB value in hex, so R 255, G
			// 0, B 128 gives "ffff0080".
			get { return System.Drawing.Color.FromArgb(SpoolColorSetting.R, SpoolColorSetting.G, SpoolColorSetting.B).Name; }
		}

		/// <summary>
		/// Gets the brush defined by R, G, B string settings (similar to HexCode property), read-only.
		/// </summary>
		public Brush Brush
		{
			// The setters keep each channel within 0–255, so the byte casts do not wrap for values
			// entered here. Alpha 255 makes the swatch opaque. A new brush is built on each read.
			get { return new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)SpoolColorSetting.R, (byte)SpoolColorSetting.G, (byte)SpoolColorSetting.B)); }
		}

		/// <summary>
		/// Gets or sets the ColorLines flag.
		/// </summary>
		public bool ColorLines
		{
			get
			{
				return (SpoolColorSetting == null) ? false : SpoolColorSetting.ColorLines;
			}
			set
			{
				if (SpoolColorSetting == null)
				{
					return;
				}

				SpoolColorSetting.ColorLines = value;
				onChanged("ColorLines");
			}
		}

		/// <summary>
		/// Gets or sets the ColorSurfaces flag.
		/// </summary>
		public bool ColorSurfaces
		{
			get
			{
				return (SpoolColorSetting == null) ? false : SpoolColorSetting.ColorSurfaces;
			}

			set
			{
				if (SpoolColorSetting == null)
				{
					return;
				}

				SpoolColorSetting.ColorSurfaces = value;
				onChanged("ColorSurfaces");
			}
		}

		/// <summary>
		/// Gets or sets the SurfaceTransparencyPercent as string.
		/// </summary>
		public string SurfaceTransparencyPercent
		{
			get
			{
				return (SpoolColorSetting == null) ? (-1).ToString() : SpoolColorSetting.SurfaceTransparencyPercent.ToString();
			}

			set
			{
				if (SpoolColorSetting == null)
				{
					return;
				}

				// Any integer is stored as entered, with no range check. Text that does not parse
				// stores -1.
				if (int.TryParse(value, out int transparency))
				{
					SpoolColorSetting.SurfaceTransparencyPercent = transparency;
				}
				else
				{
					SpoolColorSetting.SurfaceTransparencyPercent = -1;
				}

				onChanged("SurfaceTransparencyPercent");
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SpoolColorSettingView"/> class.
		/// </summary>
		/// <param name="spoolColorSetting"></param>
		public SpoolColorSettingView(SpoolColorSetting spoolColorSetting)
		{
			SpoolColorSetting = spoolColorSetting;
		}
	}
}
