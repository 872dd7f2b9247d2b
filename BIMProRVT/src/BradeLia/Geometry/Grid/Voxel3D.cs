/*
 * Defines one cell of a grid by its integer indices. The indices come from dividing a point's
 * coordinates by the grid's voxel size and taking the floor. Address formats the indices as text.
 * The static GetAddress overloads compute the same text straight from a point, so a cell's id can
 * be known without building it. Equality and hashing use only X, Y and Z.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BradeLia.Geometry.Grid
{
	class Voxel3D
	{
		public int X { get; set; }
		public int Y { get; set; }
		public int Z { get; set; }
		/// <summary>
		/// Computed on each read from the current indices, so it changes if X, Y or Z is set.
		/// </summary>
		public string Address { get { return GetAddress(X, Y, Z); } }
		internal Grid3D Grid { get; set; }
		internal HashSet<int> Contents { get; set; } = new HashSet<int>();

		public Voxel3D() { }
		/// <summary>
		/// A Vector3 goes through the float constructor below.
		/// </summary>
		public Voxel3D(System.Numerics.Vector3 vector3, Grid3D grid3D) : this(
			new System.Collections.Generic.List<float>() { vector3.X, vector3.Y, vector3.Z }, grid3D) { }

		/// <summary>
		/// Cells use floor, so -0.1 with size 1 gives -1. GetAddress below also uses floor, so a
		/// voxel's Address matches GetAddress for the same point.
		/// </summary>
		public Voxel3D(IEnumerable<double> coordinate, Grid3D grid3D) : this(
			coordinate.Select(p => System.Convert.ToInt32(System.Math.Floor(p / grid3D.VoxelSize))),
			grid3D) { }

		/// <summary>
		/// A voxel size of zero, or a coordinate far outside the int range, makes Convert.ToInt32
		/// throw an OverflowException.
		/// </summary>
		public Voxel3D(IEnumerable<float> coordinate, Grid3D grid3D) : this(
			coordinate.Select(p => System.Convert.ToInt32(System.Math.Floor(p / grid3D.VoxelSize))),
			grid3D) { }

		/// <summary>
		/// Only the first three values are read. Extra values are ignored, and fewer than three
		/// make ElementAt throw.
		/// </summary>
		public Voxel3D(IEnumerable<int> coordinate, Grid3D grid3D) : this(grid3D)
		{
			X = coordinate.ElementAt<int>(0);
			Y = coordinate.ElementAt<int>(1);
			Z = coordinate.ElementAt<int>(2);
		}

		public Voxel3D(Grid3D grid3D) : this()
		{
			Grid = grid3D;
		}

		#region Static

		public static string GetAddress(System.Numerics.Vector3 vector, float voxelSize)
		{
			return GetAddress(new List<float>() { vector.X, vector.Y, vector.Z }, voxelSize);
		}
		public static string GetAddress(IEnumerable<float> coordinate, float voxelSize)
		{
			// Floor is used here, as in the constructors. For example, 2.5 with size 1 gives 2
			// in both, and a whole-number 2.0 gives 2 in both.
			return GetAddress(coordinate.Select(p => Convert.ToInt32(Math.Floor(p / voxelSize))));
		}
		public static string GetAddress(IEnumerable<double> coordinate, double voxelSize)
		{
			return GetAddress(coordinate.Select(p => Convert.ToInt32(Math.Floor(p / voxelSize))));
		}
		public static string GetAddress(IEnumerable<int> intCollection)
		{
			var x = intCollection.ElementAt<int>(0);
			var y = intCollection.ElementAt<int>(1);
			var z = intCollection.ElementAt<int>(2);

			return GetAddress(x, y, z);
		}
		/// <summary>
		/// For example, (2, -1, 0) gives "X: 2, Y: -1, Z: 0".
		/// </summary>
		public static string GetAddress(int x, int y, int z)
		{
			return $"X: {x.ToString()}, Y: {y.ToString()}, Z: {z.ToString()}";
		}

		#endregion

		/// <summary>
		/// The grid is not compared, so voxels with the same indices in different grids are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is Voxel3D d &&
				   X == d.X &&
				   Y == d.Y &&
				   Z == d.Z;
		}

		public override int GetHashCode()
		{
			var hashCode = -307843816;
			hashCode = hashCode * -1521134295 + X.GetHashCode();
			hashCode = hashCode * -1521134295 + Y.GetHashCode();
			hashCode = hashCode * -1521134295 + Z.GetHashCode();
			return hashCode;
		}
	}
}
