/*
 * Holds a fixed table of pipe roller hanger dimensions, one row per MEP size from 2 to 24 inches,
 * and picks a row for a requested size. Each row is built from eight lengths plus a shared
 * material thickness. The constructor keeps those lengths, derives the values it passes to the
 * MonoRodCrossboltHangerDimensions base, and computes two roller radii. MaxMepSize and
 * GetDimensionsBySize both read the same static table. The lookup returns the smallest row that
 * fits only because the rows are listed in ascending size order.
 */
using DirectShapeControl.Model.Hangers.Dimensions.Base;

using BradeLia.Maths.Units;

using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
	/// <summary>
	/// Instances are created only by the static table below, since no other construction appears
	/// here; GetDimensionsBySize hands back those shared rows.
	/// </summary>
	public class PipeRollerHangerDimensions : MonoRodCrossboltHangerDimensions
	{
		/// <summary>
		/// Fifteen rows in ascending MepSize order (2, 2.5, 3 … 20, 24 inches). Argument order per
		/// row is mepSize, A, B, C, D, E, F, crossBolt, then the shared thickness constant.
		/// Inserting a row out of order would make GetDimensionsBySize return a larger row than
		/// needed. This field must stay above MaxMepSize, because static initializers run in
		/// textual order and MaxMepSize reads it.
		/// </summary>
		static private readonly IEnumerable<PipeRollerHangerDimensions> _dimensions = new List<PipeRollerHangerDimensions>()
		{
			new PipeRollerHangerDimensions(
				new Length("0' 2\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 5/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 1/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 4 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 3\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/8\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 2\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 13/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 5\"", LengthUnits.FractionalFootInches),
				new Length("0' 3 1/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 1/2\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 3\"", LengthUnits.FractionalFootInches),
				new Length("0' 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 1/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 3 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 6 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 3 7/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 1/2\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 3 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 3 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 7\"", LengthUnits.FractionalFootInches),
				new Length("0' 4 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 1/2\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 4\"", LengthUnits.FractionalFootInches),
				new Length("0' 5/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 3 15/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 11/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 7 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 5\"", LengthUnits.FractionalFootInches),
				new Length("0' 5/8\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 5\"", LengthUnits.FractionalFootInches),
				new Length("0' 5/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 3 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 4 5/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 9/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 8 5/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 6\"", LengthUnits.FractionalFootInches),
				new Length("0' 5/8\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 6\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 4\"", LengthUnits.FractionalFootInches),
				new Length("0' 5 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 1/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 10 1/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 7 1/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 8\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 5 1/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 6 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 3/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 12 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 9 1/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 10\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 6 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 7 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 2\"", LengthUnits.FractionalFootInches),
				new Length("0' 15\"", LengthUnits.FractionalFootInches),
				new Length("0' 11 1/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 7/8\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 12\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 7 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 8 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 17 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 13 1/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 7/8\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 14\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 8 3/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 9\"", LengthUnits.FractionalFootInches),
				new Length("0' 2\"", LengthUnits.FractionalFootInches),
				new Length("0' 18 7/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 14 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 1\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 16\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 9 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 9 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 20 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 16 7/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 1\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 18\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 10 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 11 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 23 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 18 5/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 1\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 20\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 11 5/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 12 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 26\"", LengthUnits.FractionalFootInches),
				new Length("0' 20 7/8\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
			new PipeRollerHangerDimensions(
				new Length("0' 24\"", LengthUnits.FractionalFootInches),
				new Length("0' 3/4\"", LengthUnits.FractionalFootInches),
				new Length("0' 13 13/16\"", LengthUnits.FractionalFootInches),
				new Length("0' 16 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 4 1/2\"", LengthUnits.FractionalFootInches),
				new Length("0' 31\"", LengthUnits.FractionalFootInches),
				new Length("0' 25\"", LengthUnits.FractionalFootInches),
				new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches),
				Static.Constants.Geometry.PipeRoller.DEFAULT_MATERIAL_THICKNESS),
		};

		/// <summary>
		/// Computed once during static initialization as the largest MepSize in the table, which is
		/// the 24-inch row.
		/// </summary>
		static public Length MaxMepSize
		{
			get;
		} = _dimensions
			.Select(d => d.MepSize)
			.Max();

		/// <summary>
		/// A through F store the table arguments exactly as given; only the base values and roller
		/// radii below are derived from them.
		/// </summary>
		public Length A
		{
			get;
			protected set;
		}

		public Length B
		{
			get;
			protected set;
		}

		public Length C
		{
			get;
			protected set;
		}

		public Length D
		{
			get;
			protected set;
		}

		public Length E
		{
			get;
			protected set;
		}

		public Length F
		{
			get;
			protected set;
		}

		/// <summary>
		/// Equals B minus half the pipe size, both taken as Value in the same units.
		/// </summary>
		public double InnerRollerRadius
		{
			get;
			protected set;
		}

		/// <summary>
		/// Copied from the inherited MaterialWidth once the base constructor has run.
		/// </summary>
		public double OuterRollerRadius
		{
			get;
			protected set;
		}

		/// <summary>
		/// The base call derives values from the raw arguments, traced here for the 2-inch row.
		/// Half of F is 3 × 0.5 = 1.5 in. B minus mepSize × 0.35355339059 is 1 5/8 − 0.707 ≈ 0.918
		/// in. E − B − D − thickness is 4 3/8 − 1 5/8 − 1 1/16 − t = 1 11/16 − t. materialThickness
		/// is passed twice, in two separate argument positions.
		/// </summary>
		public PipeRollerHangerDimensions(Length mepSize, Length A, Length B, Length C, Length D, Length E, Length F, Length crossBolt, Length materialThickness)
			: base(mepSize, A, 0.5 * F, materialThickness, B - mepSize * 0.35355339059, crossBolt, materialThickness, E - B - D - materialThickness, D)
		{
			// The parameters share the property names, so `this.` is needed to assign the
			// properties rather than the parameters themselves.
			this.A = A;
			this.B = B;
			this.C = C;
			this.D = D;
			this.E = E;
			this.F = F;

			// Only Value is used from here on, so both radii are plain doubles in whatever units
			// Length.Value reports.
			double pipeRadius = 0.5 * mepSize.Value;
			// For the 2-inch row: 1 5/8 in − 1 in = 5/8 in.
			this.InnerRollerRadius = B.Value - pipeRadius;
			// This reads the base class state, so it depends on the base constructor having
			// already set MaterialWidth.
			this.OuterRollerRadius = MaterialWidth.Value;
		}

		/// <summary>
		/// mepSize is compared directly with MepSize.Value, so the caller must pass it in the same
		/// units that Length.Value uses.
		/// </summary>
		static public PipeRollerHangerDimensions GetDimensionsBySize(double mepSize)
		{
			// Scans the rows in table order and stops at the first one large enough. For example,
			// a request for 7 in skips every row up to 6 and returns the 8-inch row.
			foreach (var dim in _dimensions)
			{
				// The comparison is inclusive, so an exact size such as 6 in returns its own row.
				// Any value at or below 2 in, including zero or a negative value, returns the
				// first row.
				if (mepSize <= dim.MepSize.Value)
				{
					return dim;
				}
			}
			// This is reached only when mepSize is above every row, for example 30 in. It falls
			// back to the last row, which is the 24-inch row and matches MaxMepSize, so the result
			// is never null.
			return _dimensions.Last();
		}
	}
}
