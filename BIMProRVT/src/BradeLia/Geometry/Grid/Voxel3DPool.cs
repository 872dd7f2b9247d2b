/*
 * Defines a voxel pool that can take a voxel, a Vector3, or a three-value int, float or double
 * sequence. For each input type it registers a builder that makes the voxel for the pool's grid.
 * It pairs that builder with an id function that gives the same address string the built voxel
 * would have.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Creation;

namespace BradeLia.Geometry.Grid
{
	class Voxel3DPool : ObjectPool<Voxel3D>
	{
		/// <summary>
		/// Each id function uses the same floor division as its builder, so the id always equals
		/// the built voxel's Address.
		/// </summary>
		Dictionary<Type, (Func<object, Voxel3D> GenerateObject, Func<object, string> GetObjectId)> getPoolGeneratorIdGetters(Grid3D grid3D)
		{
			return new Dictionary<Type, (Func<object, Voxel3D>, Func<object, string>)>()
			{
				{ typeof(Voxel3D), (
					og => {
						// A voxel from another grid, or one with no grid, is copied into this
						// grid. A voxel already in this grid is returned unchanged.
						if (!grid3D.Equals((og as Voxel3D)?.Grid))
						{
							return new Voxel3D()
							{
								X = (og as Voxel3D).X,
								Y = (og as Voxel3D).Y,
								Z = (og as Voxel3D).Z,
								Grid = grid3D
							};
						}
						return og as Voxel3D;
					},
					ig => (ig as Voxel3D)?.Address?.ToString()) },

				{ typeof(IEnumerable<int>), (
					og => {
						// A sequence without exactly three values yields null instead of a voxel.
						if ((og as IEnumerable<int>).Count() != 3) return null;
						return new Voxel3D(og as IEnumerable<int>, grid3D);
					},
					ig => Voxel3D.GetAddress(ig as IEnumerable<int>)) },

				{ typeof(IEnumerable<float>), (
					og => {
						if ((og as IEnumerable<float>).Count() != 3) return null;
						return new Voxel3D(og as IEnumerable<float>, grid3D);
					},
					ig => Voxel3D.GetAddress(ig as IEnumerable<float>, grid3D.VoxelSize)) },

				{ typeof(System.Numerics.Vector3), (
					og => new Voxel3D((System.Numerics.Vector3) og, grid3D),
					ig => Voxel3D.GetAddress((System.Numerics.Vector3)ig, grid3D.VoxelSize)) },

				{ typeof(IEnumerable<double>), (
					og => {
						if ((og as IEnumerable<double>).Count() != 3) return null;
						return new Voxel3D(og as IEnumerable<double>, grid3D);
					},
					ig => Voxel3D.GetAddress(ig as IEnumerable<double>, grid3D.VoxelSize)) }
			};
		}

		public Voxel3DPool(Grid3D grid3D)
		{
			// Fills the inherited lookup table with the builders for this grid.
			_objectGeneratorIdGetters = getPoolGeneratorIdGetters(grid3D);
		}
	}
}
