/*
 * Supplies the fixed dimensions of one anchor model to the shared AnchorBuilder geometry code.
 * That code reads these overrides to lay out the stopper plate, the body cylinder, the screw and
 * the screw stopper. The class is exported through MEF as an IAnchorBuilder, and its base
 * constructor binds AnchorModel to the first Anchor07544 held by AnchorManager. Several getters
 * return another getter instead of a literal, so adjoining sections share one diameter.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Anchors;
using DirectShapeControl.Model.Anchors.Management;

namespace DirectShapeControl.Geometry.Anchors {
	/// <summary>
	/// Anclaje 07544
	/// </summary>
	[Export(typeof(IAnchorBuilder))]
	class Anchor07544Builder : AnchorBuilder<Anchor07544> {

		#region Anchor heights, diameters & distances

		/// <summary>
		/// These lengths are added to the model offset, which is read in decimal feet, so they use
		/// the same unit. Base, body and both headers sum to full_body_height: 0.0052083 +
		/// 0.2552083 + 0.0104167 + 0.015625 = 0.2864583.
		/// </summary>
		protected override double base_height {
			get {
				return 0.0052083333333333333333333d;
			}
		}

		protected override double base_start_diameter {
			get {
				return 0.057291666666666666666667d;
			}
		}

		protected override double base_end_diameter {
			get {
				return 0.067708333333333333333333d;
			}
		}

		protected override double body_height {
			get {
				return 0.25520833333333333333333d;
			}
		}

		protected override double body_diameter {
			get {
				return base_end_diameter;
			}
		}

		protected override double body_header1_height {
			get {
				return 0.010416666666666666666667d;
			}
		}

		protected override double body_header1_start_diameter {
			get {
				return body_diameter;
			}
		}

		protected override double body_header1_end_diameter {
			get {
				return 0.072916666666666666666667d;
			}
		}

		protected override double body_header2_height {
			get {
				return 0.015625d;
			}
		}

		protected override double body_header2_start_diameter {
			get {
				return body_header1_end_diameter;
			}
		}

		protected override double body_header2_end_diameter {
			get {
				return 0.088541666666666666666667d;
			}
		}

		protected override double stopper_height {
			get {
				return 0.005208333333333333333333d;
			}
		}

		protected override double stopper_diameter {
			get {
				return 0.125d;
			}
		}

		/// <summary>
		/// Together with screw_header_height this gives the screw cylinder length drawn by
		/// CreateGeometry: 0.1510417 + 0.0052083 = 0.15625.
		/// </summary>
		protected override double screw_height {
			get {
				return 0.15104166666666666666667d;
			}
		}

		protected override double screw_diameter {
			get {
				return 0.057291666666666666666667d;
			}
		}

		protected override double screw_header_height {
			get {
				return 0.0052083333333333333333333d;
			}
		}

		protected override double screw_header_start_diameter {
			get {
				return screw_diameter;
			}
		}

		protected override double screw_header_end_diameter {
			get {
				return 0.067708333333333333333333d;
			}
		}

		protected override double screw_stopper_height {
			get {
				return 0.010416666666666666666667d;
			}
		}

		#endregion

		#region Stopper dimensions

		/// <summary>
		/// stopper_width1 and stopper_side1 run along X, and width2 and side2 run along Y. The
		/// corner arcs use the larger half-difference of each pair, here (0.1197917 - 0.0416667) /
		/// 2 = 0.0390625 from the Y pair.
		/// </summary>
		protected override double stopper_width1 {
			get {
				return 0.125d;
			}
		}

		protected override double stopper_width2 {
			get {
				return 0.11979166666666666666667d;
			}
		}

		protected override double stopper_side1 {
			get {
				return 0.052083333333333333333333d;
			}
		}

		protected override double stopper_side2 {
			get {
				return 0.041666666666666666666667d;
			}
		}

		#endregion

		#region Screw stopper dimensions

		/// <summary>
		/// Each width is applied as a half-width on both sides of the profile's Y axis. The outline
		/// steps from max 0.125 near the X axis, to middle 0.0833333, to lower 0.0416667 farthest
		/// out in Y.
		/// </summary>
		protected override double screw_stopper_lower_width {
			get {
				return 0.041666666666666666666667d;
			}
		}

		protected override double screw_stopper_lower_middle_distance {
			get {
				return 0.010416666666666666666667d;
			}
		}

		protected override double screw_stopper_middle_width {
			get {
				return 0.083333333333333333333333d;
			}
		}

		protected override double screw_stopper_middle_max_distance {
			get {
				return 0.036458333333333333333333d;
			}
		}

		protected override double screw_stopper_max_width {
			get {
				return 0.125d;
			}
		}

		protected override double screw_stopper_max_max_distance {
			get {
				return 0.026041666666666666666667d;
			}
		}

		#endregion

	}
}
