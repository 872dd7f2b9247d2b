/*
 * Builds a three-vector basis, either from one direction plus two perpendicular vectors taken from
 * a plane normal to it, or from three given vectors. From it the class derives rotation angles,
 * drawn model lines and outward and upward directions. X, Y and Z read the list by insertion
 * order, and each constructor adds exactly three entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace ObroLix.Tests
{
	internal class VectorBasis
	{
		#region properties

		private List< XYZ > _bases = new List< XYZ >();

		public IEnumerable< XYZ > BasisVectors => this._bases.AsEnumerable();

		public XYZ X => this._bases[ 0 ];

		public XYZ Y => this._bases[ 1 ];

		public XYZ Z => this._bases[ 2 ];

		public XYZ OutwardDirection => this.getOutwardDirection();

		public XYZ UpwardDirection => this.getUpwardDirection();

		public Line LineX => Line.CreateUnbound( XYZ.Zero, this.X );

		public Line LineY => Line.CreateUnbound( XYZ.Zero, this.Y );

		public Line LineZ => Line.CreateUnbound( XYZ.Zero, this.Z );

		#endregion properties

		#region constructors

		public VectorBasis( XYZ xDirection )
		{
			var rounding = .0001;

			// Snaps each component to the nearest 0.0001 before normalizing, so 0.70712 becomes
			// 7071.2, rounds to 7071, then 0.7071.
			var x = Math.Round( xDirection.X / rounding ) * rounding;
			var y = Math.Round( xDirection.Y / rounding ) * rounding;
			var z = Math.Round( xDirection.Z / rounding ) * rounding;

			var rounded = new XYZ( x, y, z );

			this._bases.Add( rounded.Normalize() );

			var plane = Plane.CreateByNormalAndOrigin( rounded, XYZ.Zero );
			this._bases.Add( plane.XVec );
			this._bases.Add( plane.YVec );
		}

		public VectorBasis( XYZ xDirection, XYZ yDirection, XYZ zDirection )
		{
			this._bases.Add( xDirection );
			this._bases.Add( yDirection );
			this._bases.Add( zDirection );
		}

		#endregion constructors

		public void Draw( Document doc, XYZ origin )
		{
			// Lengths 1, 2 and 3 tell the axes apart; each line sits in its sketch plane only when
			// the basis is orthogonal.
			var lineX = Line.CreateBound( origin, origin + this.X.Normalize() * 1 );
			var lineY = Line.CreateBound( origin, origin + this.Y.Normalize() * 2 );
			var lineZ = Line.CreateBound( origin, origin + this.Z.Normalize() * 3 );

			var planeXY = SketchPlane.Create( doc, Plane.CreateByNormalAndOrigin( this.Z, origin ) );
			var planeYZ = SketchPlane.Create( doc, Plane.CreateByNormalAndOrigin( this.Y, origin ) );

			doc.Create.NewModelCurve( lineX, planeXY );
			doc.Create.NewModelCurve( lineY, planeXY );
			doc.Create.NewModelCurve( lineZ, planeYZ );
		}

		public XYZ GetRotationAngles( )
		{
			// Angles are in radians; for the identity basis all three are 0, and Asin yields NaN
			// if X's vertical component lies outside -1..1.
			var zAngle = Math.Atan2( this.X[ 1 ], this.X[ 0 ] );
			var yAngle = -Math.Asin( this.X[ 2 ] );
			var xAngle = Math.Atan2( this.Y[ 2 ], this.Z[ 2 ] );

			return new XYZ( xAngle, yAngle, zAngle );
		}

		private XYZ getOutwardDirection( )
		{
			var temp = XYZ.BasisZ.Negate().CrossProduct( this.X );

			// When X is vertical the cross product is zero, so Y is used instead; for X (1,0,0)
			// the product is (0,-1,0).
			temp = temp.IsAlmostEqualTo( XYZ.Zero ) ? this.Y : temp;

			temp = new XYZ( 1, 1, 1 ).GetNearestParallelDirection( temp );

			return temp;
		}

		private XYZ getUpwardDirection( )
		{
			var temp = this.OutwardDirection.CrossProduct( this.X );

			temp = temp.IsAlmostEqualTo( XYZ.Zero ) ? this.Y : temp;

			temp = new XYZ( 1, 1, 1 ).GetNearestParallelDirection( temp );

			return temp;
		}
	}
}
