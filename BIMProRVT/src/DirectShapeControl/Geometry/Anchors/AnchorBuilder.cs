/*
 * Turns a set of anchor dimensions into Revit geometry. The generic subclass binds an anchor model
 * by type, each concrete builder overrides the abstract lengths, and CreateGeometry assembles the
 * solids and one axis line from them. All parts are laid out in a local frame along its Z axis and
 * then moved by the caller's Transform. Material and line style come from GraphicStylesUtils by
 * the model's color code, so Document must be set before CreateGeometry runs;
 * AnchorBuilderManager.GetInstance sets it on each builder it holds.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Anchors.GraphicStyles;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Anchors;
using DirectShapeControl.Model.Anchors.Management;

namespace DirectShapeControl.Geometry.Anchors {

	/// <summary>
	/// Abstract Anchor Builder.
	/// </summary>
	abstract class AnchorBuilder<T> : AnchorBuilder where T : Anchor {
		#region Public Properties

		/// <summary>
		/// Anchor properties of instancied builder.
		/// </summary>
		public override Anchor AnchorModel {
			get;
		}

		#endregion

		#region Constructor

		public AnchorBuilder ()
			: base () {

			// Takes the first anchor of type T from the shared AnchorManager list. If none is
			// registered, AnchorModel stays null and every member reading it throws.
			AnchorModel = AnchorManager.GetInstance ().Anchors.FirstOrDefault (a => a is T);
		}

		#endregion
	}

	/// <summary>
	/// Abstract Anchor Builder.
	/// </summary>
	abstract class AnchorBuilder : IAnchorBuilder {

		#region Public Properties

		/// <summary>
		/// Anchor properties of instancied builder.
		/// </summary>
		public abstract Anchor AnchorModel {
			get;
		}

		/// <summary>
		/// Revit document in which the geometry will be drawn.
		/// </summary>
		public Document Document {
			get;
			// Reassigned on each AnchorBuilderManager.GetInstance call, so a builder draws into
			// the document passed most recently.
			internal set;
		}

		#endregion

		#region Protected Properties

		#region Heights & Diameters, Distances

		protected abstract double base_height { get; }

		protected abstract double base_start_diameter { get; }

		protected abstract double base_end_diameter { get; }

		protected abstract double body_height { get; }

		protected abstract double body_diameter { get; }

		protected abstract double body_header1_height { get; }

		protected abstract double body_header1_start_diameter { get; }

		protected abstract double body_header1_end_diameter { get; }

		protected abstract double body_header2_height { get; }

		protected abstract double body_header2_start_diameter { get; }

		protected abstract double body_header2_end_diameter { get; }

		protected abstract double stopper_height { get; }

		protected abstract double stopper_diameter { get; }

		protected abstract double screw_height { get; }

		protected abstract double screw_diameter { get; }

		protected abstract double screw_header_height { get; }

		protected abstract double screw_header_start_diameter { get; }

		protected abstract double screw_header_end_diameter { get; }

		protected abstract double screw_stopper_height { get; }

		protected double base_offset {
			get {
				return AnchorModel.Offset[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
			}
		}

		protected double full_body_height {
			get {
				return
					base_height
					+ body_height
					+ body_header1_height
					+ body_header2_height;
			}
		}

		#endregion

		#region Stopper dimensions

		protected abstract double stopper_width1 { get; }

		protected abstract double stopper_width2 { get; }

		protected abstract double stopper_side1 { get; }

		protected abstract double stopper_side2 { get; }

		#endregion

		#region Screw stopper dimensions

		protected abstract double screw_stopper_lower_width { get; }

		protected abstract double screw_stopper_lower_middle_distance { get; }

		protected abstract double screw_stopper_middle_width { get; }

		protected abstract double screw_stopper_middle_max_distance { get; }

		protected abstract double screw_stopper_max_width { get; }

		protected abstract double screw_stopper_max_max_distance { get; }

		#endregion

		#endregion

		#region Public Methods

		/// <returns>Offset of an anchor geometry.</returns>
		public double GetOffset () {
			// Distance along Z from the center passed to CreateGeometry down to the bottom of the
			// body cylinder it draws, for example 0.2864583 + offset for Anchor07544.
			return full_body_height + base_offset;
		}

		/// <returns>New anchor geometry created by diameter, center and transform.</returns>
		public virtual IList<GeometryObject> CreateGeometry (Transform transform, XYZ center, double diameter) {
			AnchorModel.ThrowIfDiameterIsNotValid (diameter);

			// On the first use of a color code, these lookups may create the material or the Lines
			// subcategory in the document before caching their ids.
			var solidOptions = new SolidOptions (GraphicStylesUtils.GetMaterialForAnchorByColorCode (Document, AnchorModel.ColorCode),
				GraphicStylesUtils.GetGraphicStyleForAnchorByColorCode (Document, AnchorModel.ColorCode));

			var geometry = new List<GeometryObject> ();

			var geometry_height =
				base_height
				+ body_height
				+ body_header1_height
				+ body_header2_height;

			var offset = AnchorModel.Offset[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
			// Shifts the whole anchor down local Z by the model offset. The stopper is extruded
			// upward from this point, and the body hangs below it.
			var offsetCenter = center - XYZ.BasisZ.Multiply (offset);

			geometry.Add (createStopperGeometry (transform, offsetCenter));

			// The body cylinder runs from this point up to offsetCenter, which for Anchor07544 is
			// 0.2864583 long.
			var bodyCenter = offsetCenter - XYZ.BasisZ.Multiply (geometry_height);

			geometry.Add (GeometryUtils.CreateCylinder (bodyCenter, XYZ.BasisZ,
				geometry_height, body_diameter / 2, transform, solidOptions));

			var screw_geonetry_height =
				screw_height
				+ screw_header_height;

			var screwGeneratingLineStart = offsetCenter + XYZ.BasisZ.Multiply (stopper_height);

			// The screw starts on top of the stopper plate. It gets null options, so unlike the
			// body it carries no material or style from this builder.
			geometry.Add (GeometryUtils.CreateCylinder (screwGeneratingLineStart, XYZ.BasisZ,
				screw_geonetry_height, screw_diameter / 2, transform, null));

			var screwStopperCenter = screwGeneratingLineStart
				+ XYZ.BasisZ.Multiply (screw_geonetry_height);

			geometry.Add (createScrewStopperGeometry (transform, screwStopperCenter));

			// Length of the axis line from the body bottom to the top of the screw stopper,
			// measured in local coordinates before transforming. For Anchor07544: 0.0052083 +
			// 0.15625 + 0.2864583 + 0.0104167 = 0.4583333.
			var screwStopperConnector = screwStopperCenter.Z - bodyCenter.Z + screw_stopper_height;

			geometry.Add (Line
					.CreateBound (bodyCenter, bodyCenter + XYZ.BasisZ.Multiply (screwStopperConnector))
					.CreateTransformed (transform));

			return geometry;
		}

		#endregion

		#region Private & Protected Methods

		/// <summary>
		/// Builds a twelve-sided outline symmetric about both axes through center. Three X
		/// half-widths (max, middle, lower) pair with growing Y offsets s0, s11 and s12, so the
		/// shape narrows away from the X axis. For Anchor07544 these are Y 0.0130208, 0.0494792 and
		/// 0.0598958 against half-widths 0.0625, 0.0416667 and 0.0208333.
		/// </summary>
		protected virtual CurveLoop createScrewStopperProfile (XYZ center) {
			var s0 = XYZ.BasisY
				.Multiply (screw_stopper_max_max_distance / 2);

			var s11 = XYZ.BasisY
				.Multiply (screw_stopper_max_max_distance / 2 + screw_stopper_middle_max_distance);

			var s12 = XYZ.BasisY
				.Multiply (screw_stopper_max_max_distance / 2
					+ screw_stopper_middle_max_distance
					+ screw_stopper_lower_middle_distance);

			var p11 = center
				- XYZ.BasisX.Multiply (screw_stopper_max_width / 2)
				+ s0;

			var p12 = center
				- XYZ.BasisX.Multiply (screw_stopper_middle_width / 2)
				+ s11;

			var p13 = center
				- XYZ.BasisX.Multiply (screw_stopper_lower_width / 2)
				+ s12;

			var p21 = center
				+ XYZ.BasisX.Multiply (screw_stopper_lower_width / 2)
				+ s12;

			var p22 = center
				+ XYZ.BasisX.Multiply (screw_stopper_middle_width / 2)
				+ s11;

			var p23 = center
				+ XYZ.BasisX.Multiply (screw_stopper_max_width / 2)
				+ s0;

			var p31 = center
				+ XYZ.BasisX.Multiply (screw_stopper_max_width / 2)
				- s0;

			var p32 = center
				+ XYZ.BasisX.Multiply (screw_stopper_middle_width / 2)
				- s11;

			var p33 = center
				+ XYZ.BasisX.Multiply (screw_stopper_lower_width / 2)
				- s12;

			var p41 = center
				- XYZ.BasisX.Multiply (screw_stopper_lower_width / 2)
				- s12;

			var p42 = center
				- XYZ.BasisX.Multiply (screw_stopper_middle_width / 2)
				- s11;

			var p43 = center
				- XYZ.BasisX.Multiply (screw_stopper_max_width / 2)
				- s0;

			// Segments go left side, top, right side, bottom, each starting where the last ended,
			// as CurveLoop.Create requires for a closed loop.
			return CurveLoop.Create (new List<Curve> {
				Line.CreateBound(p11, p12),
				Line.CreateBound(p12, p13),
				Line.CreateBound(p13, p21),
				Line.CreateBound(p21, p22),
				Line.CreateBound(p22, p23),
				Line.CreateBound(p23, p31),
				Line.CreateBound(p31, p32),
				Line.CreateBound(p32, p33),
				Line.CreateBound(p33, p41),
				Line.CreateBound(p41, p42),
				Line.CreateBound(p42, p43),
				Line.CreateBound(p43, p11),
			});
		}

		protected virtual GeometryObject createScrewStopperGeometry (Transform transform, XYZ center) {
			var profile = createScrewStopperProfile (center);

			// Transform changes the loop in place. The extrusion direction is transformed as well,
			// so the solid follows the anchor's orientation.
			profile.Transform (transform);

			return GeometryCreationUtilities.CreateExtrusionGeometry (
				new[] { profile },
				transform.OfVector (XYZ.BasisZ),
				screw_stopper_height);
		}

		protected virtual GeometryObject createStopperGeometry (Transform transform, XYZ center) {
			// Half the difference between each width and its straight side is how far each corner
			// arc spans along an axis. The larger of the two sets the diagonal bulge. For
			// Anchor07544: part1 = (0.125 - 0.0520833) / 2 = 0.0364583, part2 = 0.0390625, max =
			// 0.0390625.
			var part2 = (stopper_width2 - stopper_side2) / 2;
			var part1 = (stopper_width1 - stopper_side1) / 2;

			var max = System.Math.Max (part1, part2);

			var p11 = center - XYZ.BasisX.Multiply (stopper_width1 / 2) - XYZ.BasisY.Multiply (stopper_side2 / 2);
			// Adding part1 along X to p11 lands on the inner corner (-side1/2, -side2/2). Moving
			// that point by max along the normalized diagonal gives the point the arc passes
			// through, about 0.0276214 per axis for Anchor07544.
			var p12 = p11 + XYZ.BasisX.Multiply (part1) + new XYZ (-1, -1, 0).Normalize ().Multiply (max);

			var p21 = center - XYZ.BasisX.Multiply (stopper_side1 / 2) - XYZ.BasisY.Multiply (stopper_width2 / 2);
			var p22 = center + XYZ.BasisX.Multiply (stopper_side1 / 2) - XYZ.BasisY.Multiply (stopper_width2 / 2);
			var p23 = p22 + XYZ.BasisY.Multiply (part2) + new XYZ (1, -1, 0).Normalize ().Multiply (max);

			var p31 = center + XYZ.BasisX.Multiply (stopper_width1 / 2) - XYZ.BasisY.Multiply (stopper_side2 / 2);
			var p32 = center + XYZ.BasisX.Multiply (stopper_width1 / 2) + XYZ.BasisY.Multiply (stopper_side2 / 2);
			var p33 = p32 - XYZ.BasisX.Multiply (part1) + new XYZ (1, 1, 0).Normalize ().Multiply (max);

			var p41 = center + XYZ.BasisX.Multiply (stopper_side1 / 2) + XYZ.BasisY.Multiply (stopper_width2 / 2);
			var p42 = center - XYZ.BasisX.Multiply (stopper_side1 / 2) + XYZ.BasisY.Multiply (stopper_width2 / 2);
			var p43 = p42 - XYZ.BasisY.Multiply (part2) + new XYZ (-1, 1, 0).Normalize ().Multiply (max);

			var p44 = center - XYZ.BasisX.Multiply (stopper_width1 / 2) + XYZ.BasisY.Multiply (stopper_side2 / 2);

			// Arcs and straight sides alternate end to end; Arc.Create takes both ends first and
			// then a point on the arc.
			var profile = CurveLoop.Create (new List<Curve> {
					Arc.Create (p11, p21, p12),
					Line.CreateBound (p21, p22),
					Arc.Create (p22, p31, p23),
					Line.CreateBound (p31, p32),
					Arc.Create (p32, p41, p33),
					Line.CreateBound (p41, p42),
					Arc.Create (p42, p44, p43),
					Line.CreateBound (p44, p11),
				});

			profile.Transform (transform);

			return GeometryCreationUtilities.CreateExtrusionGeometry (
					new[] { profile },
					transform.OfVector (XYZ.BasisZ),
					stopper_height);
		}
		#endregion

	}
}
